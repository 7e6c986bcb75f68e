/*
 * Header page for an unplanned goods receipt. Each time it appears, it runs a session check and
 * refills the form from the first stored settings record (Ayar2), which is where the customer,
 * depot, staff and responsibility-centre pages leave their choice. It also asks the server for the
 * document number of the chosen series. The picker index decides waybill (evrak tipi 13) or
 * invoice (3), and that choice is saved both in the stored record and in the static irsaliyemi
 * flag. Ileri packs the header into one SprModell in the static sayfa_bilgileri list and opens
 * PlansizMalKabul2.
 */
using RenraZo.Depolar;
using RenraZo.Modull;
using RenraZo.Ortak;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.SatinAlma.PlansizMalKabul
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlansizMalKabul1 : ContentPage
    {
        /// <summary>
        /// Set in Gelen_Degerler: true when the type picker is on index 0 (waybill), false for any
        /// other index.
        /// </summary>
        public static bool irsaliyemi = true;
        /// <summary>
        /// Public and static, so the header outlives this page instance; Btnileri_Clicked refills
        /// it with exactly one SprModell per document.
        /// </summary>
        public static ArrayList sayfa_bilgileri = new ArrayList();
        public string gelen_sayfa_adi = "";
        /// <summary>
        /// Passed to PlansizMalKabul2 as the name of the calling page.
        /// </summary>
        public string sayfa_Adi = "PlansizSatis2";
        /// <summary>
        /// Stored TerminalSeri, or empty when null; used both in the number query and as the
        /// header's EvrakSeri.
        /// </summary>
        public string terminal_serisi = "";

        /// <summary>
        /// The constructor resets PlansizMalKabul2's static line list and tax total before wiring
        /// the buttons, and starts the type picker on index 0 (waybill).
        /// </summary>
        public PlansizMalKabul1(string ad)
        {
            InitializeComponent();
            gelen_sayfa_adi = ad;
            // A new receipt starts with no lines (a receipt left unfinished keeps them in PlansizMalKabul2's list).
            PlansizMalKabul2.stok_bilgileri.Clear();
            PlansizMalKabul2.toplamvergi = 0;
            Tarih1();
            PckrPlansizsatis.SelectedIndex = 0;
            BtnListele.Clicked += BtnListele_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btnileri.Clicked += Btnileri_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            Btnpersonel.Clicked += Btnpersonel_Clicked;
            BtnSorM.Clicked += BtnSorM_Clicked;
            BtnCikis.Clicked += BtnCikis_Clicked;
        }

        /// <summary>
        /// On EVET, PopToRootAsync drops every page pushed above the root, including any
        /// half-entered receipt pages.
        /// </summary>
        public async Task BackButtonPressed()
        {
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PopToRootAsync();
            }
        }

        private async void BtnCikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        /// <summary>
        /// Kontrol and Gelen_Degerler are async void, so both start here and finish after
        /// OnAppearing returns, in no fixed order.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Kontrol();
            Gelen_Degerler();
        }

        /// <summary>
        /// Session check: if any record the panel service returns has an OnlineKod different from
        /// the stored one, it warns and ends the process. An empty reply passes.
        /// </summary>
        private async void Kontrol()
        {
            // First() needs at least one stored settings record; an empty store throws here.
            var veriler = await App.Database.VerileriGetirAsync();
            HttpClient hc = new HttpClient();
            hc.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string anaLink = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + veriler.First().login_kul_adi +
                "&kul_sifre=" + Sifrele.DBTencrypt(veriler.First().login_sifre) +
                "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") +
                "&databaseAdi=DATABASE_NAME&user=DATABASE_USER&sifre=" + Sifrele.DBTencrypt("DATABASE_PASSWORD");
            var icerenler = await hc.GetStringAsync(anaLink);
            List<YonetimPanel> yonetimpaneli = JsonConvert.DeserializeObject<List<YonetimPanel>>(icerenler);
            foreach (var item in yonetimpaneli)
            {
                if (item.OnlineKod != veriler.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        // Alış irsaliyesi: tip 0 (giriş), cins 0, evrak tipi 13; alış faturası: evrak tipi 3.
        private async void Gelen_Degerler()
        {
            // The type choice and the default depot are written to the stored record before the
            // number query, so the saved record matches the picker. The display fields below still
            // come from liste, which was read before that save.
            var liste = await App.Database.VerileriGetirAsync();
            terminal_serisi = liste.First().TerminalSeri ?? "";
            try
            {
                string tip = "0";
                string cins = "0";
                string evraktip = "13";
                Ayar2 ayar = await App.Database.IDileGetirAsync(liste.First().ID);
                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    ayar.Irsaliyemi = "true";
                    irsaliyemi = true;
                }
                else
                {
                    ayar.Irsaliyemi = "false";
                    irsaliyemi = false;
                    evraktip = "3";
                }
                if (string.IsNullOrEmpty(ayar.depoAdi))
                {
                    // No depot chosen: the default depot (1, shown as "Merkez Depo").
                    ayar.depoID = 1;
                }
                await App.Database.KaydetAsync(ayar);
                EntryEvrakSeri.Text = terminal_serisi;

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // tip and cins stay "0"; only evraktip changes with the picker, and evraknoSira is
                // sent empty.
                string url = "http://mobil.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evraktip + "&evraknoSeri=" + terminal_serisi + "&evraknoSira=&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                // The reply is a JSON string, so its quotes are turned into spaces and trimmed:
                // "\"57\"" becomes "57", which Btnileri_Clicked later parses as an int.
                EntryNo.Text = (await client.GetStringAsync(url)).Replace('"', ' ').Trim();

                EntrySorM.Text = liste.First().SorM_Adi;
                EntryPersonel.Text = liste.First().Personel_Adi;
                EntryDepo.Text = string.IsNullOrEmpty(liste.First().depoAdi) ? "Merkez Depo" : liste.First().depoAdi;
                EntryCariKodu.Text = liste.First().CariKodu;
                EntryCariAdi.Text = liste.First().CariAdi;
            }
            catch (Exception ex)
            {
                // Any failure in the read, save or number query only shows the message; fields
                // already set keep their values.
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }

        void Tarih1()
        {
            // Allowed dates run from 2017-01-01 to 20 days after today, with today preselected.
            PckrTarih.MinimumDate = Convert.ToDateTime("2017-01-01");
            PckrTarih.MaximumDate = DateTime.Now.AddDays(20);
            PckrTarih.Date = DateTime.Now;
            PckrTarih.Format = "dd/MM/yyyy";
        }

        private void BtnSorM_Clicked(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Customer code and depot text must be non-empty. Codes for customer, staff and
        /// responsibility centre are taken from the stored record, while series, number, document
        /// no, payment plan, date and depot name come from the form.
        /// </summary>
        private async void Btnileri_Clicked(object sender, EventArgs e)
        {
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

            var veriler = await App.Database.VerileriGetirAsync();
            SprModell sprmodell = new SprModell();
            sprmodell.CariKod = veriler.First().CariKodu;
            sprmodell.CariUnvan = veriler.First().CariAdi;
            sprmodell.EvrakSeri = terminal_serisi;
            // EntryNo must hold a plain integer such as 57; any other text, including empty after
            // a failed number query, makes int.Parse throw here.
            sprmodell.EvrakSira = int.Parse(EntryNo.Text);
            sprmodell.BelgeNo = EntryBelge.Text ?? "";
            sprmodell.OdemePlani = EntryOP.Text ?? "";
            // Stored as yyyy-MM-dd whatever the picker's dd/MM/yyyy display shows.
            sprmodell.Tarih = PckrTarih.Date.ToString("yyyy-MM-dd");
            sprmodell.Personel = veriler.First().Personel_Kodu;
            sprmodell.SorumluMerkezi = veriler.First().SorM_Kodu;
            sprmodell.DepoAdi = EntryDepo.Text;

            // PlansizMalKabul3 posts the first header of the list: keep only this document's header.
            sayfa_bilgileri.Clear();
            sayfa_bilgileri.Add(sprmodell);

            await Navigation.PushAsync(new PlansizMalKabul2(sayfa_Adi));
        }

        /// <summary>
        /// Only on-screen fields are cleared and the type goes back to waybill; the stored record
        /// is unchanged, so the next Gelen_Degerler run refills customer, staff, centre and depot.
        /// </summary>
        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            PckrPlansizsatis.SelectedIndex = 0;
            EntryBelge.Text = "";
            EntryDepo.Text = "";
            EntrySorM.Text = "";
            EntryPersonel.Text = "";
            EntryOP.Text = "";
            EntryCariAdi.Text = "";
            EntryCariKodu.Text = "";
        }

        private async void BtnListele_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            // The current customer code is handed to Cariler as its starting value.
            await Navigation.PushAsync(new Cariler(EntryCariKodu.Text));
        }

        private void PckrPlansizsatis_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A type change reruns the whole load: the choice is saved and a number is fetched for
            // the new evrak tipi.
            Gelen_Degerler();
        }
    }
}
