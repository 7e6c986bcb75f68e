/*
 * Report menu page that first checks whether the locally stored login's online code still matches
 * the server's records, and ends the app if another device has signed in. Its tap and menu
 * handlers push report or main-menu pages onto the navigation stack.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Rapor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RaporMenu : ContentPage
    {
        public RaporMenu()
        {
            InitializeComponent();
            // Kontrol is async void and not awaited, so the page appears before the check
            // finishes.
            Kontrol();
        }
        private async void Kontrol()
        {
            // First() throws if the local table has no rows.
            List<Modull.Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var sonuc = httpClient.GetStringAsync("http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + RenraZo.Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=sampledb&user=sampleuser&sifre=" + Sifrele.DBTencrypt("<DB_PASSWORD>") + "");
            // The request starts in the previous line and is awaited only here.
            List<Modull.YonetimPanel> kullaniciAdi = JsonConvert.DeserializeObject<List<Modull.YonetimPanel>>(await sonuc);
            foreach (var item in kullaniciAdi)
            {
                // Any returned record with a different OnlineKod triggers the exit, and an empty
                // server list passes the check.
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    // Runs only after the user dismisses the alert.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }
        void TapGestureRecognizer_Tapped_CariRapor(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new RenraZo.Rapor.RaporCari.Cari1());
        }

        void TapGestureRecognizer_Tapped_StokRapor(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new RenraZo.Rapor.StokCari.Stoklar1());
        }

        void TapGestureRecognizer_Tapped_SiparisRapor(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new RenraZo.Siparisler.Siparis1());
        }

        void MenuItem1_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new AnaMenuu());
        }
    }
}
