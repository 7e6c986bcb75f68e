/*
 * Main menu page. On construction it checks the account's online code against a remote
 * authorisation service and closes the app if another device has logged in. Each tap handler then
 * pushes one module's page onto the navigation stack. The check is started from the constructor
 * without being awaited, so the menu is shown and usable while the request is in flight. The
 * handlers share no state.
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

namespace RenraZo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnaMenuu : ContentPage
    {
        public AnaMenuu()
        {
            InitializeComponent();
            Kontrol();
        }
        /// <summary>
        /// Reads the local settings row and sends its login name and encoded password, with fixed
        /// connection values, to the authorisation endpoint. It then compares the OnlineKod of
        /// every returned row with the stored one. First() throws if the settings table is empty.
        /// </summary>
        async void Kontrol()
        {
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
                // A single mismatching row is enough. If the stored code is A and the service
                // returns rows with A and B, the B row triggers the alert. An empty answer
                // triggers nothing.
                if (item.OnlineKod != sqldata.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    // The process ends as soon as the alert is dismissed, so the loop never
                    // reaches a later row.
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        private async void TapGestureRecognizer_Tapped_Satis(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Satis.SatisMenu());
        }

        private async void TapGestureRecognizer_Tapped_SatinAlma(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SatinAlma.SatinAlmaMenu());
        }

        private async void TapGestureRecognizer_Tapped_Finans(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Finans.FinansMenu());
        }

        private async void TapGestureRecognizer_Tapped_StokBilgisi(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one and the counting handler pass the string
            // "AnaMenu" to the page they open.
            await Navigation.PushAsync(new FiyatGor.FiyatGor("AnaMenu"));
        }

        private async void TapGestureRecognizer_Tapped_UretimDepo(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new UretimDepo.UretimDepoMenu());
        }

        private async void TapGestureRecognizer_Tapped_Rapor(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Rapor.RaporMenu());
        }

        private async void TapGestureRecognizer_Tapped_Sayim(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Sayim.TabbedPage1("AnaMenu"));
        }

        private async void TapGestureRecognizer_Tapped_Tekstil(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Tekstil.TektstilMenu());
        }

        private async void TapGestureRecognizer_Tapped_Etiket(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Etiket.StokEkleme());
        }

        private async void TapGestureRecognizer_Tapped_Eko(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PaketlerMenu.Eko());
        }
    }
}
