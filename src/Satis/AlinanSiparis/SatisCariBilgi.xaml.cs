/*
 * Header page for an order. The constructor stores the order kind in the static fatura_tip, sets
 * the title, and empties SiparisUrunEkleme's static line list and tax totals. Each appearance runs
 * the session check and refills customer, responsibility centre, staff and depot from the first
 * stored settings record, where the picker pages leave their choice. Ileri needs a customer code
 * and a depot, saves the trimmed payment plan into the stored record, and opens SiparisUrunEkleme
 * with this page's name.
 */
using RenraZo.Depolar;
using RenraZo.Modull;
using RenraZo.Ortak;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Satis.AlinanSiparis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatisCariBilgi : ContentPage
    {
        // "a" = alınan sipariş (müşteriden), "v" = verilen sipariş (tedarikçiye); SiparisSonOnay reads it.
        public static string fatura_tip = "";
        public string gelen_sayfa_adi = "";
        /// <summary>
        /// Must equal the string SiparisUrunEkleme.OnAppearing compares with; on a match that page
        /// clears its entry form instead of loading a picked stock.
        /// </summary>
        public string sayfa_Adi = "SatisCariBilgi";

        public SatisCariBilgi(string tip, string gelenSayfa)
        {
            InitializeComponent();
            fatura_tip = tip;
            gelen_sayfa_adi = gelenSayfa;
            // Any tip other than "v" gets the Alınan Sipariş title.
            Title = tip == "v" ? "Verilen Sipariş" : "Alınan Sipariş";

            // A new order starts with no lines.
            SiparisUrunEkleme.stok_bilgileri.Clear();
            SiparisUrunEkleme.toplamvergi = 0;
            // Both totals are reset along with the list, so tax from a previous order is not
            // carried into this one.
            SiparisUrunEkleme.liste_satir_vergi = 0;

            BtnListele.Clicked += BtnListele_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btnileri.Clicked += Btnileri_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            Btnpersonel.Clicked += Btnpersonel_Clicked;
            BtnSorM.Clicked += BtnSorM_Clicked;
            BtnCikis.Clicked += BtnCikis_Clicked;
        }

        public async Task BackButtonPressed()
        {
            // On EVET, every page above the root is popped, order lines included.
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PopToRootAsync();
            }
        }

        private async void BtnCikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        protected override void OnAppearing()
        {
            // Both calls are async void: they start here, run concurrently and finish after
            // OnAppearing returns.
            base.OnAppearing();
            Kontrol();
            Gelen_Degerler();
        }

        /// <summary>
        /// Session check: any returned record whose OnlineKod differs from the stored one triggers
        /// a warning and ends the process; an empty list passes.
        /// </summary>
        private async void Kontrol()
        {
            var liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string url = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=panel_db&user=panel_user&sifre=" + Sifrele.DBTencrypt("<PANEL_DB_PASSWORD>");
            var icerik = await client.GetStringAsync(url);
            List<YonetimPanel> panel = JsonConvert.DeserializeObject<List<YonetimPanel>>(icerik);
            foreach (var item in panel)
            {
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        // The pickers (Cariler, SorM, Personeller, Depos) hand their choice back through Ayar2.
        private async void Gelen_Degerler()
        {
            var liste = await App.Database.VerileriGetirAsync();
            EntryCariKodu.Text = liste.First().CariKodu;
            EntryCariAdi.Text = liste.First().CariAdi;
            EntrySorM.Text = liste.First().SorM_Adi;
            EntryPersonel.Text = liste.First().Personel_Adi;
            // With no depot name stored, "Merkez Depo" is shown, so the depot check in
            // Btnileri_Clicked passes.
            EntryDepo.Text = string.IsNullOrEmpty(liste.First().depoAdi) ? "Merkez Depo" : liste.First().depoAdi;
        }

        private void BtnSorM_Clicked(object sender, EventArgs e)
        {
            // Each picker page is opened without awaiting; its result is read back in
            // Gelen_Degerler on the next appearance.
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new SorM());
        }

        private void Btnpersonel_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Personeller());
        }

        private void BtnDepo_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Depos());
        }

        private async void BtnListele_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            await Navigation.PushAsync(new Cariler(EntryCariKodu.Text));
        }

        private async void Btnileri_Clicked(object sender, EventArgs e)
        {
            // Only the on-screen text is checked, so a value refilled by Gelen_Degerler counts as
            // given.
            if (string.IsNullOrEmpty(EntryCariKodu.Text))
            {
                await DisplayAlert("UYARI", "Cari Bilgisi Boş Geçilemez!", "TAMAM");
                return;
            }
            if (string.IsNullOrEmpty(EntryDepo.Text))
            {
                await DisplayAlert("UYARI", "Depo Seçiniz", "TAMAM");
                return;
            }

            // SiparisSonOnay reads the payment plan (days) from Ayar2.OdemePlani.
            var liste = await App.Database.VerileriGetirAsync();
            // The record is reloaded by ID and saved back with only OdemePlani changed. An empty
            // field stores an empty string, and " 30 " stores "30".
            Ayar2 ayar = await App.Database.IDileGetirAsync(liste.First().ID);
            ayar.OdemePlani = (EntryOP.Text ?? "").Trim();
            await App.Database.KaydetAsync(ayar);

            // sayfa_Adi tells SiparisUrunEkleme to start with a cleared entry form.
            await Navigation.PushAsync(new SiparisUrunEkleme(sayfa_Adi));
        }

        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            // Only the screen is cleared; the stored record keeps its values, and Gelen_Degerler
            // puts them back (except the payment plan) on the next appearance.
            EntryDepo.Text = "";
            EntrySorM.Text = "";
            EntryPersonel.Text = "";
            EntryOP.Text = "";
            EntryCariAdi.Text = "";
            EntryCariKodu.Text = "";
        }
    }
}
