/*
 * Sales menu page that sends the user to one of several sales flows and, on opening, checks with a
 * remote service whether this device still owns the login session. Each tap handler first blanks
 * the customer, stock, staff and depot fields of the first stored settings record, then pushes the
 * chosen page. The session check runs in the background from the constructor; if any returned
 * entry has a different online code, the page shows a warning and ends the process.
 */
using System;
using System.Collections.Generic;
using RenraZo.Modull;
using RenraZo.Satis.AlinanSiparis;
using RenraZo.Satis.Iade;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using RenraZo.Satis.PlanliSatis;
using RenraZo.Satis.PlansizSatis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;

namespace RenraZo.Satis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatisMenu : ContentPage
    {
        /// <summary>
        /// Static, so a value set here is shared by every instance of the page and lasts beyond
        /// this page's lifetime.
        /// </summary>
        public static string Fatura = "";
        public static string sayfa_adi = "SatisMenu";
      
        public SatisMenu()
		{
			InitializeComponent ();
            // Kontrol is async void, so the constructor returns before the remote check finishes,
            // and any exception it throws is not seen here.
            Kontrol();
        }

        private async void TapGestureRecognizer_Tapped_Planli_Satis(object sender, EventArgs e)
        {
            // The clear is awaited before navigation, so the next page reads a record that has
            // already been blanked and saved.
            await VeritabaniTemizle();
            await Navigation.PushAsync(new PlanliSatis1("SatisMenu"));
        }

        private async void TapGestureRecognizer_Tapped_Ana_Menu(object sender, EventArgs e)
        {
            await VeritabaniTemizle();
            await Navigation.PushAsync(new AnaMenuu());
        }

        private async void TapGestureRecognizer_Tapped_Plansiz_Satis(object sender, EventArgs e)
        {
            await VeritabaniTemizle();
            await Navigation.PushAsync(new PlansizSatis1("SatisMenu"));
        }

        private async void TapGestureRecognizer_Tapped_Alinan_Siparis(object sender, EventArgs e)
        {
            await VeritabaniTemizle();
            // The order path sets Fatura to "a" before pushing; the other paths leave it
            // unchanged.
            Fatura = "a";
            await Navigation.PushAsync(new SatisCariBilgi("a", sayfa_adi));
        }

        private async void TapGestureRecognizer_Tapped_Iade(object sender, EventArgs e)
        {
            await VeritabaniTemizle();
            await Navigation.PushAsync(new Iade1("SatisMenu")); 
        }

        private async System.Threading.Tasks.Task VeritabaniTemizle()
        {
            var liste = await App.Database.VerileriGetirAsync();
            // Only the first record returned is cleared; First() throws InvalidOperationException
            // if no records are stored.
            var ayar = await App.Database.IDileGetirAsync(liste.First().ID);
            ayar.CariAdi = "";
            ayar.CariKodu = "";
            ayar.CariBakiye = "";
            ayar.CariTelefon = "";
            ayar.StokAdi = "";
            ayar.StokKodu = "";
            ayar.Birim = "";
            ayar.BirimFiyati = "";
            ayar.SorM_Adi = "";
            ayar.SorM_Kodu = "";
            ayar.Personel_Adi = "";
            ayar.Personel_Kodu = "";
            ayar.Barkodu = "";
            ayar.Vergi = 0;
            // The depot ID resets to 1, not 0.
            ayar.depoID = 1;
            ayar.depoAdi = "";
            ayar.Irsaliyemi = "";


            await App.Database.KaydetAsync(ayar);
        }

        private async void Kontrol()
        {
            // The first stored record supplies the login name, password and online code; an empty
            // list makes First() throw.
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            var http = new HttpClient();
            http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string KomutKur2 = "http://api.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=<DATABASE_NAME>&user=<DATABASE_USER>&sifre=" + Sifrele.DBTencrypt("<DATABASE_PASSWORD>");
            var gelenjson2 = await http.GetStringAsync(KomutKur2);
            List<YonetimPanel> LİSTE = JsonConvert.DeserializeObject<List<YonetimPanel>>(gelenjson2);
            foreach (var item in LİSTE)
            {
                // An empty response triggers nothing; if the local code is "X" and any entry
                // carries "Y", the alert and kill follow.
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    // DisplayAlert is awaited, so the process ends only after the user dismisses
                    // the warning.
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

    }
}
