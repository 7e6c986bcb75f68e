/*
 * Runs a sales-entry screen where the user picks a stock item by typed code, barcode scan or a
 * stock picker page, chooses a unit and quantity, and adds order lines to a list that is handed to
 * PlansizSatis3 on completion. Lookups go to a web API over HttpClient, with connection values
 * read from the first record of App.Database. The unit picker's change handler then fetches a
 * fresh unit price. Ekle runs brm, Tutar_toplam and Vergi_Top in that order, because the last two
 * read the quantity that brm converts. The line list and the tax total are static, so they outlive
 * a single page instance. The stock fields of the first local record are blanked after each add,
 * clear or completion.
 */
using RenraZo.Modull;
using RenraZo.Ortak;
using RenraZo.QRServis;
using RenraZo.StokEkleme;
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

namespace RenraZo.Satis.PlansizSatis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlansizSatis2 : ContentPage
    {
        /// <summary>
        /// Quantity after unit conversion by brm; both the line amount and the tax are computed
        /// from it, not from the raw Entry_Miktar text.
        /// </summary>
        public double birim_miktar;
        /// <summary>
        /// Unit rows from the unit-type endpoint. brm reads only the first row's coefficients, and
        /// only Gelen_Stok_Degerleri fills this list.
        /// </summary>
        public List<VeriModel> birimDegerleri = new List<VeriModel>();
        /// <summary>
        /// Coefficient of the chosen unit as text. Ekle strips '-' characters and leading spaces
        /// before storing it in the model's Birim.
        /// </summary>
        public string donenKatsayi = "1";
        /// <summary>
        /// Order lines added so far. The list is static, so it survives navigation and new page
        /// instances, and Temizle never empties it.
        /// </summary>
        public static ArrayList stok_bilgileri = new ArrayList();
        public static double liste_adet_tutar = 0.00;
        public double listedeki_satir_sayisi_toplam_tutar;
        /// <summary>
        /// Running tax total across all lines. Vergi_Top adds each line's tax, and deleting a line
        /// subtracts that line's tax.
        /// </summary>
        public static decimal? toplamvergi = 0;
        public static decimal? liste_satir_vergi = 0;

        public string stok_ad = "";
        public string gelen_birim_degeri = "";
        /// <summary>
        /// Decides what OnAppearing does. The value "PlansizSatis2" clears the form; any other
        /// value reloads stock values from the local record.
        /// </summary>
        public string gelen_sayfa_adi = "";
        public string brim_adi = "";
        /// <summary>
        /// Holds the stock's VAT code after a lookup and holds the rate once Vergi_Top has
        /// converted it.
        /// </summary>
        public string vergi = "";
        public string satir_toplami = "";
        public string barkod_kod = "";
        /// <summary>
        /// Today's date as yyyy-MM-dd, set by Tarih and stored in both date fields of each line.
        /// </summary>
        public string trh = "";

        public static string Text_stok_degeri = "";

        public PlansizSatis2(string gele_sayfa)
        {
            InitializeComponent();            
            Entry_kodu.Focus();
            gelen_sayfa_adi = gele_sayfa;
            EntryStokAdi.Text = "";

            // Handlers are wired here; the list tap, unit picker, code entry and scan handlers are
            // bound by name from the XAML.
            Btn_Temizle.Clicked += Btn_Temizle_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
            Btn_Ekle.Clicked += Btn_Ekle_Clicked;
            Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Kontrol and Tarih are async-free or fire-and-forget here; the page continues
            // appearing while the session check is still in flight.
            Kontrol();
            Tarih();
            Entry_kodu.Focus();
            Liste_stoklar.ItemsSource = stok_bilgileri;

            // Btn_Stok_Sec sets this to an empty string before opening the picker, so returning
            // from it loads the chosen stock instead of clearing.
            if (gelen_sayfa_adi == "PlansizSatis2")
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
            // Compares the server's OnlineKod for this login with the one stored locally. Any
            // mismatch means another device has logged in, so the user is warned and the process
            // is ended.
            var verilerdb = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var url2 = "http://service.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + verilerdb.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(verilerdb.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=sample_db" + "&user=sample_user" + "&sifre=" + Sifrele.DBTencrypt("PASSWORD_PLACEHOLDER");
            var content2 = await client.GetStringAsync(url2);
            var Mesajlarım = Newtonsoft.Json.JsonConvert.DeserializeObject<List<YonetimPanel>>(content2);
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
            // VeritabaniTemizle is not awaited, so navigation starts before the local record is
            // blanked.
            VeritabaniTemizle();
            Navigation.PushAsync(new PlansizSatis3(stok_bilgileri));
        }

        /// <summary>
        /// Validates the form, converts the quantity, computes amount and tax, then appends a
        /// Siparis_Model and resets the form and the local record.
        /// </summary>
        async void Btn_Ekle_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Entry_kodu.Text == "")
            {
                await DisplayAlert("UYARI", "Lütfen Stok Seçiniz", "TAMAM");
                return;
            }
            else if (Entry_Miktar.Text == "" || !double.TryParse(Entry_Miktar.Text, out _))
            {
                await DisplayAlert("UYARI", "Lütfen Miktar Giriniz", "TAMAM");
                return;
            }
            else if (PckrBirim.SelectedIndex == -1)
            {
                await DisplayAlert("UYARI", "Birim Seçiniz", "TAMAM");
                return;
            }
            // brm must run first: Tutar_toplam and Vergi_Top both multiply by birim_miktar, which
            // would otherwise hold the previous line's quantity.
            brm();
            var verilerdb = await App.Database.VerileriGetirAsync();
            Tutar_toplam();
            try
            {
                // If the price text cannot be parsed, the exception is thrown before toplamvergi
                // changes, and no line is added.
                Vergi_Top();
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
                return;
            }
            Siparis_Model model = new Siparis_Model()
            {
                StokAdi = EntryStokAdi.Text,
                StokKodu = Entry_kodu.Text,
                BirimFiyati = Entry_Brm_Fiyat.Text,
                VergiOrani = vergi,
                DepoNumarasi = "1",
                MusteriKod = verilerdb.First().CariKodu,
                BirimAdi = brim_adi,
                KayitTarihi = trh,
                Birim = donenKatsayi.Replace('-', ' ').TrimStart(),
                Tarih = trh,
                Miktar = birim_miktar.ToString(),
                KullaniciAdi = verilerdb.First().CariAdi,
                Tutar = liste_adet_tutar,
                listedeki_satir_sayisi_toplam_tutar = satir_toplami
            };
            // The model is built after Vergi_Top, so VergiOrani holds the converted rate. Deletion
            // later relies on that rate.
            stok_bilgileri.Add(model);
            yenile();
            Temizle();
            VeritabaniTemizle();
            Entry_kodu.Focus();
        }

        private void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            // Opens the stock picker with the current code; on return, OnAppearing takes the
            // Gelen_Stok_Degerleri path.
            Navigation.PushAsync(new Ortak.Stoklar(Entry_kodu.Text));
        }

        private void Btn_Temizle_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            Temizle();
        }

        /// <summary>
        /// On "Sil", the line's tax is recomputed as Tutar times VergiOrani / 100 and subtracted.
        /// For example, Tutar 30 at rate 18 removes 5.4, which matches what Vergi_Top added for a
        /// price of 10 and a quantity of 3.
        /// </summary>
        private async void Liste_stoklar_ItemTapped(System.Object sender, ItemTappedEventArgs e)
        {
            var secim = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme", "Sil");

            if (secim == "Sil")
            {
                int secilen_satir_index = Liste_stoklar.TemplatedItems.GetGlobalIndexOfItem(e.Item);
                Siparis_Model ListedScanItems = e.Item as Siparis_Model;
                var liste_tutar = ListedScanItems.Tutar;

                // This local shadows the static field of the same name; only toplamvergi is
                // changed.
                decimal liste_satir_vergi = decimal.Parse(liste_tutar.ToString()) * (decimal.Parse(ListedScanItems.VergiOrani) / 100);
                toplamvergi -= liste_satir_vergi;
                stok_bilgileri.RemoveAt(secilen_satir_index);
                yenile();
                Temizle();
            }
        }

        /// <summary>
        /// ArrayList raises no change notifications, so the ListView is rebound with null and then
        /// the list to force it to redraw.
        /// </summary>
        private void yenile()
        {
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stok_bilgileri;
        }

        private void Temizle()
        {
            Entry_kodu.Text = "";
            Entry_Brm_Fiyat.Text = "";
            EntryStokAdi.Text = "";
            gelen_birim_degeri = "";
            // Setting the index to -1 raises PckrBirim_SelectedIndexChanged, which ignores
            // negative indices, so no price request is sent.
            PckrBirim.SelectedIndex = -1; ;
            PckrBirim.Items.Clear();
            Entry_Miktar.Text = "";
            Entry_kodu.Focus();
        }

        /// <summary>
        /// Scans a barcode and looks it up. If nothing comes back or the request fails, it offers
        /// to add a new stock under the scanned code; a cancelled scan (null) returns with nothing
        /// changed.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                PckrBirim.Items.Clear();
                var data_ayar = await App.Database.VerileriGetirAsync();
                string result = await DependencyService.Get<IQrScanningService>().ScanAsync();
                if (result != null)
                {
                    try
                    {
                        HttpClient client = new HttpClient();
                        client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        // The scanned text is escaped; the other query values come from the first
                        // local settings record.
                        var url = "http://service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Uri.EscapeDataString(result) + "&veriTabaniYolu=" + data_ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + data_ayar.First().KullanicAdi + "&sifre=" + data_ayar.First().Sifre;
                        var content = await client.GetStringAsync(url);
                        var stok = JsonConvert.DeserializeObject<VeriModel>(content);
                        Entry_Miktar.Text = "";
                        if (stok != null)
                        {
                            Entry_Miktar.Text = "";
                            // This path shows STOKKODU in the code entry, while
                            // Entry_kodu_Completed shows STOKBARKODNO.
                            Entry_kodu.Text = stok.STOKKODU;
                            Entry_Brm_Fiyat.Text = string.Format("{0:N}", stok.FIYAT);
                            EntryStokAdi.Text = stok.STOKISMI;

                            vergi = stok.STOKPREKANDEVERGI;
                            var birimadi = "";
                            // A stock with no first unit name gets "ADET" as its only unit.
                            // Selecting index 0 triggers BirimFiyati, which can overwrite the
                            // price set above.
                            if (stok.STOKBIRIM1AD == "" || stok.STOKBIRIM1AD == null)
                            {
                                birimadi = "ADET";
                                PckrBirim.Items.Add(birimadi);
                                PckrBirim.SelectedIndex = 0;                              
                            }                            
                            else
                            {
                                PckrBirim.Items.Add(stok.STOKBIRIM1AD);
                                PckrBirim.SelectedIndex = 0;                                
                            }
                        }
                        else
                        {
                            Entry_kodu.Text = result;
                            await StokEklemeKisim();
                        }
                    }
                    catch (Exception ex)
                    {
                        Entry_kodu.Text = result;
                        await StokEklemeKisim();
                    }
                    await App.Database.VerileriGetirStoklarAsync();
                    if (result == null)
                    {
                        Entry_kodu.Text = "";
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex1)
            {
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }
        }

        /// <summary>
        /// Each selection of a real unit records its name and asynchronously replaces the price
        /// with the unit price for that code and unit.
        /// </summary>
        private void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedIndex = PckrBirim.SelectedIndex;
            if (selectedIndex > -1)
            {
                gelen_birim_degeri = PckrBirim.Items[selectedIndex];
                brim_adi = PckrBirim.Items[selectedIndex];
                BirimFiyati();
            }
        }

        /// <summary>
        /// Asks the API for the price of the current code in brim_adi's unit; the response is a
        /// JSON string written straight into the price entry. Failures are shown as an alert and
        /// the old price stays.
        /// </summary>
        private async void BirimFiyati() //Birim fiyatı için.
        {
            try
            {
                var verilerdb = await App.Database.VerileriGetirAsync();

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://service.example/api/DoraFonksiyon/BirimFiyatidnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text ?? "") + "&birim=" + brim_adi + "&veriTabaniYolu=" + verilerdb.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + verilerdb.First().KullanicAdi + "&sifre=" + verilerdb.First().Sifre;

                var content = await client.GetStringAsync(url);
                var fiyat = JsonConvert.DeserializeObject<string>(content);
                Entry_Brm_Fiyat.Text = fiyat.ToString();
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }

        public async Task StokEklemeKisim()
        {
            var sonuc = await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR");
            if (sonuc)
            {
                await Navigation.PushAsync(new StokEkle1(Entry_kodu.Text));
            }
        }

        /// <summary>
        /// Maps picker index 0 to the quantity as typed, with coefficient "1". Indexes 1 to 3
        /// multiply by the negated STOKBIRIM2 to 4 coefficient of the first birimDegerleri row, and
        /// brim_adi is reset to the first unit's name. For example, coefficient -12 and quantity 2
        /// give birim_miktar 24, and Birim becomes "12".
        /// </summary>
        void brm()
        {
            // Index 1 and above exist only when Gelen_Stok_Degerleri filled the picker; the code
            // and scan lookups add a single unit.
            var selecIndex = PckrBirim.SelectedIndex;
            if (selecIndex == 0)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text);
                donenKatsayi = "1";
            }
            else if (selecIndex == 1)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text) * -(birimDegerleri.First().STOKBIRIM2KATSAYI);
                donenKatsayi = birimDegerleri.First().STOKBIRIM2KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }
            else if (selecIndex == 2)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text) * -(birimDegerleri.First().STOKBIRIM3KATSAYI);
                donenKatsayi = birimDegerleri.First().STOKBIRIM3KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }
            else if (selecIndex == 3)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text) * -(birimDegerleri.First().STOKBIRIM4KATSAYI);
                donenKatsayi = birimDegerleri.First().STOKBIRIM4KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }
        }

        /// <summary>
        /// Runs when the user confirms a typed code. It looks the code up the same way as the scan
        /// path, and both a null result and any exception lead to the add-stock prompt.
        /// </summary>
        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {
            try
            {
                PckrBirim.Items.Clear();
                var data_ayarlar = await App.Database.VerileriGetirAsync();

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text) + "&veriTabaniYolu=" + data_ayarlar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + data_ayarlar.First().KullanicAdi + "&sifre=" + data_ayarlar.First().Sifre;
                var content = await client.GetStringAsync(url);
                var stok = JsonConvert.DeserializeObject<VeriModel>(content);
                Entry_Miktar.Text = "";
                if (stok != null)
                {
                    Entry_Miktar.Text = "";
                    Entry_kodu.Text = stok.STOKBARKODNO;
                    EntryStokAdi.Text = stok.STOKISMI;                    
                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", stok.FIYAT);
                    stok_ad = stok.STOKISMI;
                    vergi = stok.STOKPREKANDEVERGI;
                    var birimadi = "";
                    if (stok.STOKBIRIM1AD == "" || stok.STOKBIRIM1AD == null)
                    {
                        birimadi = "ADET";
                        PckrBirim.Items.Add(birimadi);
                        PckrBirim.SelectedIndex = 0;
                    }                    
                    else
                    {
                        PckrBirim.Items.Add(stok.STOKBIRIM1AD);
                        PckrBirim.SelectedIndex = 0;
                    }
                }
                else
                {
                    await StokEklemeKisim();
                }
            }
            catch (Exception ex)
            {
                await StokEklemeKisim();
            }
        }

        /// <summary>
        /// Example: price 10, birim_miktar 3 and code "4" become rate 18, giving line tax 10 * 3 *
        /// 18 / 100 = 5.4, which is added to toplamvergi.
        /// </summary>
        void Vergi_Top()
        {
            decimal fiyat = decimal.Parse(Entry_Brm_Fiyat.Text);
            // vergi is the stock's VAT code (1-4): its rate applies to the line total. Turned into the rate once the price is read,
            // so that an Ekle refused for its price leaves the code for the next one.
            vergi = vergi == "1" ? "0" : vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : vergi;
            liste_satir_vergi = fiyat * (decimal)birim_miktar * decimal.Parse(vergi.ToString()) / 100;
            toplamvergi += liste_satir_vergi;
        }

        /// <summary>
        /// Line amount is price times the converted quantity. For example, price 10 and
        /// birim_miktar 3 give 30, shown as "30.00" under a culture using '.' decimals. Parse
        /// errors are swallowed and the previous amounts stay.
        /// </summary>
        void Tutar_toplam()
        {
            try
            {
                Double fiyat = Convert.ToDouble(Entry_Brm_Fiyat.Text.Trim());
                Double miktar = Convert.ToDouble(Entry_Miktar.Text.Trim());
                liste_adet_tutar = fiyat * birim_miktar;
                listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar;
                satir_toplami = string.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);

            }
            catch
            {

            }
        }

        void Tarih()
        {
            // The invariant dd.MM.yyyy format uses '.' as the separator, so the else branch swaps
            // the parts into yyyy-MM-dd.
            var tarih = DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture).Split(' ')[0];
            string degis = "";
            if (tarih.Contains("/"))
            {
                degis = tarih.ToString().Replace("/", "-");
                var degis2 = degis.Split('-');
                trh = "18-07-2019";
            }
            else
            {
                degis = tarih.ToString().Replace(".", "-");
                var degis2 = degis.Split('-');
                trh = degis2[2] + "-" + degis2[1] + "-" + degis2[0];
            }
        }

        /// <summary>
        /// Reloads the stock chosen elsewhere from the first local record, with code, price, VAT
        /// code and name, and fills the picker from the unit-type endpoint. Any failure is
        /// swallowed, which leaves the form partly filled.
        /// </summary>
        private async void Gelen_Stok_Degerleri()
        {
            Liste_stoklar.ItemsSource = stok_bilgileri;
            try
            {
                PckrBirim.Items.Clear();
                birimDegerleri.Clear();
                var verilerdb2 = await App.Database.VerileriGetirAsync();
                // An empty stored price is shown as "0,00"; otherwise the stored text is shown.
                var fiyat = verilerdb2.FirstOrDefault().BirimFiyati ?? "";

                Entry_kodu.Text = verilerdb2.FirstOrDefault().StokKodu ?? "";
                Entry_Miktar.Text = "";

                if(fiyat == "")
                {
                    Entry_Brm_Fiyat.Text = "0,00";
                }                
                else
                {
                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", fiyat);
                }

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://service.example/api/DoraFonksiyon/StokListesiBirimTipdnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text) + "&veriTabaniYolu=" + verilerdb2.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + verilerdb2.First().KullanicAdi + "&sifre=" + verilerdb2.First().Sifre;
                var content = await client.GetStringAsync(url);
                var birimler = JsonConvert.DeserializeObject<List<VeriModel>>(content);
                if (birimler != null)
                {
                    // Units are added in order 1 to 4, skipping empty names 2 to 4; brm maps
                    // picker indexes 1 to 3 to coefficients 2 to 4 in that order.
                    foreach (VeriModel item in birimler)
                    {
                        birimDegerleri.Add(item);
                        PckrBirim.Items.Add(item.STOKBIRIM1AD);

                        if (item.STOKBIRIM2AD != "")
                        {
                            PckrBirim.Items.Add(item.STOKBIRIM2AD);
                        }

                        if (item.STOKBIRIM3AD != "")
                        {
                            PckrBirim.Items.Add(item.STOKBIRIM3AD);
                        }

                        if (item.STOKBIRIM4AD != "")
                        {
                            PckrBirim.Items.Add(item.STOKBIRIM4AD);
                        }
                    }
                    PckrBirim.SelectedIndex = 0;
                }

                // Unlike the lookup paths, the VAT code here comes from the local record, not from
                // the API.
                vergi = verilerdb2.First().Vergi.ToString();
                Entry_Miktar.Text = "";
                Liste_stoklar.ItemsSource = stok_bilgileri;
                stok_ad = verilerdb2.FirstOrDefault().StokAdi ?? "";
                EntryStokAdi.Text = stok_ad;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Blanks the stock fields of the first local record, so that a later return to this page
        /// does not reload the previous stock. It is async void, so callers continue before the
        /// save completes.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            var verilerdb = await App.Database.VerileriGetirAsync();
            var db = await App.Database.IDileGetirAsync(verilerdb.First().ID);
            db.StokAdi = "";
            db.StokKodu = "";
            db.Birim = "";
            db.BirimFiyati = "";
            await App.Database.KaydetAsync(db);
        }

    }
}
