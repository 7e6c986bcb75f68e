/*
 * Keeps an in-memory list of order lines and a running tax total. A stock is found in one of three
 * ways: completing Entry_kodu, scanning, or returning from PerakendeStoklar, whose statics are
 * read in OnAppearing. Each way fills code, name, unit price, tax rate and unit. Btn_Ekle
 * validates quantity and price, appends a Siparis_Model to the static stok_bilgileri and adds its
 * tax to the static toplamvergi; deleting a line subtracts the same amount. When a lookup finds
 * nothing, the user may open StokEkle1 with the code. The colour and size pickers are filled once,
 * from the constructor.
 */
using RenraZo.Modull;
using RenraZo.QRServis;
using RenraZo.StokEkleme;
using RenraZo.Tekstil.Stoktekstil;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Tekstil.AlinanSiparisTekstil
{
    /// <summary>
    /// Lines of a textile order (received or given, chosen on TektstilMenu; customer on TekstilCari):
    /// stock by barcode, camera or the retail picker PerakendeStoklar, colour and size, quantity and
    /// price. İleri hands the lines to TekstilOnay, which posts them.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TekstilUrunEkle : ContentPage
    {
        /// <summary>
        /// Static; the constructor empties it, so opening this page again drops lines not yet
        /// passed on. Btn_Tamamla hands this same list object to TekstilOnay.
        /// </summary>
        public static ArrayList stok_bilgileri = new ArrayList();
        /// <summary>
        /// Sum over lines of tutar × rate / 100, kept in step with stok_bilgileri by add and
        /// delete.
        /// </summary>
        public static decimal? toplamvergi = 0;
        public static string sayfa_adiii = "TekstilUrunEkle";

        /// <summary>
        /// Percent rate of the current stock as text; it must parse with decimal.Parse, because
        /// Btn_Ekle parses it and stores it on the line.
        /// </summary>
        public string vergi = "0";
        public string birim_adi = "ADET";
        public string trh = "";

        public TekstilUrunEkle()
        {
            InitializeComponent();
            stok_bilgileri.Clear();
            toplamvergi = 0;
            // The ListView shows the ArrayList itself, which raises no change events, so yenile
            // rebinds it after each change.
            Liste_stoklar.ItemsSource = stok_bilgileri;
            Tarih();
            // Started without await; the pickers fill once both requests finish.
            Combobox_Doldur();

            Btn_Temizle.Clicked += Btn_Temizle_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
            Btn_Ekle.Clicked += Btn_Ekle_Clicked;
            Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Stok_Listesi();
        }

        /// <summary>The stock tapped on PerakendeStoklar comes back in its statics; it is read once.</summary>
        private void Stok_Listesi()
        {
            if ((PerakendeStoklar.stok_kodu ?? "") != "")
            {
                Entry_kodu.Text = PerakendeStoklar.stok_kodu;
                EntryStokAdi.Text = PerakendeStoklar.stok_adi ?? "";
                Entry_Brm_Fiyat.Text = PerakendeStoklar.birim_fiyat ?? "0";
                // Here the rate is taken as PerakendeStoklar.vergii gives it, whereas Stok_Getir
                // maps a tax class code to a rate.
                vergi = PerakendeStoklar.vergii.ToString();
                birim_adi = string.IsNullOrEmpty(PerakendeStoklar.birim) ? "ADET" : PerakendeStoklar.birim;
                Entry_Miktar.Text = "";
                PerakendeStoklar.stok_kodu = "";
            }
        }

        private async void Combobox_Doldur()
        {
            try
            {
                var liste = await App.Database.VerileriGetirAsync();
                var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                // Colours and sizes arrive as SprModell lists; only Adi is used, and blank names
                // are skipped.
                var renkUrl = "http://service.example/api/PritevioFonksiyon/RenkIsimleri/?veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                var renkler = JsonConvert.DeserializeObject<List<SprModell>>(await client.GetStringAsync(renkUrl));
                PickerRenk.Items.Clear();
                foreach (var yaz in renkler)
                {
                    if ((yaz.Adi ?? "").Trim() != "")
                    {
                        PickerRenk.Items.Add(yaz.Adi);
                    }
                }
                // Selects the first name, or -1 when none came back; Btn_Ekle then writes an empty
                // Renk or Beden.
                PickerRenk.SelectedIndex = PickerRenk.Items.Count > 0 ? 0 : -1;

                var bedenUrl = "http://service.example/api/PritevioFonksiyon/BedenIsimleri/?veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                var bedenler = JsonConvert.DeserializeObject<List<SprModell>>(await client.GetStringAsync(bedenUrl));
                PickerBeden.Items.Clear();
                foreach (var yaz2 in bedenler)
                {
                    if ((yaz2.Adi ?? "").Trim() != "")
                    {
                        PickerBeden.Items.Add(yaz2.Adi);
                    }
                }
                PickerBeden.SelectedIndex = PickerBeden.Items.Count > 0 ? 0 : -1;
            }
            catch (Exception ex)
            {
                // A failure in either request lands here; if the colour request fails, the size
                // picker is not filled at all.
                await DisplayAlert("UYARI", "Tanımlı renk veya beden bulunamamıştır.", "TAMAM");
            }
        }

        private void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            // Cleared before opening, so coming back without a pick leaves the entries unchanged
            // in Stok_Listesi.
            PerakendeStoklar.stok_kodu = "";
            Navigation.PushAsync(new PerakendeStoklar());
        }

        private void Btn_Temizle_Clicked(object sender, EventArgs e)
        {
            Temizle();
        }

        private void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TekstilOnay(stok_bilgileri));
        }

        private async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
            double miktar;
            double fiyat;
            if (Entry_kodu.Text == "" || Entry_kodu.Text == null)
            {
                await DisplayAlert("UYARI", "Lütfen Stok Seçiniz", "TAMAM");
                return;
            }
            // Quantity must parse in the device culture and be above zero, so "0", "-2" or text is
            // refused. The price only has to parse, so zero or a negative price is accepted.
            if (!double.TryParse((Entry_Miktar.Text ?? "").Trim(), out miktar) || miktar <= 0)
            {
                await DisplayAlert("UYARI", "Lütfen Miktar Giriniz", "TAMAM");
                return;
            }
            if (!double.TryParse((Entry_Brm_Fiyat.Text ?? "").Trim(), out fiyat))
            {
                await DisplayAlert("UYARI", "Lütfen Birim Fiyatı Giriniz", "TAMAM");
                return;
            }
            var liste = await App.Database.VerileriGetirAsync();

            // Worked example: fiyat 12.5, miktar 4 and vergi "18" give tutar 50 and a line tax of
            // 50 × 18 / 100 = 9, which is added to toplamvergi.
            double tutar = fiyat * miktar;
            decimal liste_satir_vergi = (decimal)tutar * decimal.Parse(vergi) / 100;
            toplamvergi += liste_satir_vergi;

            // DepoNumarasi is fixed at "1" and the customer fields come from the settings row.
            // Both Birim and Miktar get the quantity text, and the shown total uses the N format.
            Siparis_Model model = new Siparis_Model()
            {
                StokAdi = EntryStokAdi.Text,
                StokKodu = Entry_kodu.Text,
                BirimFiyati = Entry_Brm_Fiyat.Text.Trim(),
                VergiOrani = vergi,
                DepoNumarasi = "1",
                MusteriKod = liste.First().CariKodu,
                BirimAdi = birim_adi,
                KayitTarihi = trh,
                Tarih = trh,
                Birim = miktar.ToString(),
                Miktar = miktar.ToString(),
                KullaniciAdi = liste.First().CariAdi,
                Tutar = tutar,
                listedeki_satir_sayisi_toplam_tutar = string.Format("{0:N}", tutar),
                Renk = PickerRenk.SelectedIndex > -1 ? PickerRenk.Items[PickerRenk.SelectedIndex] : "",
                Beden = PickerBeden.SelectedIndex > -1 ? PickerBeden.Items[PickerBeden.SelectedIndex] : ""
            };
            stok_bilgileri.Add(model);
            yenile();
            // Temizle also resets vergi and birim_adi, so the next line needs a fresh stock
            // lookup.
            Temizle();
        }

        private async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only "Sil" deletes; choosing "Silme" or "Kapat" leaves the list unchanged.
            var durum = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme", "Sil");
            if (durum == "Sil")
            {
                Siparis_Model secilen = e.Item as Siparis_Model;
                // Subtracts the same tutar × rate / 100 that Btn_Ekle added, using the rate stored
                // on the line; with the example above, 9 is taken back off.
                toplamvergi -= (decimal)secilen.Tutar * decimal.Parse(secilen.VergiOrani) / 100;
                stok_bilgileri.Remove(secilen);
                yenile();
                Temizle();
            }
        }

        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {
            try
            {
                // A false result (the server returned null) and any exception, such as a failed
                // request, both lead to the offer to create the stock.
                if (!await Stok_Getir(Entry_kodu.Text))
                {
                    await StokEklemeKisim();
                }
            }
            catch (Exception ex)
            {
                await StokEklemeKisim();
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                string result = await DependencyService.Get<IQrScanningService>().ScanAsync();
                if (result == null)
                {
                    return;
                }
                try
                {
                    if (!await Stok_Getir(result))
                    {
                        // The scanned code goes into Entry_kodu only when the lookup fails, so
                        // StokEkle1 receives it; on success Stok_Getir has already filled the
                        // entry.
                        Entry_kodu.Text = result;
                        await StokEklemeKisim();
                    }
                }
                catch (Exception ex)
                {
                    Entry_kodu.Text = result;
                    await StokEklemeKisim();
                }
            }
            catch (Exception ex1)
            {
                // Reached when the scanning service itself throws.
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }
        }

        /// <summary>Looks the stock up by barcode or code and fills the entries; false when there is none.</summary>
        private async Task<bool> Stok_Getir(string kod)
        {
            var liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var url = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + kod + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
            // The reply is a single VeriModel. A JSON null yields null and the method returns
            // false, while request or parse errors propagate to the caller.
            var stok = JsonConvert.DeserializeObject<VeriModel>(await client.GetStringAsync(url));
            if (stok == null)
            {
                return false;
            }
            Entry_kodu.Text = stok.STOKKODU;
            EntryStokAdi.Text = stok.STOKISMI;
            // The N format adds group separators of the current culture; double.TryParse in
            // Btn_Ekle accepts them in that same culture.
            Entry_Brm_Fiyat.Text = string.Format("{0:N}", stok.FIYAT);
            // Maps the tax class to a percent: "1"→0, "2"→1, "3"→8, "4"→18, and anything else,
            // null included, →26.
            vergi = stok.STOKPREKANDEVERGI == "1" ? "0" : stok.STOKPREKANDEVERGI == "2" ? "1" : stok.STOKPREKANDEVERGI == "3" ? "8" : stok.STOKPREKANDEVERGI == "4" ? "18" : "26";
            birim_adi = string.IsNullOrEmpty(stok.STOKBIRIM1AD) ? "ADET" : stok.STOKBIRIM1AD;
            Entry_Miktar.Text = "";
            return true;
        }

        public async Task StokEklemeKisim()
        {
            if (await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PushAsync(new StokEkle1(Entry_kodu.Text));
            }
        }

        private void yenile()
        {
            // Setting null first makes the ListView take the list again; assigning the same
            // instance would not count as a change.
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stok_bilgileri;
        }

        private void Temizle()
        {
            Entry_kodu.Text = "";
            EntryStokAdi.Text = "";
            Entry_Miktar.Text = "";
            Entry_Brm_Fiyat.Text = "";
            vergi = "0";
            birim_adi = "ADET";
            Entry_kodu.Focus();
        }

        private void Tarih()
        {
            // The invariant culture keeps the yyyy-MM-dd text the same whatever the device
            // settings are.
            trh = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
