/*
 * Menu page that checks, as soon as it is built, whether the stored login still matches the
 * session the web service reports, and shows an alert and ends the process if not. Its tap
 * handlers push the DepoAraSevk1, Sarf1, Fire1, SatisFisi1 and AnaMenuu pages.
 */
using RenraZo.Modull;
using RenraZo.UretimDepo.DepolarArasiSevk;
using RenraZo.UretimDepo.FireCikisi;
using RenraZo.UretimDepo.SarfCikisi;
using RenraZo.UretimDepo.SatisFisi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.UretimDepo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UretimDepoMenu : ContentPage
    {
        public UretimDepoMenu()
        {
            InitializeComponent();
            // Kontrol is async void, so the constructor does not wait for it and the page can
            // appear before the check finishes.
            Kontrol();
        }

        private async void Kontrol()
        {
            // Each later use reads liste.First(), so at least one stored row must exist, or First
            // throws.
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();


            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

            // The login name goes in plain text, while the password and the server address are
            // passed through Sifrele.DBTencrypt first.
            string url = "http://mobile.example/api/PritevioFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) +
              "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=<DATABASE_NAME>&user=<DB_USER>&sifre=" + Sifrele.DBTencrypt("<DB_PASSWORD>");
            var content = await client.GetStringAsync(url);

            List<YonetimPanel> yt = JsonConvert.DeserializeObject<List<YonetimPanel>>(content);

            foreach (YonetimPanel a in yt)
            {
                // Any returned entry whose OnlineKod differs from the local one triggers the exit,
                // and an empty result leaves the app running.
                if (a.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    // This runs only after the user dismisses the awaited alert.
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        #region Navigation

        private async void TapGestureRecognizer_Tapped_DepolarArasiSevk(object sender, EventArgs e)
        {
            // Each warehouse page gets the same "Uretim" argument.
            await Navigation.PushAsync(new DepoAraSevk1("Uretim"));
        }

        private async void TapGestureRecognizer_Tapped_Ana_Menu(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AnaMenuu());
        }

        private async void TapGestureRecognizer_TappedSarfCikis(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Sarf1("Uretim"));
        }

        private async void TapGestureRecognizer_Tapped_Fire(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Fire1("Uretim"));
        }

        private async void TapGestureRecognizer_Tapped_SatisFisi(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SatisFisi1("Uretim"));
        }

        #endregion
    }
}
