/*
 * Collects the header of a purchase return document and hands it to the next page of the flow.
 * Each time the page appears, it runs a session check against a remote service and, separately,
 * saves the document type to the local settings record, asks a web API for the document number and
 * fills the fields from that record. The forward button packs the header into a SprModell, stores
 * it in the static sayfa_bilgileri list and opens SatinIade2, whose static line list and tax total
 * the constructor resets.
 */
using RenraZo.Modull;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.SatinAlma.Iade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatinIade1 : ContentPage
    {
        /// <summary>
        /// Selected date in year-month-day order, for example "2024-03-05"; Btnileri copies it into
        /// the header's Tarih.
        /// </summary>
        public string tarihh = "";
        public string sayfa_Adi = "SatinIade1";
        public static int depoNo = -1;
        public static bool irsaliyemi = false;
        public string gelen_sayfa_adi = "";
        /// <summary>
        /// Read from the first local settings record; used as the series in the number request and
        /// in the header.
        /// </summary>
        public string terminal_serisi = "";
        /// <summary>
        /// Static, so later pages can read the header without holding a reference to this page.
        /// </summary>
        public static ArrayList sayfa_bilgileri = new ArrayList();

        public SatinIade1(string ad)
        {
            InitializeComponent();

            gelen_sayfa_adi = ad;
            // A new return starts with no lines (a return left unfinished keeps them in SatinIade2's list).
            SatinIade2.stok_bilgileri.Clear();
            // Resets the tax total that belongs to the same document as the cleared lines.
            SatinIade2.toplamvergi = 0;
            Tarih1();

            PckrPlansizsatis.SelectedIndex = 0;
            // A default that Gelen_Degerler replaces with the stored warehouse name.
            EntryDepo.Text = "Merkez Depo";

            BtnListele.Clicked += BtnListele_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btnileri.Clicked += Btnileri_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;//depolar
            Btnpersonel.Clicked += Btnpersonel_Clicked;//plasiyer personel
            BtnSorM.Clicked += BtnSorM_Clicked;//SORM
            BtnCikis.Clicked += BtnCikis_Clicked;//cikis

        }

        /// <summary>
        /// PopToRootAsync removes every page of the return flow, not just this one, and only after
        /// the user confirms.
        /// </summary>
        public async System.Threading.Tasks.Task BackButtonPressed()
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
        /// Runs again each time the page returns to the top, so the fields are refilled from the
        /// stored record; both calls are async void and run side by side without being awaited.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Kontrol();
            Gelen_Degerler();
        }

        private async void Gelen_Degerler()
        {
            var liste = await App.Database.VerileriGetirAsync();
            // First() needs at least one stored record, and this call runs before the try, so an
            // empty table is not shown in the alert below.
            terminal_serisi = liste.First().TerminalSeri ?? "";
            try
            {
                // Index 0 keeps these values; any other index changes only evraktip to "3", since
                // tip and cins stay "0".
                string tip = "0";
                string cinns = "0";
                string evraktip = "13";

                var liste1 = await App.Database.VerileriGetirAsync();

                // The record is loaded again by ID so the type choice can be saved onto it.
                var ayarlar2 = await App.Database.IDileGetirAsync(liste1.First().ID);
                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    ayarlar2.Irsaliyemi = "true";
                }
                else
                {
                    ayarlar2.Irsaliyemi = "false";
                    tip = "0";
                    cinns = "0";
                    evraktip = "3";
                }
                await App.Database.KaydetAsync(ayarlar2);

                EntryEvrakSeri.Text = terminal_serisi;

                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string url = "http://api.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=" + tip + "&cins=" + cinns + "&evrakTip=" + evraktip + "&evraknoSeri=" + terminal_serisi + "&evraknoSira=&veriTabaniYolu=" + liste.First().VeriTabaniYolu+ "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                // Quotes become spaces, so a reply of "42" in quotes becomes " 42 ", which
                // int.Parse in Btnileri still accepts.
                string sevkno = (await httpClient.GetStringAsync(url)).Replace('"', ' ');
                EntryNo.Text = sevkno;
                // If a stored value cannot be filled in, the error is ignored so the fetched
                // number stays on screen.
                try
                {

                    EntrySorM.Text = liste.First().SorM_Adi;
                    EntryPersonel.Text = liste.First().Personel_Adi;
                    EntryDepo.Text = liste.First().depoAdi;
                    EntryCariKodu.Text = liste.First().CariKodu;
                    EntryCariAdi.Text = liste.First().CariAdi;
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// Asks the admin service for the account's entries and compares each OnlineKod with the
        /// local one; a mismatch means another device logged in, and the process is ended after the
        /// alert. An empty reply passes the check.
        /// </summary>
        private async void Kontrol()
        {
            var liste = await App.Database.VerileriGetirAsync();
            var httpclienti = new HttpClient();
            httpclienti.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string urllll = "http://api.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=admin_db&user=service_user&sifre=" + Sifrele.DBTencrypt("PASSWORD_PLACEHOLDER") + "";
            var contenttt = await httpclienti.GetStringAsync(urllll);
            var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<YonetimPanel>>(contenttt);
            foreach (YonetimPanel cmp in list)
            {
                if (cmp.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");

                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }
        /// <summary>
        /// Limits the picker to the range from 2017-01-01 to 20 days ahead and starts it at today.
        /// </summary>
        private void Tarih1()
        {
            DateTime dt = DateTime.Now.AddDays(20);

            PckrTarih.MinimumDate = Convert.ToDateTime("2017-01-01");
            PckrTarih.MaximumDate = dt;
            PckrTarih.Date = DateTime.Now;
            PckrTarih.Format = "dd/MM/yyyy";

            // With the invariant culture, today formats as "05.03.2024"; the dots become dashes
            // and the parts are reversed, giving "2024-03-05".
            string pcktarih = DateTime.Now.ToString("dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture).Split(' ')[0];
            string[] pcktarih1;
            string pckgonder = "";
            if (pcktarih.Contains("/"))
            {
                pckgonder = pcktarih.Replace("/", "-");
                pcktarih1 = pckgonder.Split('-');
                tarihh = pcktarih1[2] + "-" + pcktarih1[1] + "-" + pcktarih1[0];
            }
            else
            {
                pckgonder = pcktarih.Replace(".", "-");
                string[] tartih = pckgonder.Split('-');
                tarihh = tartih[2] + "-" + tartih[1] + "-" + tartih[0];
            }
        }
        private void BtnSorM_Clicked(object sender, EventArgs e)
        {
            // Clears the name of the calling page before a picker page opens; the warehouse and
            // personnel buttons below do the same.
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Depolar.SorM());

        }
        private void Btnpersonel_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Depolar.Personeller());
        }

        private void BtnDepo_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";

            Navigation.PushAsync(new Depolar.Depos());
        }

        /// <summary>
        /// Builds the header; if the number is not a valid integer, nothing is stored and no page
        /// opens.
        /// </summary>
        private async void Btnileri_Clicked(object sender, EventArgs e)
        {
            var liste = await App.Database.VerileriGetirAsync();

            SprModell spr = new SprModell();
            spr.CariKod = liste.First().CariKodu;
            spr.EvrakSeri = terminal_serisi;
            try
            {
                // Blank or non-numeric text throws, and the error message is shown.
                spr.EvrakSira = int.Parse(EntryNo.Text);
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
                return;
            }
            spr.OdemePlani = EntryOP.Text ?? "";
            spr.BelgeNo = EntryBelge.Text;
            spr.Tarih = tarihh;

            // SatinIade3 posts with the first header of the list: keep only this document's header.
            sayfa_bilgileri.Clear();
            // The header is stored before validation, so a failed check leaves it in place; the
            // next press replaces it.
            sayfa_bilgileri.Add(spr);

            // The customer is checked before the warehouse, so only the first missing field is
            // reported.
            if (string.IsNullOrEmpty(EntryCariKodu.Text))
            {
                await DisplayAlert("UYARI", "Cari Bilgisi Boş Geçilemez!", "TAMAM");
            }
            else if (EntryDepo.Text == "" || EntryDepo.Text == null)
            {
                await DisplayAlert("UYARI", "Depo Seçiniz", "TAMAM");
            }
            else
            {
                await Navigation.PushAsync(new SatinIade2(sayfa_Adi));
            }
        }

        /// <summary>
        /// Clears the customer, warehouse and staff fields and resets the type picker; the number,
        /// payment plan and date stay as they are.
        /// </summary>
        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            PckrPlansizsatis.SelectedIndex = 0;
            EntryBelge.Text = "";
            EntryDepo.Text = "";
            EntrySorM.Text = "";
            EntryPersonel.Text = "";
            EntryCariAdi.Text = "";
            EntryCariKodu.Text = "";
        }

        private void BtnListele_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";

            // Passes the current customer code to the list page; it may be empty.
            Navigation.PushAsync(new Ortak.Cariler(EntryCariKodu.Text));
        }

        private void PckrTarih_DateSelected(object sender, DateChangedEventArgs e)
        {
            // "05.03.2024 00:00:00" becomes "05-03-2024 00:00:00", and dropping the last 9
            // characters leaves "05-03-2024", which is then reversed to "2024-03-05".
            string pcktarih = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).Replace(".", "-");
            string[] pcktarih1 = pcktarih.Substring(0, (pcktarih.Length - 9)).Split('-');
            tarihh = pcktarih1[2] + "-" + pcktarih1[1] + "-" + pcktarih1[0];

        }
        private void PckrPlansizsatis_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new type changes evraktip, so the number is requested again and the choice is
            // saved.
            Gelen_Degerler();
        }
    }
}
