/*
 * Finance menu page that, once created, asks a web API whether the stored login's session code is
 * still current and ends the app if it is not. The collection, account-analysis and payment tap
 * handlers each write "EkoMenu" as the page name on the first locally stored settings row before
 * pushing their page. The main-menu handler pushes its page directly.
 */
using RenraZo.Modull;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Finans
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinansMenu : ContentPage
    {
        public FinansMenu()
        {
            InitializeComponent();
            // Kontrol is async void, so the constructor returns before the check ends and the page
            // can take taps meanwhile.
            Kontrol();
        }
        async void Kontrol()
        {
            // Only the first stored row is used, and First throws if the local table is empty.
            List<Ayar2> sqldata = await App.Database.VerileriGetirAsync();
            HttpClient myClient = new HttpClient();
            myClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string apiRoute = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + sqldata.First().login_kul_adi +
                "&kul_sifre=" + Sifrele.DBTencrypt(sqldata.First().login_sifre) +
                "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") +
                "&databaseAdi=sample_db" +
                "&user=sample_user" +
                "&sifre=" + Sifrele.DBTencrypt("DB_PASSWORD_PLACEHOLDER");
            List<YonetimPanel> ay = JsonConvert.DeserializeObject<List<YonetimPanel>>(await myClient.GetStringAsync(apiRoute));

            foreach (var item in ay)
            {
                // Each returned record's OnlineKod is compared with the local one. The first
                // mismatch shows the alert and kills the process, so later records are never
                // checked. An empty response list passes silently.
                if (item.OnlineKod != sqldata.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }
            }
        }
        private async void TapGestureRecognizer_Tapped_Tahsilat(object sender, EventArgs e)
        {
            List<Ayar2> sqliste = await App.Database.VerileriGetirAsync();
            // Re-reads the first row by its ID, changes only sayfa_adi and saves it back.
            var gelenveri = await App.Database.IDileGetirAsync(sqliste.First().ID);
            gelenveri.sayfa_adi = "EkoMenu";
            await App.Database.KaydetAsync(gelenveri);

            await Navigation.PushAsync(new Tahsilat("Pro"));
        }
        private async void TapGestureRecognizer_Tapped_CariAnaliz(object sender, EventArgs e)
        {
            List<Ayar2> sqliste = await App.Database.VerileriGetirAsync();
            var gelenveri = await App.Database.IDileGetirAsync(sqliste.First().ID);
            gelenveri.sayfa_adi = "EkoMenu";
            await App.Database.KaydetAsync(gelenveri);

            // The page name is saved before navigating, the same as in the other two handlers.
            await Navigation.PushAsync(new AnalizBottom());
        }
        private async void TapGestureRecognizer_Tapped_Odeme(object sender, EventArgs e)
        {
            List<Ayar2> sqliste = await App.Database.VerileriGetirAsync();
            var gelenveri = await App.Database.IDileGetirAsync(sqliste.First().ID);
            gelenveri.sayfa_adi = "EkoMenu";
            await App.Database.KaydetAsync(gelenveri);
            await Navigation.PushAsync(new Odeme("Pro"));
        }

        private async void TapGestureRecognizer_Tapped_Ana_Menu(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one leaves the stored page name unchanged.
            await Navigation.PushAsync(new AnaMenuu());
        }
    }
}
