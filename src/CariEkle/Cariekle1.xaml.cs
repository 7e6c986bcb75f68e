/*
 * Collects a new customer account's code, name, phone and tax office details, plus region, group
 * and representative choices, and sends them to a remote HTTP API as query-string parameters. Each
 * time the page appears, it checks through another API call whether the stored online code still
 * matches the server's, and it fills the three pickers from API lists, each backed by a parallel
 * list. The picker change handlers copy the code of the chosen entry into the public code fields,
 * which the save handler reads. Connection settings come from the first row that the local
 * database returns on each call. A successful save or the clear button resets the form and the
 * codes.
 */
using Acr.UserDialogs;
using RenraZo.DataBase;
using RenraZo.Modull;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.CariEkle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cariekle1 : ContentPage
    {
        /// <summary>
        /// These are the codes chosen in the three pickers. They start empty and go into the save
        /// URL unchanged, so a picker left unselected sends an empty value.
        /// </summary>
        public string bolge_kodu = "", grup_kodu = "", plasiyer_kodu = "";
        /// <summary>
        /// Each list holds the objects behind one picker's items in the same order, so picker index
        /// i maps to entry i of its list.
        /// </summary>
        List<Urunler> BolgeDegerleri = new List<Urunler>();
        List<Urunler> GrupDegerleri = new List<Urunler>();
        List<Urunler> PersonelDegerleri = new List<Urunler>();

        public Cariekle1()
        {
            InitializeComponent();
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btn_Cikis.Clicked += Btn_Cikis_Clicked;
            Btn_ileri.Clicked += Btn_ileri_Clicked;
        }

        private async void Btn_ileri_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The codes are public and can be set from outside, so null is turned into an
                // empty string before concatenation.
                bolge_kodu = bolge_kodu ?? "";
                plasiyer_kodu = plasiyer_kodu ?? "";
                grup_kodu = grup_kodu ?? "";
                // Settings are read before the loading dialog opens. An empty settings list makes
                // First throw, which the catch below handles.
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                UserDialogs.Instance.ShowLoading("Cari  Ekleniyor...", MaskType.Clear);
                HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // Only the free-text fields are escaped with EscapeDataString, with null read as
                // empty; the picker codes and settings values are appended as they are.
                var apiLink = "http://app-server.example/api/DoraFonksiyon/CariHesapEkleme/?cari_kod=" + Uri.EscapeDataString(Entry_kodu.Text ?? "") + "&cariAdi=" + Uri.EscapeDataString(Entry_adi.Text ?? "") + "&cari_hareket_tipi=0&cari_baglanti_tipi=0&bolge_kodu=" + bolge_kodu + "&grup_kodu=" + grup_kodu + "&temsilci_kodu=" + plasiyer_kodu + "&cep_tel=" + Uri.EscapeDataString(Entry_telefon.Text ?? "") + "&vergi_daire_adi=" + Uri.EscapeDataString(EntryVergiDaire.Text ?? "") + "&vergi_daire_no=" + Uri.EscapeDataString(EntryVergiDaireNo.Text ?? "") + "&veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                // The response body is ignored. A non-success status makes GetStringAsync throw,
                // so only a successful response reaches the saved alert and the reset.
                await httpClient.GetStringAsync(apiLink);
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI", "Kaydedildi!", "TAMAM");
                Temizle();
            }
            catch (Exception ex)
            {
                // The overlay is hidden before the alert so it does not stay over the error
                // message.
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI", "Hatalı Kayıt!", "TAMAM");

            }
        }
        /// <summary>
        /// Setting SelectedIndex to -1 fires the change handlers, but they skip -1, so the codes
        /// are cleared explicitly on the last line.
        /// </summary>
        void Temizle()
        {
            Entry_kodu.Text = "";
            EntryVergiDaire.Text = "";
            EntryVergiDaireNo.Text = "";
            Entry_adi.Text = "";
            Entry_telefon.Text = "";
            PckrBolge.SelectedIndex = -1;
            PckrGrup.SelectedIndex = -1;
            PckrPlasiyer.SelectedIndex = -1;
            bolge_kodu = grup_kodu = plasiyer_kodu = "";
        }
        private void Btn_Cikis_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            Temizle();
        }

        /// <summary>
        /// The four calls are async void and not awaited, so they run concurrently and can finish
        /// in any order. Each one loads the settings itself.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Kontrol();
            BolgeDoldur();
            GrupDoldur();
            PlasiyerDoldur();
        }
        private async void Kontrol()
        {
            List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            // The login password and the panel connection values pass through Sifrele.DBTencrypt
            // before going into the URL; the login user name is appended directly.
            var apiLink3 = "http://app-server.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + ayar.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(ayar.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=sample_panel_db&user=DB_USER_PLACEHOLDER&sifre=" + Sifrele.DBTencrypt("DB_PASSWORD_PLACEHOLDER");
            var listeler = JsonConvert.DeserializeObject<List<YonetimPanel>>(await httpClient.GetStringAsync(apiLink3));
            foreach (var urun in listeler)
            {
                // If any returned entry's OnlineKod differs from the stored one, the process ends
                // after the alert. For example, one matching entry and one differing entry still
                // end it.
                if (urun.OnlineKod != ayar.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }

            }
        }
        private async void PlasiyerDoldur()
        {
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var apiLink = "http://app-server.example/api/DoraFonksiyon/CariPersoneller/?veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                var listele = JsonConvert.DeserializeObject<List<Urunler>>(await httpClient.GetStringAsync(apiLink));
                // The picker is cleared only after the response is parsed, so a failed request
                // keeps the previous items and their parallel list in step.
                PckrPlasiyer.Items.Clear();
                PersonelDegerleri.Clear();
                foreach (var urun in listele)
                {
                    // The displayed text is first name plus last name; the entry added next
                    // carries the TemsilciKodu that the change handler reads.
                    PckrPlasiyer.Items.Add(urun.PersonelAdi + " " + urun.PersonelSoyadi);
                    PersonelDegerleri.Add(urun);
                }
            }
            catch (Exception ex)
            {
                // Load errors show the raw exception message, while the save path shows a fixed
                // text.
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// The loop compares each entry with the one at the selected index using ==, so it ends
        /// with that entry's TemsilciKodu. For example, index 2 gives
        /// PersonelDegerleri[2].TemsilciKodu. An index of -1 leaves plasiyer_kodu as it was.
        /// </summary>
        private void PckrPlasiyer_SelectedIndexChanged(object sender, EventArgs e)
        {
            int pckrSelected = PckrPlasiyer.SelectedIndex;
            if (pckrSelected > -1)
            {
                foreach (var urun in PersonelDegerleri)
                {

                    if (urun == PersonelDegerleri[pckrSelected])
                    {
                        plasiyer_kodu = urun.TemsilciKodu;

                    }
                }

            }
        }

        /// <summary>
        /// This works like the representative handler: index i sets bolge_kodu to
        /// BolgeDegerleri[i].BolgeKodu, and -1 keeps the current code.
        /// </summary>
        private void PckrBolge_SelectedIndexChanged(object sender, EventArgs e)
        {
            int pckrSelected = PckrBolge.SelectedIndex;
            if (pckrSelected > -1)
            {
                foreach (var urun in BolgeDegerleri)
                {

                    if (urun == BolgeDegerleri[pckrSelected])
                    {
                        bolge_kodu = urun.BolgeKodu;

                    }
                }

            }
        }

        /// <summary>
        /// This works the same way: index i sets grup_kodu to GrupDegerleri[i].GrupKodu, and -1
        /// keeps the current code.
        /// </summary>
        private void PckrGrup_SelectedIndexChanged(object sender, EventArgs e)
        {
            int pckrSelected = PckrGrup.SelectedIndex;
            if (pckrSelected > -1)
            {
                foreach (var urun in GrupDegerleri)
                {

                    if (urun == GrupDegerleri[pckrSelected])
                    {
                        grup_kodu = urun.GrupKodu;

                    }
                }

            }
        }
        /// <summary>
        /// Fills the group picker with GrupAdi values and keeps the matching entries in
        /// GrupDegerleri at the same indices.
        /// </summary>
        private async void GrupDoldur()
        {
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var apiLink = "http://app-server.example/api/DoraFonksiyon/CariGruplar/?veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                var listele = JsonConvert.DeserializeObject<List<Urunler>>(await httpClient.GetStringAsync(apiLink));
                PckrGrup.Items.Clear();
                GrupDegerleri.Clear();
                foreach (var urun in listele)
                {
                    PckrGrup.Items.Add(urun.GrupAdi);
                    GrupDegerleri.Add(urun);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// Fills the region picker with BolgeAdi values and keeps the matching entries in
        /// BolgeDegerleri at the same indices.
        /// </summary>
        private async void BolgeDoldur()
        {
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var apiLink = "http://app-server.example/api/DoraFonksiyon/CariBolgeler/?veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                var listele = JsonConvert.DeserializeObject<List<Urunler>>(await httpClient.GetStringAsync(apiLink));
                PckrBolge.Items.Clear();
                BolgeDegerleri.Clear();
                foreach (var urun in listele)
                {
                    PckrBolge.Items.Add(urun.BolgeAdi);
                    BolgeDegerleri.Add(urun);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
    }
}
