/*
 * Drives the header page of a return document: it fills the form from the locally stored settings
 * record and a web service, then hands a header model to the next page. The constructor clears the
 * line list and tax total that Iade2 keeps statically, sets the date limits and wires the buttons.
 * Each time the page appears, OnAppearing runs a session check and then Gelen_Degerler.
 * Gelen_Degerler saves the document kind chosen in the picker, fetches the last document number
 * for the terminal series and copies the stored names and codes into the entries. Btnileri_Clicked
 * puts the header into the static sayfa_bilgileri list, checks the customer and depot, and opens
 * Iade2.
 */
using RenraZo.Depolar;
using RenraZo.Modull;
using RenraZo.Ortak;
using Newtonsoft.Json;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static RenraZo.Sifrele;
using System.Threading.Tasks;

namespace RenraZo.Satis.Iade
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Iade1 : ContentPage
	{
        /// <summary>
        /// Static fields keep their values across instances of this page, so a value set here is
        /// still there the next time the page is created.
        /// </summary>
        public static int depoNo = -1;
        public static bool irsaliyemi;
        public string tarihh = "";

        public string gelen_sayfa_adi = "";
        /// <summary>
        /// Shared static list that carries the header model to the next page; Btnileri_Clicked
        /// clears it first, so it holds at most one model.
        /// </summary>
        public static ArrayList sayfa_bilgileri = new ArrayList();
        public string sayfa_Adi = "Iade1";
        public string terminal_serisi = "";
        public Iade1(string ad)
        {
            InitializeComponent();
            gelen_sayfa_adi = ad;
            // A new return starts with no lines (a return left unfinished keeps them in Iade2's list).
            Iade2.stok_bilgileri.Clear();
            // The tax total is reset together with the lines so that a new return starts with a
            // total of zero.
            Iade2.toplamvergi = 0;
            Tarih1();
            PckrPlansizsatis.SelectedIndex = 0;
            EntryDepo.Text = "Merkez Depo";
            BtnListele.Clicked += BtnListele_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btnileri.Clicked += Btnileri_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            Btnpersonel.Clicked += Btnpersonel_Clicked;
            BtnSorM.Clicked += BtnSorM_Clicked;
            BtnCikis.Clicked += BtnCikis_Clicked;
            // Runs after the depot entry was set to "Merkez Depo" and empties it again;
            // Gelen_Degerler later fills it from the stored record.
            Temizle();
          

        }
        public async Task BackButtonPressed()
        {
            var result = await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR");
            if (result)
            {
                // On confirmation the whole navigation stack is popped, so any return in progress
                // is abandoned.
                await Navigation.PopToRootAsync();
                return;

            }
            else
            {
                return;
            }
        }
        private async void BtnCikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }
        private async void Kontrol()
        {
            var veriler = await App.Database.VerileriGetirAsync();
            HttpClient hc = new HttpClient();
            hc.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

            // The request sends the stored login name and password, with the password passed
            // through Sifrele.DBTencrypt.
            string anaLink = "http://mobil.service.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + veriler.First().login_kul_adi +
                "&kul_sifre=" + Sifrele.DBTencrypt(veriler.First().login_sifre) +
                "&veriTabaniYolu=" + DBTencrypt("203.0.113.10") +
                "&databaseAdi=DATABASE_NAME&user=DATABASE_USER&sifre=" + Sifrele.DBTencrypt("DATABASE_PASSWORD");

            var icerenler = await hc.GetStringAsync(anaLink); // web servisi
            List<YonetimPanel> yonetimpaneli = JsonConvert.DeserializeObject<List<YonetimPanel>>(icerenler);
            foreach (var item in yonetimpaneli)
            {
                // Any returned row whose OnlineKod differs from the stored one means another
                // device has signed in, and the process is killed after the alert.
                if (item.OnlineKod != veriler.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }
            }
        }
        /// <summary>
        /// Leaves EntryOP unchanged, unlike BtnTemizle_Clicked.
        /// </summary>
        private void Temizle()
        {
            PckrPlansizsatis.SelectedIndex = 0;
            EntryBelge.Text = "";
            EntryDepo.Text = "";
            EntrySorM.Text = "";
            EntryPersonel.Text = "";
            EntryCariAdi.Text = "";
            EntryCariKodu.Text = "";
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Kontrol is async void and is not awaited, so it runs alongside Gelen_Degerler.
            Kontrol();
            // Runs on every appearance, so after returning from the customer, depot, staff or SorM
            // pages the entries are filled again from the stored record.
            Gelen_Degerler();
        }
        async private void Gelen_Degerler()
        {
            var liste = await App.Database.VerileriGetirAsync();
            terminal_serisi = liste.First().TerminalSeri == null ? "" : liste.First().TerminalSeri.ToString();
            try
            {
                string tip = "1";
                string cins = "0";
                string evraktip = "1";
                var veriler = await App.Database.VerileriGetirAsync();
                Ayar2 ayar = await App.Database.IDileGetirAsync(veriler.First().ID);
                // Index 0 saves Irsaliyemi "true" and sends evrakTip 1; any other index saves
                // "false" and sends evrakTip 4. tip and cins stay "1" and "0" in both cases.
                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    ayar.Irsaliyemi = "true";
                }
                else
                {
                    ayar.Irsaliyemi = "false";
                    tip = "1";
                    cins = "0";
                    evraktip = "4";
                }
                await App.Database.KaydetAsync(ayar);
                EntryEvrakSeri.Text = terminal_serisi;


                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                Uri adres = new Uri("http://mobil.service.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evraktip + "&evraknoSeri=" + terminal_serisi + "&evraknoSira=&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "");
                var icerenler = await client.GetStringAsync(adres);
                // The service returns the number as a quoted JSON string. Each quote becomes a
                // space, so the entry holds the digits padded with spaces, which int.Parse in
                // Btnileri_Clicked accepts.
                var no = icerenler.Replace('"', ' ');
                EntryNo.Text = no;

                // Missing fields in the stored record are ignored here, so the entries that were
                // already set keep their values.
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
                // Errors from the database or the web request show up as an alert and do not crash
                // the page.
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        void Tarih1()
        {
            DateTime Suan = DateTime.Now;

            // The latest date that can be picked is twenty days from today.
            var sonTarih = Suan.AddDays(20);


            PckrTarih.MinimumDate = Convert.ToDateTime("2017-01-01");
            PckrTarih.MaximumDate = sonTarih;
            PckrTarih.Date = DateTime.Now;
            PckrTarih.Format = "dd/MM/yyyy";


            // The "." in the format is a literal, so with the invariant culture the text is in
            // dotted day.month.year form.
            string mystring = DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture).Split(' ')[0];
            string tarih = "";

            if (mystring.Contains("/"))
            {
                tarih = mystring.Replace('/', '-');
                string[] aa = tarih.Split('-');
                
                tarihh = DateTime.Now.ToString("dd-MM-yyyy");
            }

            else
            {
                // The parts are put back in year-month-day order, so 05.03.YYYY becomes YYYY-03-05
                // in tarihh.
                tarih = mystring.Replace('.', '-');
                string[] aa = tarih.Split('-');
                tarihh = aa[2] + "-" + aa[1] + "-" + aa[0];

            }
        }
        private void BtnSorM_Clicked(object sender, EventArgs e)
        {
            // The name of the calling page is cleared before one of the selection pages is opened;
            // the same applies in the other button handlers.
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
        private async void Btnileri_Clicked(object sender, EventArgs e)
        {
            // The customer code for the model comes from the stored record, not from
            // EntryCariKodu.
            var veriler = await App.Database.VerileriGetirAsync();
            SprModell sprmodell = new SprModell();
            sprmodell.CariKod = veriler.First().CariKodu;
            sprmodell.EvrakSeri = EntryEvrakSeri.Text;
            try
            {
                // If EntryNo is empty or not numeric, only an alert is shown, and nothing is
                // stored or opened.
                sprmodell.EvrakSira = int.Parse(EntryNo.Text);
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
                return;
            }
            sprmodell.BelgeNo = EntryBelge.Text;
            sprmodell.OdemePlani = EntryOP.Text;
            sprmodell.Tarih = tarihh;
            // The model is stored before the checks below run, so even when a check fails it stays
            // in sayfa_bilgileri.
            sayfa_bilgileri.Clear();
            sayfa_bilgileri.Add(sprmodell);


            // Only an empty string is caught here; the depot check also treats null as missing.
            if (EntryCariKodu.Text == "")
            {
                await DisplayAlert("UYARI", "Cari Bilgisi Boş Geçilemez!", "TAMAM");
                return;
            }


            else if (EntryDepo.Text == "" || EntryDepo.Text == null)
            {
                await DisplayAlert("UYARI", "Depo Seçiniz", "TAMAM");
                return;
            }
            else
            {
                // sayfa_Adi tells Iade2 which page opened it.
                await Navigation.PushAsync(new Iade2(sayfa_Adi));
            }
        }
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
            // The current customer code is passed on to the customer list page.
            await Navigation.PushAsync(new Cariler(EntryCariKodu.Text));
        }

        private void PckrTarih_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Only the date part before the space is kept. The same dot-to-dash swap as in Tarih1
            // gives year-month-day.
            string mystring = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).Split(' ')[0];
            string tarih = "";

            if (mystring.Contains("/"))
            {
                tarih = mystring.Replace('/', '-');
                var aa = tarih.Split('-');
                tarihh = aa[2] + "-" + aa[1] + "-" + aa[0];
            }
            else
            {
                tarih = mystring.Replace('.', '-');
                var aa = tarih.Split('-');
                tarihh = aa[2] + "-" + aa[1] + "-" + aa[0];
            }

        }

        private void PckrPlansizsatis_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the document kind saves the new Irsaliyemi value and fetches the document
            // number again, because the number sequence depends on evrakTip.
            Gelen_Degerler();
        }
    }
}
