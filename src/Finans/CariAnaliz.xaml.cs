/*
 * Shows a financial summary for one cari account (balance, pending orders, uninvoiced waybills,
 * credit limit, remaining limit, cheques and notes) in a Xamarin.Forms page. On each appearance
 * the page checks the session against the server, then either blanks the form or fills it from the
 * cari selection kept in the local settings row. The summary is fetched as JSON from a web
 * endpoint. The listing, clear and main-menu buttons first wipe the stored selection so a later
 * appearance starts from a clean state.
 */
using Acr.UserDialogs;
using RenraZo.Modull;
using RenraZo.Ortak;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Finans
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CariAnaliz : ContentPage
    {
        public string sayfa_adi = "CariAnaliz";

        public string gelen_paket_adi = "";

        public CariAnaliz(string ad)
        {
            // InitializeComponent must run first because Kontrol and the button wiring below touch
            // controls declared in the XAML.
            InitializeComponent();

            Kontrol();

            gelen_paket_adi = ad;

            BtnListele.Clicked += BtnListele_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            BtnAnamenu.Clicked += BtnAnamenu_Clicked;
        }

        /// <summary>
        /// Compares the stored OnlineKod with the code the server returns for this login; any
        /// returned entry that differs means another device has signed in, so the user is warned
        /// and the process is killed.
        /// </summary>
        private async void Kontrol()
        {
            // First() throws InvalidOperationException when the local settings table has no rows.
            List<Ayar2> dbayarlar = await App.Database.VerileriGetirAsync();

            HttpClient hc = new HttpClient();
            hc.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

            //Kullanıcı yetki kontrolü YetkiKisimVeritabani
            string v = "http://panel.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + dbayarlar.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(dbayarlar.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.21") + "&databaseAdi=panel_db&user=panel_user&sifre=" + Sifrele.DBTencrypt("PANEL_DB_PASSWORD");
            var bar2 = await hc.GetStringAsync(v);
            var yonetimpanel = JsonConvert.DeserializeObject<List<YonetimPanel>>(bar2);

            foreach (var ayarlar in yonetimpanel)
            {
                if (ayarlar.OnlineKod != dbayarlar.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// Kontrol is not awaited, so the session check and the loading below run at the same time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Kontrol();


            List<Ayar2> dbayarlar = await App.Database.VerileriGetirAsync();

            // A stored page name of "EkoMenu" makes the form start empty; any other value reloads
            // the cari saved in the settings row.
            if (dbayarlar.First().sayfa_adi == "EkoMenu")
            {
                Temizle();
            }
            else
            {
                GelenDegerler();
            }
        }

        private void BtnAnamenu_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            Navigation.PopToRootAsync();
        }

        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            Temizle();
        }

        /// <summary>
        /// The stored selection is cleared before the cari list page opens with whatever code is
        /// currently typed.
        /// </summary>
        private void BtnListele_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            Navigation.PushAsync(new RenraZo.Ortak.Cariler(EntryCariKodu.Text));
        }

        /// <summary>
        /// Fills the code and name from the stored selection, then queries the analysis endpoint
        /// with that code and the stored connection values.
        /// </summary>
        private async void GelenDegerler()
        {
            List<Ayar2> dbayarlar = await App.Database.VerileriGetirAsync();


            // Any network, JSON or number-parsing failure lands in the catch, which hides the
            // loading indicator and reports that the cari was not found.
            try
            {
                UserDialogs.Instance.ShowLoading("Cari Bilgileri Getiliyor...", MaskType.Black);

                EntryCariKodu.Text = dbayarlar.First().CariKodu;
                EntryCariAdi.Text = dbayarlar.First().CariAdi;

                HttpClient hc = new HttpClient();
                hc.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                // Only the cari code is URL-escaped; the other query values are appended as
                // stored.
                string link = "http://panel.example/api/DoraFonksiyon/CariAnalizGetir/?deger=" + Uri.EscapeDataString(EntryCariKodu.Text) + "&veriTabaniYolu=" + dbayarlar.First().VeriTabaniYolu
                    + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + dbayarlar.First().KullanicAdi + "&sifre=" + dbayarlar.First().Sifre;

                var veriJson = await hc.GetStringAsync(link);
                var analiz = JsonConvert.DeserializeObject<CariAnalizSinif>(veriJson);

                if (EntryCariAdi.Text == "" || EntryCariAdi == null)
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                else
                {
                    // The server amounts are parsed with Turkish separators, so "1.234,56" becomes
                    // 1234.56; "{0:N}" then formats it with two decimals in the device's current
                    // culture.
                    var tr = CultureInfo.GetCultureInfo("tr-TR");
                    EntryBakiye.Text = string.Format("{0:N}", decimal.Parse(analiz.BakiyeTutari, tr));
                    EntryBekleyenSiparis.Text = string.Format("{0:N}", decimal.Parse(analiz.BekleyenSiparisTutari, tr));
                    EntryFaturasizIrsaliye.Text = string.Format("{0:N}", decimal.Parse(analiz.FaturalanmamisIrsaliyeTutari, tr));
                    EntryKrediLimiti.Text = string.Format("{0:N}", decimal.Parse(analiz.KrediLimitiTutari, tr));
                    EntryKalanLimit.Text = string.Format("{0:N}", decimal.Parse(analiz.KalanLimitTutari, tr));
                    EntryCek.Text = string.Format("{0:N}", decimal.Parse(analiz.CekTutari, tr));
                    EntrySenet.Text = string.Format("{0:N}", decimal.Parse(analiz.SenetTutari, tr));

                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Uyarı", "Cari Bilgisi Bulunamadı!", "TAMAM");
            }
        }

        /// <summary>
        /// Resets the stored selection as well as every field on the form.
        /// </summary>
        private void Temizle()
        {
            VeritabaniTemizle();

            EntryCariKodu.Text = "";
            EntryCariAdi.Text = "";
            EntryBakiye.Text = "";
            EntryBekleyenSiparis.Text = "";
            EntryFaturasizIrsaliye.Text = "";
            EntryKrediLimiti.Text = "";
            EntryKalanLimit.Text = "";
            EntryCek.Text = "";
            EntrySenet.Text = "";
        }

        /// <summary>
        /// Reloads the first settings row by its ID, blanks every selection field, sets Vergi to 0
        /// and clears the page name, then saves the row back.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            List<Ayar2> dbayarlar = await App.Database.VerileriGetirAsync();
            Ayar2 dbduzenle = await App.Database.IDileGetirAsync(dbayarlar.First().ID);

            dbduzenle.CariAdi = "";
            dbduzenle.CariKodu = "";
            dbduzenle.CariBakiye = "";
            dbduzenle.CariTelefon = "";
            dbduzenle.StokAdi = "";
            dbduzenle.StokKodu = "";
            dbduzenle.Birim = "";
            dbduzenle.BirimFiyati = "";
            dbduzenle.SorM_Adi = "";
            dbduzenle.SorM_Kodu = "";
            dbduzenle.Personel_Adi = "";
            dbduzenle.Personel_Kodu = "";
            dbduzenle.Barkodu = "";
            dbduzenle.Vergi = 0;
            dbduzenle.sayfa_adi = "";

            // Because callers do not await this method, the save may finish after the caller has
            // already moved on.
            await App.Database.KaydetAsync(dbduzenle);
        }
    }
}
