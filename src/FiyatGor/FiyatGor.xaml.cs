/*
 * Price lookup page that reads a stock item by barcode, typed or scanned, from a web service, then
 * shows its name, balance, unit, unit price and per-warehouse stock. Every request builds its
 * query string from the first row of the local Ayar2 settings table, so that row must exist before
 * any method here runs. Kontrol checks the login session on construction and on each appearance.
 * OnAppearing either clears the form or reloads the stock stored in the settings row.
 * VeritabaniTemizle blanks those stored selection fields when the user clears, opens the list or
 * exits.
 */
using Acr.UserDialogs;
using RenraZo.Modull;
using RenraZo.Ortak;
using RenraZo.StokEkleme;
using RenraZo.QRServis;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;


namespace RenraZo.FiyatGor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiyatGor : ContentPage
    {
        public static string text_arama_degeri = "";
        public string sayfa_adi = "FiyatGor";
        /// <summary>
        /// Page name passed by the caller; the value "AnaMenu" makes OnAppearing clear the form
        /// instead of reloading the stored stock.
        /// </summary>
        public string gelen_sayfa_adi = "";
        public string barkod_degeri = "";
        /// <summary>
        /// Kontrol is started without being awaited, so the session check runs while the page
        /// finishes setting up.
        /// </summary>
        public FiyatGor(string ad)
        {
            InitializeComponent();
            Kontrol();
            EntryBarkod.Focus();
            gelen_sayfa_adi = ad;
            EntryBarkod.Focus();
            BtnCikis.Clicked += BtnCikis_Clicked;
            BtnSorgula.Clicked += BtnSorgula_Clicked;
            BtnListe.Clicked += BtnListe_Clicked;
            BtnTemizleee.Clicked += BtnTemizleee_Clicked;
        }
        private async void Kontrol()
        {
            // First() throws on an empty settings table, so at least one Ayar2 row is a
            // precondition here and in every method below.
            List<Ayar2> ayar2 = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var url = "http://mobil.servis.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + ayar2.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(ayar2.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=sample_db&user=sample_user&sifre=" + Sifrele.DBTencrypt("<DB_PASSWORD>");
            List<YonetimPanel> ambalajs2 = JsonConvert.DeserializeObject<List<YonetimPanel>>(await client.GetStringAsync(url));
            // Each record returned for the account is compared with the local OnlineKod; any
            // mismatch shows the alert and ends the whole process, not just this page.
            foreach (var am in ambalajs2)
            {
                if (am.OnlineKod != ayar2.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    var process = Process.GetCurrentProcess();
                    process.Kill();
                }
            }
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            Kontrol();
            EntryBarkod.Focus();
            List<Ayar2> ayar2 = await App.Database.VerileriGetirAsync();
            // Either the stored page name or the caller's name being "AnaMenu" clears the form;
            // otherwise a non-empty stored StokAdi triggers a reload of the stored StokKodu.
            if (ayar2.First().sayfa_adi == "AnaMenu" || gelen_sayfa_adi == "AnaMenu")
            {
                Temizle();
            }
            else
            {
                if (ayar2.First().StokAdi == "")
                {

                }
                else
                {
                    // Stok_Sorgulama is not awaited, so the next line sets the stored barcode
                    // first and the query result overwrites it when it arrives.
                    Stok_Sorgulama(ayar2.First().StokKodu);
                    EntryBarkod.Text = ayar2.First().Barkodu;
                }
            }
        }

        private void Temizle()
        {
            EntryBarkod.Text = ""; EntryadetFiyat.Text = ""; EntryBarkodTur.Text = ""; Entrymiktr.Text = ""; EntryStokKodu.Text = ""; EntryStokAd.Text = ""; EntryadetFiyat.Text = "";
            EntryBarkod.Focus();
        }

        /// <summary>
        /// Unlike Temizle, this also resets the stored selection in the settings row.
        /// </summary>
        private void BtnTemizleee_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            EntryBarkod.Text = ""; EntryadetFiyat.Text = ""; EntryBarkodTur.Text = ""; Entrymiktr.Text = "";EntryStokAd.Text = ""; EntryStokKodu.Text = ""; EntryadetFiyat.Text = "";
            EntryBarkod.Focus();
        }

        private void BtnListe_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            // Clearing the caller name means that on return OnAppearing decides only from the
            // stored settings, not from "AnaMenu".
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Ortak.Stoklar(EntryStokKodu.Text));
        }

        private async void BtnSorgula_Clicked(object sender, EventArgs e)
        {
            if (EntryBarkod.Text == "" || EntryBarkod.Text == null)
            {
                await DisplayAlert("Uyarı", "Lütfen Barkod Numarası Girin!", "ÇIKIŞ");
                return;
            }
            // The query runs in the background, so the barcode set below comes from the settings
            // row until the query fills in the item's own barcode.
            Stok_Sorgulama(EntryBarkod.Text);
            List<Ayar2> ayar2 = await App.Database.VerileriGetirAsync();

            EntryBarkod.Text = ayar2.First().Barkodu;
        }

        private async void BtnCikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }
        /// <summary>
        /// On confirmation the stored selection is cleared before popping back to the root page.
        /// </summary>
        public async Task BackButtonPressed()
        {
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                VeritabaniTemizle();
                await Navigation.PopToRootAsync();
            }
        }
        public async void Stok_Sorgulama(string gelen)
        {
            // The overlay is hidden on the found, not-found and exception paths alike.
            UserDialogs.Instance.ShowLoading("Stok Bilgisi Getiriliyor...", MaskType.Black);
            List<Ayar2> ayar2 = await App.Database.VerileriGetirAsync();
            try
            {
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // Only the scanned or typed code is escaped; the connection values come from the
                // settings row and MainPage.veritabaniAdi.
                var stok_web_servis_yolu = "http://mobil.servis.example/api/DoraFonksiyon/Getir/?code=" + Uri.EscapeDataString(gelen ?? "") + "&veriTabaniYolu=" + ayar2.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar2.First().KullanicAdi + "&sifre=" + ayar2.First().Sifre;
                VeriModel stok = JsonConvert.DeserializeObject<VeriModel>(await client.GetStringAsync(stok_web_servis_yolu));
                // A null result means the code matched no stock, which leads to the add-stock
                // prompt.
                if (stok != null)
                {
                    EntryBarkod.Text = stok.STOKBARKODNO;
                    EntryStokAd.Text = stok.STOKISMI;
                    Entrymiktr.Text = stok.STOKBAKIYE.ToString();
                    EntryStokKodu.Text = stok.STOKKODU;
                    EntryBarkodTur.Text = stok.STOKBIRIM1AD;
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    var fiyat_web_servis_yolu = "http://mobil.servis.example/api/DoraFonksiyon/StokAdetFiyati/?stokKodu=" + EntryStokKodu.Text + "&veriTabaniYolu=" + ayar2.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar2.First().KullanicAdi + "&sifre=" + ayar2.First().Sifre;
                    string fiyat = await client.GetStringAsync(fiyat_web_servis_yolu);
                    // The price arrives as a quoted JSON string; quotes become spaces, which
                    // decimal.Parse tolerates, and tr-TR reads the comma as the decimal separator.
                    // For example, "12,5" becomes 12.5 and is shown by N as 12.50 or 12,50,
                    // depending on the current culture.
                    string fiyat1 = fiyat.Replace('"', ' ');
                    EntryadetFiyat.Text = string.Format("{0:N}", decimal.Parse(fiyat1, new System.Globalization.CultureInfo("tr-TR")));
                    // Started without awaiting; it reads EntryStokKodu, which was set just above.
                    KalanStokGetirmeDepo();
                    UserDialogs.Instance.HideLoading();
                }
                else
                {
                    // The typed barcode is kept so StokEklemeKisim can pass it to the add page.
                    EntryBarkod.Text = gelen;
                    UserDialogs.Instance.HideLoading();
                    await StokEklemeKisim();
                }
            }
            catch (Exception e)
            {
                // Network, JSON and price-parse errors all land here and restore the searched code
                // in the entry.
                EntryBarkod.Text = gelen;
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI", e.Message, "TAMAM");
            }
        }

        public async Task StokEklemeKisim()
        {
            if (await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR"))
            {
                // The new stock page is opened with the current barcode.
                await Navigation.PushAsync(new RenraZo.StokEkleme.StokEkle1(EntryBarkod.Text));
            }
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                string barkod = await DependencyService.Get<IQrScanningService>()
                    .ScanAsync();
                // A null scan result leaves the form unchanged.
                if (barkod != null)
                {
                    Stok_Sorgulama(barkod);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }
        }
        private async void KalanStokGetirmeDepo()
        {
            try
            {
                List<Ayar2> ayar2 = await App.Database.VerileriGetirAsync();
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://mobil.servis.example/api/DoraFonksiyon/DepolardakiStok2Yeni/?stokkodu=" + EntryStokKodu.Text + "&veriTabaniYolu=" + ayar2.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar2.First().KullanicAdi + "&sifre=" + ayar2.First().Sifre;
                // The warehouse list is bound directly to Liste_stoklar; any failure is swallowed
                // and leaves the list as it was.
                List<VeriModel> depolar = JsonConvert.DeserializeObject<List<VeriModel>>(await client.GetStringAsync(url));
                Liste_stoklar.ItemsSource = depolar;
            }
            catch { }
        }

        private async void TapGestureRecognizer_Tapped_Cikis(object sender, EventArgs e)
        {
            // Both tap handlers require a selected stock code and open StokAyrintisi with a label
            // and a flag, "1" for Çıkış here and "0" for Giriş below.
            if (EntryStokKodu.Text == "" || EntryStokKodu.Text == null)
            {
                await DisplayAlert("Uyarı", "Lütfen Stok Seçiniz!", "TAMAM");
                return;
            }
            string daha = "1";
            string mesaj = "Çıkış";
            await Navigation.PushAsync(new StokAyrintisi(mesaj, EntryStokKodu.Text, daha));
        }

        private async void TapGestureRecognizer_Tapped_giris(object sender, EventArgs e)
        {
            if (EntryStokKodu.Text == "" || EntryStokKodu.Text == null)
            {
                await DisplayAlert("Uyarı", "Lütfen Stok Seçiniz!", "TAMAM");
                return;
            }
            string daha = "0";
            string mesaj = "Giriş";
            await Navigation.PushAsync(new StokAyrintisi(mesaj, EntryStokKodu.Text, daha));
        }

        private async void EntryBarkod_Completed(object sender, EventArgs e)
        {
            try
            {
                // Lookup failures are shown by Stok_Sorgulama's own alert, since its work
                // continues after this call returns.
                Stok_Sorgulama(EntryBarkod.Text);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Uyarı", "Ürün Bulunamadı!", "TAMAM");
                EntryBarkod.Focus();
            }
        }
        /// <summary>
        /// Loads the first settings row by its ID, blanks the customer, stock, unit, personnel,
        /// barcode and page-name fields, zeroes Vergi and saves the row; login and connection
        /// fields are left as they are. Callers do not await it, so the save may finish after they
        /// move on.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            List<Ayar2> ayarlar2 = await App.Database.VerileriGetirAsync();
            Ayar2 UrunGetiir2 = await App.Database.IDileGetirAsync(ayarlar2.First().ID);
            UrunGetiir2.CariAdi = "";
            UrunGetiir2.CariKodu = "";
            UrunGetiir2.CariBakiye = "";
            UrunGetiir2.CariTelefon = "";
            UrunGetiir2.StokAdi = "";
            UrunGetiir2.StokKodu = "";
            UrunGetiir2.Birim = "";
            UrunGetiir2.BirimFiyati = "";
            UrunGetiir2.SorM_Adi = "";
            UrunGetiir2.SorM_Kodu = "";
            UrunGetiir2.Personel_Adi = "";
            UrunGetiir2.Personel_Kodu = "";
            UrunGetiir2.Barkodu = "";
            UrunGetiir2.sayfa_adi = "";
            UrunGetiir2.Vergi = 0;
            await App.Database.KaydetAsync(UrunGetiir2);
        }
    }
}
