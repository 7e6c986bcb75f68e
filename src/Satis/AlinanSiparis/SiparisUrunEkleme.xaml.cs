/*
 * Line entry for an order. The user finds a stock by code, scanned barcode or the Stoklar picker,
 * picks a unit and quantity, and Ekle appends a Siparis_Model to the static stok_bilgileri list
 * that the ListView shows and Tamamla hands to SiparisSonOnay. brm, Tutar_toplam and Vergi_Top run
 * in that order: quantity to main units, then amount, then tax added to the static toplamvergi.
 * Deleting a row subtracts its tax again. A picked stock arrives through the stored settings
 * record, which VeritabaniTemizle blanks after adding, clearing or finishing.
 */
using RenraZo.Modull;
using RenraZo.QRServis;
using RenraZo.StokEkleme;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Satis.AlinanSiparis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiparisUrunEkleme : ContentPage
    {
        /// <summary>
        /// Quantity converted to main units by brm; for example, 3 of a unit whose factor is 12
        /// gives 36.
        /// </summary>
        public double birim_miktar;
        /// <summary>
        /// Unit data from StokListesiBirimTipdnz; only the first returned row is ever added. It
        /// stays empty after a code or barcode lookup, so brm then uses factor 1.
        /// </summary>
        public List<VeriModel> birimDegerleri = new List<VeriModel>();
        /// <summary>
        /// Factor as text; the line's Birim stores it with any minus sign replaced and trimmed.
        /// </summary>
        public string donenKatsayi = "1";
        public double katsayi = 1;
        public string birim_fiyati = "";
        public static ArrayList stok_bilgileri = new ArrayList();
        /// <summary>
        /// Amount of the line being added, set by Tutar_toplam and read by Vergi_Top and the new
        /// Siparis_Model.
        /// </summary>
        public static double liste_adet_tutar = 0.00;
        /// <summary>
        /// Running tax of all lines; reset by SatisCariBilgi, raised by Vergi_Top and lowered when
        /// a row is deleted.
        /// </summary>
        public static decimal? toplamvergi = 0;
        public static decimal? liste_satir_vergi = 0;

        public string gelen_sayfa_adi = "";
        public string brim_adi = "";
        /// <summary>
        /// VAT percent as text from VergiOrani; "0" until a stock is loaded.
        /// </summary>
        public string vergi = "0";
        public string satir_toplami = "";
        /// <summary>
        /// Today's date, set on each appearance and used for both KayitTarihi and Tarih.
        /// </summary>
        public string trh = "";

        public SiparisUrunEkleme(string gele_sayfa)
        {
            InitializeComponent();
            Entry_kodu.Focus();
            gelen_sayfa_adi = gele_sayfa;
            EntryStokAdi.Text = "";

            Btn_Temizle.Clicked += Btn_Temizle_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
            Btn_Ekle.Clicked += Btn_Ekle_Clicked;
            Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;
        }

        /// <summary>
        /// gelen_sayfa_adi keeps the caller's name until the stock picker button clears it. Until
        /// then, every appearance clears the form instead of loading a picked stock.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Kontrol();
            trh = DateTime.Now.ToString("yyyy-MM-dd");
            Entry_kodu.Focus();
            // The static list is bound again, so lines already entered for this order reappear.
            Liste_stoklar.ItemsSource = stok_bilgileri;

            if (gelen_sayfa_adi == "SatisCariBilgi")
            {
                Temizle();
            }
            else
            {
                Gelen_Stok_Degerleri();
            }
        }

        private async void Kontrol()
        {
            var verilerdb = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var url2 = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + verilerdb.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(verilerdb.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=sample_db" + "&user=sample_user" + "&sifre=" + Sifrele.DBTencrypt("PASSWORD_PLACEHOLDER");
            var content2 = await client.GetStringAsync(url2);
            var Mesajlarım = JsonConvert.DeserializeObject<List<YonetimPanel>>(content2);
            foreach (YonetimPanel item in Mesajlarım)
            {
                if (item.OnlineKod != verilerdb.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        private void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {
            // VeritabaniTemizle is async void and not awaited, so it runs while SiparisSonOnay is
            // being pushed with the current line list.
            VeritabaniTemizle();
            Navigation.PushAsync(new SiparisSonOnay(stok_bilgileri));
        }

        /// <summary>
        /// Needs a stock code, a quantity and a selected unit. A FormatException from a non-numeric
        /// quantity or price shows the quantity warning and adds nothing.
        /// </summary>
        async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Entry_kodu.Text))
            {
                await DisplayAlert("UYARI", "Lütfen Stok Seçiniz", "TAMAM");
                return;
            }
            else if (string.IsNullOrEmpty(Entry_Miktar.Text))
            {
                await DisplayAlert("UYARI", "Lütfen Miktar Giriniz", "TAMAM");
                return;
            }
            else if (PckrBirim.SelectedIndex == -1)
            {
                await DisplayAlert("UYARI", "Birim Seçiniz", "TAMAM");
                return;
            }
            try
            {
                // Each step reads what the previous one set. Example: 3 in unit 2 with stored
                // factor -12 becomes 36 main units; at price 5 that gives 180, and at 18 percent
                // adds 32.4 to toplamvergi.
                brm();
                Tutar_toplam();
                Vergi_Top();
            }
            catch (FormatException)
            {
                await DisplayAlert("UYARI", "Lütfen Miktar Giriniz", "TAMAM");
                return;
            }
            var verilerdb = await App.Database.VerileriGetirAsync();
            // DepoNumarasi falls back to 1 when the stored depoID is null. Miktar holds the
            // main-unit quantity, Tutar the numeric amount, and
            // listedeki_satir_sayisi_toplam_tutar its N-formatted text.
            Siparis_Model model = new Siparis_Model()
            {
                StokAdi = EntryStokAdi.Text,
                StokKodu = Entry_kodu.Text,
                BirimFiyati = birim_fiyati,
                VergiOrani = vergi,
                DepoNumarasi = (verilerdb.First().depoID ?? 1).ToString(),
                MusteriKod = verilerdb.First().CariKodu,
                BirimAdi = brim_adi,
                KayitTarihi = trh,
                Birim = donenKatsayi.Replace('-', ' ').Trim(),
                Tarih = trh,
                Miktar = birim_miktar.ToString(),
                KullaniciAdi = verilerdb.First().CariAdi,
                Tutar = liste_adet_tutar,
                listedeki_satir_sayisi_toplam_tutar = satir_toplami
            };
            // After the row is added, the list is redrawn, the form cleared and the stored picked
            // stock blanked, so it is not loaded again on the next appearance.
            stok_bilgileri.Add(model);
            yenile();
            Temizle();
            VeritabaniTemizle();
            Entry_kodu.Focus();
        }

        private void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Ortak.Stoklar(Entry_kodu.Text));
        }

        private void Btn_Temizle_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            Temizle();
        }

        private async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only "Sil" deletes; "Silme" and "Kapat" leave the list unchanged.
            var durum = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme", "Sil");
            if (durum == "Sil")
            {
                // The ListView's source is stok_bilgileri itself, so its global index is the
                // position to remove.
                int secilen_satir_index = Liste_stoklar.TemplatedItems.GetGlobalIndexOfItem(e.Item);
                Siparis_Model secilen = e.Item as Siparis_Model;
                // The row's tax is recomputed from its stored amount and rate, e.g. 180 at 18
                // gives 32.4, and subtracted from the total.
                decimal satir_vergi = decimal.Parse(secilen.Tutar.ToString()) * decimal.Parse(secilen.VergiOrani) / 100;
                toplamvergi -= satir_vergi;
                stok_bilgileri.RemoveAt(secilen_satir_index);
                yenile();
                Temizle();
            }
        }

        private void yenile()
        {
            // ArrayList raises no change notifications, so the source is set to null and back to
            // make the ListView show the new contents.
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stok_bilgileri;
        }

        private void Temizle()
        {
            Entry_kodu.Text = "";
            Entry_Brm_Fiyat.Text = "";
            EntryStokAdi.Text = "";
            // The unit list and unit data are emptied too, so Ekle's unit check fails until a new
            // stock is loaded.
            PckrBirim.SelectedIndex = -1;
            PckrBirim.Items.Clear();
            birimDegerleri.Clear();
            Entry_Miktar.Text = "";
            Entry_kodu.Focus();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                string result = await DependencyService.Get<IQrScanningService>().ScanAsync();
                // A null result, such as a scan left without a code, is ignored.
                if (result == null)
                {
                    return;
                }
                await Stok_Bul(result);
            }
            catch (Exception)
            {
                // The catch covers failures of the scanner service; Stok_Bul handles its own
                // errors.
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }
        }

        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {
            await Stok_Bul(Entry_kodu.Text);
        }

        // Barcode or stock code → StokListesiBarkodluDnz; the line keeps the stock code.
        private async Task Stok_Bul(string kod)
        {
            try
            {
                // A found stock fills code, name, price and VAT and offers only its main unit
                // ("ADET" when unnamed). A null reply or any failure (network or JSON) keeps the
                // typed code and offers to create the stock.
                PckrBirim.Items.Clear();
                birimDegerleri.Clear();
                var verilerdb = await App.Database.VerileriGetirAsync();
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Uri.EscapeDataString(kod) + "&veriTabaniYolu=" + verilerdb.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + verilerdb.First().KullanicAdi + "&sifre=" + verilerdb.First().Sifre;
                var content = await client.GetStringAsync(url);
                var stok = JsonConvert.DeserializeObject<VeriModel>(content);
                Entry_Miktar.Text = "";
                if (stok != null)
                {
                    Entry_kodu.Text = stok.STOKKODU;
                    EntryStokAdi.Text = stok.STOKISMI;
                    // {0:N} uses two decimals and the current culture's separators.
                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", stok.FIYAT);
                    vergi = VergiOrani(stok.STOKPREKANDEVERGI);
                    PckrBirim.Items.Add(string.IsNullOrEmpty(stok.STOKBIRIM1AD) ? "ADET" : stok.STOKBIRIM1AD);
                    PckrBirim.SelectedIndex = 0;
                }
                else
                {
                    Entry_kodu.Text = kod;
                    await StokEklemeKisim();
                }
            }
            catch (Exception)
            {
                Entry_kodu.Text = kod;
                await StokEklemeKisim();
            }
        }

        public async Task StokEklemeKisim()
        {
            // On EVET, StokEkle1 opens with the code that was not found.
            var durum = await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR");
            if (durum)
            {
                await Navigation.PushAsync(new StokEkle1(Entry_kodu.Text));
            }
        }

        private void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedIndex = PckrBirim.SelectedIndex;
            // Index -1 comes from Temizle or a fresh unit list and is ignored.
            if (selectedIndex > -1)
            {
                brim_adi = PckrBirim.Items[selectedIndex];
                BirimFiyati();
            }
        }

        /// <summary>
        /// Asks the server for the price of the current code in the selected unit; a null reply or
        /// any failure leaves the price field as it was.
        /// </summary>
        private async void BirimFiyati()
        {
            try
            {
                var verilerdb = await App.Database.VerileriGetirAsync();
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://mobil.example/api/DoraFonksiyon/BirimFiyatidnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text) + "&birim=" + brim_adi + "&veriTabaniYolu=" + verilerdb.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + verilerdb.First().KullanicAdi + "&sifre=" + verilerdb.First().Sifre;
                var content = await client.GetStringAsync(url);
                var fiyat = JsonConvert.DeserializeObject<string>(content);
                if (fiyat != null)
                {
                    Entry_Brm_Fiyat.Text = fiyat;
                }
            }
            catch
            {
            }
        }

        // The line is kept in the main unit: the ERP keeps the factors of units 2-4 negative.
        void brm()
        {
            // Index 0 keeps factor 1. Indexes 1, 2 and 3 or higher take the negated stored factor
            // of unit 2, 3 or 4, so -12 becomes 12, and brim_adi is set back to the main unit's
            // name. A zero factor counts as 1. A non-numeric quantity throws FormatException,
            // which Btn_Ekle_Clicked catches.
            var selectedIndex = PckrBirim.SelectedIndex;
            double miktar = double.Parse(Entry_Miktar.Text);
            katsayi = 1;
            if (selectedIndex > 0 && birimDegerleri.Count > 0)
            {
                katsayi = -(selectedIndex == 1 ? birimDegerleri.First().STOKBIRIM2KATSAYI
                    : selectedIndex == 2 ? birimDegerleri.First().STOKBIRIM3KATSAYI
                    : birimDegerleri.First().STOKBIRIM4KATSAYI);
                brim_adi = PckrBirim.Items[0];
            }
            if (katsayi == 0)
            {
                katsayi = 1;
            }
            birim_miktar = miktar * katsayi;
            donenKatsayi = katsayi.ToString();
        }

        // VAT codes 1-4 of the ERP are 0, 1, 8 and 18 percent.
        static string VergiOrani(string kod)
        {
            // Null or blank counts as code 1 (0 percent). Any other value is returned trimmed as
            // if it were already a percent, so "20" stays "20".
            switch ((kod ?? "").Trim())
            {
                case "": case "1": return "0";
                case "2": return "1";
                case "3": return "8";
                case "4": return "18";
                default: return kod.Trim();
            }
        }

        void Vergi_Top()
        {
            // The double amount goes through its text to become a decimal. The line's tax is kept
            // in liste_satir_vergi and added to the running total.
            liste_satir_vergi = decimal.Parse(liste_adet_tutar.ToString()) * decimal.Parse(vergi) / 100;
            toplamvergi += liste_satir_vergi;
        }

        // The price shown is that of one main unit (BirimFiyatidnz), as the quantity is in main units.
        void Tutar_toplam()
        {
            // An empty or non-numeric price throws FormatException, caught in Btn_Ekle_Clicked.
            // Price 5 for 36 main units gives 180, shown as satir_toplami with the culture's
            // separators.
            double fiyat = Convert.ToDouble(Entry_Brm_Fiyat.Text.Trim());
            birim_fiyati = string.Format("{0:N2}", fiyat);
            liste_adet_tutar = fiyat * birim_miktar;
            satir_toplami = string.Format("{0:N}", liste_adet_tutar);
        }

        // The stock chosen on Ortak.Stoklar comes back through Ayar2 (Vergi holds the VAT code 1-4).
        private async void Gelen_Stok_Degerleri()
        {
            // Returns early when no stock code is stored. Otherwise it fills the form from the
            // stored record, showing a price of "0,00" when none is stored.
            Liste_stoklar.ItemsSource = stok_bilgileri;
            try
            {
                var verilerdb = await App.Database.VerileriGetirAsync();
                var ayar = verilerdb.First();
                if (string.IsNullOrEmpty(ayar.StokKodu))
                {
                    return;
                }
                PckrBirim.Items.Clear();
                birimDegerleri.Clear();
                Entry_kodu.Text = ayar.StokKodu;
                EntryStokAdi.Text = ayar.StokAdi ?? "";
                Entry_Miktar.Text = "";
                Entry_Brm_Fiyat.Text = string.IsNullOrEmpty(ayar.BirimFiyati) ? "0,00" : ayar.BirimFiyati;
                // The stored VAT code goes through VergiOrani, so code 4 becomes "18".
                vergi = VergiOrani(ayar.Vergi.ToString());

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://mobil.example/api/DoraFonksiyon/StokListesiBirimTipdnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text) + "&veriTabaniYolu=" + ayar.VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.KullanicAdi + "&sifre=" + ayar.Sifre;
                var content = await client.GetStringAsync(url);
                var birimler = JsonConvert.DeserializeObject<List<VeriModel>>(content);
                // The first row's unit names 1-4 are offered, with empty names 2-4 skipped, and
                // that row is kept for brm's factors. With no rows, the stored unit or "ADET" is
                // the only choice.
                if (birimler != null && birimler.Count > 0)
                {
                    var item = birimler.First();
                    birimDegerleri.Add(item);
                    PckrBirim.Items.Add(string.IsNullOrEmpty(item.STOKBIRIM1AD) ? "ADET" : item.STOKBIRIM1AD);
                    if (!string.IsNullOrEmpty(item.STOKBIRIM2AD))
                    {
                        PckrBirim.Items.Add(item.STOKBIRIM2AD);
                    }
                    if (!string.IsNullOrEmpty(item.STOKBIRIM3AD))
                    {
                        PckrBirim.Items.Add(item.STOKBIRIM3AD);
                    }
                    if (!string.IsNullOrEmpty(item.STOKBIRIM4AD))
                    {
                        PckrBirim.Items.Add(item.STOKBIRIM4AD);
                    }
                }
                else
                {
                    PckrBirim.Items.Add(string.IsNullOrEmpty(ayar.Birim) ? "ADET" : ayar.Birim);
                }
                PckrBirim.SelectedIndex = 0;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Blanks the picked-stock fields in the stored record, so Gelen_Stok_Degerleri finds
        /// StokKodu empty and loads nothing. Callers do not await it.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            var verilerdb = await App.Database.VerileriGetirAsync();
            var ayar = await App.Database.IDileGetirAsync(verilerdb.First().ID);
            ayar.StokAdi = "";
            ayar.StokKodu = "";
            ayar.Birim = "";
            ayar.BirimFiyati = "";
            await App.Database.KaydetAsync(ayar);
        }
    }
}
