/*
 * Collects the header of a sales slip and hands it to the unplanned-sale pages. The constructor
 * empties PlansizSatis2's static line list and tax total. Each appearance checks the session code,
 * stores in the settings row whether the slip is a dispatch note, and fetches the next number for
 * that type. It also shows the customer and depot held in the row. The forward button checks
 * customer and depot, then puts a SprModell into PlansizSatis1's static `sayfa_bilgileri` together
 * with the `irsaliyemi` flag. After that it blanks the stock fields of the row and pushes
 * PlansizSatis2. The first Ayar2 row and these static members are the state shared with those
 * pages.
 */
using RenraZo.Modull;
using RenraZo.Satis.PlansizSatis;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.UretimDepo.SatisFisi
{
    /// <summary>
    /// Header of a sales slip from the production depot: type (dispatch note or invoice), series and
    /// number proposed by the server, date, document number, customer and depot. The lines and the
    /// posting are those of an unplanned sale: PlansizSatis2, then PlansizSatis3, which read the
    /// header from PlansizSatis1.sayfa_bilgileri and Ayar2 (Irsaliyemi, CariKodu, depoID).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatisFisi1 : ContentPage
    {
        /// <summary>
        /// Picked date as yyyy-MM-dd, copied into the header by Btnileri_Clicked.
        /// </summary>
        public string tarihh = "";
        /// <summary>
        /// Passed to PlansizSatis2 as the name of the calling page.
        /// </summary>
        public string sayfa_Adi = "SatisFisi1";
        public string gelen_sayfa_adi = "";
        /// <summary>
        /// Series from the settings row. It is used both in the number query and in the header.
        /// </summary>
        public string terminal_serisi = "";

        public SatisFisi1(string ad)
        {
            InitializeComponent();
            gelen_sayfa_adi = ad;
            // A new slip starts with no lines (a sale left unfinished keeps them in PlansizSatis2's list).
            PlansizSatis2.stok_bilgileri.Clear();
            // Reset together with the list, so the tax of an earlier slip does not carry into a
            // new one.
            PlansizSatis2.toplamvergi = 0;
            Tarih1();
            // Index 0 is the default. Gelen_Degerler and Btnileri_Clicked treat every index other
            // than 1 as a dispatch note.
            PckrSatisTuru.SelectedIndex = 0;

            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btnileri.Clicked += Btnileri_Clicked;
            BtnCari.Clicked += BtnCari_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            BtnCikis.Clicked += BtnCikis_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so a customer or depot stored in the settings row while
            // another page was on top is shown on return. Both calls are async void and start
            // without waiting for each other.
            Kontrol();
            Gelen_Degerler();
        }

        /// <summary>
        /// Same check as in Fire1: if any of the account's rows carries an OnlineKod other than the
        /// stored one, the app shows an alert and its process is killed.
        /// </summary>
        private async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string url = "http://mobile.example/api/PritevioFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) +
              "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=<DATABASE_NAME>&user=<DB_USER>&sifre=" + Sifrele.DBTencrypt("<DB_PASSWORD>");
            var content = await client.GetStringAsync(url);
            List<YonetimPanel> yt = JsonConvert.DeserializeObject<List<YonetimPanel>>(content);
            foreach (YonetimPanel a in yt)
            {
                // The first mismatch ends the process. An empty answer list leaves the app
                // running.
                if (a.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        private async void Gelen_Degerler()
        {
            try
            {
                // `tip` and `cins` are fixed. `evraktip` is 1 for a dispatch note and becomes 4
                // for index 1; for example, index 1 stores Irsaliyemi "false" and asks for
                // evrakTip=4.
                string tip = "1";
                string cins = "0";
                string evraktip = "1";

                List<Ayar2> liste1 = await App.Database.VerileriGetirAsync();
                Ayar2 ayarlar = await App.Database.IDileGetirAsync(liste1.First().ID);
                if (PckrSatisTuru.SelectedIndex == 1)
                {
                    ayarlar.Irsaliyemi = "false";
                    evraktip = "4";
                }
                else
                {
                    ayarlar.Irsaliyemi = "true";
                }
                // Saved before the number query, so the pages that read Irsaliyemi from Ayar2 see
                // the type currently chosen here.
                await App.Database.KaydetAsync(ayarlar);

                // Read again after the save, so these fields come from the row as stored.
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                terminal_serisi = liste.First().TerminalSeri ?? "";
                EntryEvrakSeri.Text = terminal_serisi;
                EntryCariKodu.Text = liste.First().CariKodu ?? "";
                EntryCariAdi.Text = liste.First().CariAdi ?? "";
                EntryDepo.Text = liste.First().depoAdi ?? "";
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string url = "http://mobil.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evraktip + "&evraknoSeri=" + terminal_serisi + "&evraknoSira=&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                // Quotes around a JSON string answer are replaced by spaces and trimmed: "\"17\""
                // gives "17".
                EntryNo.Text = (await client.GetStringAsync(url)).Replace('"', ' ').Trim();
            }
            catch (Exception ex)
            {
                // A failure (empty settings table, network error) shows an alert, and EntryNo
                // keeps its earlier text.
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }

        private void PckrSatisTuru_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new sale type saves the new Irsaliyemi and fetches a number for the other
            // evrakTip, so the shown number follows the type.
            Gelen_Degerler();
        }

        private void BtnCari_Clicked(object sender, EventArgs e)
        {
            // The customer page receives the code currently in the box.
            Navigation.PushAsync(new Ortak.Cariler(EntryCariKodu.Text));
        }

        private void BtnDepo_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Depolar.Depos());
        }

        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            Tarih1();
            EntryBelge.Text = "";
        }

        private async void Btnileri_Clicked(object sender, EventArgs e)
        {
            // The customer is checked before the depot. Empty or null text stops with an alert.
            if (EntryCariKodu.Text == "" || EntryCariKodu.Text == null)
            {
                await DisplayAlert("UYARI", "Cari Bilgisi Boş Geçilemez!", "TAMAM");
                return;
            }
            if (EntryDepo.Text == "" || EntryDepo.Text == null)
            {
                await DisplayAlert("UYARI", "Depo Seçiniz", "TAMAM");
                return;
            }
            try
            {
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();

                SprModell spr = new SprModell();
                // Taken from the settings row, not from EntryCariKodu. The two match after
                // Gelen_Degerler unless the row has changed since.
                spr.CariKod = liste.First().CariKodu;
                spr.EvrakSeri = terminal_serisi;
                // An empty or non-numeric number throws here, and the catch shows it without
                // navigating.
                spr.EvrakSira = int.Parse(EntryNo.Text);
                spr.BelgeNo = EntryBelge.Text ?? "";
                // Fixed values: payment plan "0" and no responsibility centre.
                spr.OdemePlani = "0";
                spr.SorumluMerkezi = "";
                spr.Tarih = tarihh;

                // True for every index except 1, matching what Gelen_Degerler stored in
                // Irsaliyemi.
                PlansizSatis1.irsaliyemi = PckrSatisTuru.SelectedIndex != 1;
                // Cleared first, so the current header is the only element, at index 0.
                PlansizSatis1.sayfa_bilgileri.Clear();
                PlansizSatis1.sayfa_bilgileri.Add(spr);

                // Awaited before the push, so the blanked row is saved before PlansizSatis2 is
                // built.
                await VeritabaniTemizle();
                await Navigation.PushAsync(new PlansizSatis2(sayfa_Adi));
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }

        public async Task BackButtonPressed()
        {
            // "EVET" pops every page above the root; "HAYIR" leaves the page open.
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PopToRootAsync();
            }
        }

        private async void BtnCikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        private void Tarih1()
        {
            // Dates run from 2017-01-01 to 20 days after today.
            PckrTarih.MinimumDate = new DateTime(2017, 1, 1);
            PckrTarih.MaximumDate = DateTime.Now.AddDays(20);
            PckrTarih.Date = DateTime.Now;
            PckrTarih.Format = "dd/MM/yyyy";
            // `tarihh` is set here as well, so it holds today's date even if no date is picked.
            tarihh = PckrTarih.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private void PckrTarih_DateSelected(object sender, DateChangedEventArgs e)
        {
            tarihh = e.NewDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>The stock last picked elsewhere must not reach the line page.</summary>
        private async Task VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            // The row is fetched again by the first row's ID and saved back, so customer, depot
            // and Irsaliyemi stay as they are.
            Ayar2 ayarlar = await App.Database.IDileGetirAsync(liste.First().ID);
            ayarlar.StokAdi = "";
            ayarlar.StokKodu = "";
            ayarlar.Birim = "";
            ayarlar.BirimFiyati = "";
            ayarlar.Barkodu = "";
            ayarlar.Vergi = 0;
            await App.Database.KaydetAsync(ayarlar);
        }
    }
}
