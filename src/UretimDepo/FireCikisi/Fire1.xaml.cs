/*
 * Collects the header of a stock-out document and opens the page where its lines are entered. Each
 * time the page appears, it checks that the stored session code still matches the server's. It
 * also fills the series and depot from the first local settings row (Ayar2) and asks the server
 * for the next document number for `cins`. The forward button checks the depot and packs series,
 * number, document number and date into a SprModell inside an ArrayList. It then blanks the stock
 * fields of that settings row and pushes the page returned by the virtual Satirlar. Sarf1 reuses
 * all of this with its own `cins`, `sayfa_Adi` and Satirlar.
 */
using RenraZo.Modull;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.UretimDepo.FireCikisi
{
    /// <summary>Header of a scrap (fire) stock-out: series and number proposed by the server, date, document number and the depot the goods leave; the lines are entered on Fire2.</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Fire1 : ContentPage
    {
        /// <summary>
        /// Holds the picked date as yyyy-MM-dd. Tarih1 and PckrTarih_DateSelected write it, and
        /// Btnileri_Clicked copies it into the header.
        /// </summary>
        public string tarihh = "";
        /// <summary>
        /// Passed to the line page as the name of the calling page. Sarf1 replaces it in its
        /// constructor, after this constructor has run.
        /// </summary>
        public string sayfa_Adi = "Fire1";
        public string gelen_sayfa_adi = "";
        /// <summary>
        /// Series from the settings row. It is used both in the number query and in the header, so
        /// the proposed number belongs to this series.
        /// </summary>
        public string terminal_serisi = "";

        // Fire çıkışı: stok hareketi cinsi 4; Sarf1 bunu 5 yapar.
        protected string cins = "4";

        public Fire1(string ad)
        {
            InitializeComponent();
            gelen_sayfa_adi = ad;
            Tarih1();

            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btnileri.Clicked += Btnileri_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            BtnCikis.Clicked += BtnCikis_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance rather than in the constructor. A `cins` set by a subclass
            // after base(ad) is therefore already in effect, and a depot stored in the settings
            // row while another page was on top shows up on return. Both calls are async void, so
            // they start without waiting for each other.
            Kontrol();
            Gelen_Degerler();
        }

        /// <summary>
        /// Asks the management API for the account's rows, using the login name and the encrypted
        /// login password. A row whose OnlineKod differs from the locally stored code ends the app.
        /// </summary>
        private async void Kontrol()
        {
            var liste = await App.Database.VerileriGetirAsync();
            HttpClient http = new HttpClient();
            http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string urlyonetim = "http://mobil-api.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" +
                        Sifrele.DBTencrypt("203.0.113.21") + "&databaseAdi=" + "ornek_yonetimdb" + "&user=" + "ornek_kullanici" + "&sifre=" + Sifrele.DBTencrypt("<YONETIM_DB_SIFRESI>");
            var listyonetim = JsonConvert.DeserializeObject<List<YonetimPanel>>(await http.GetStringAsync(urlyonetim));
            foreach (var itemYonetim in listyonetim)
            {
                // The first mismatching row shows the alert and kills the process, so later rows
                // are never compared. An empty answer list leaves the app running.
                if (itemYonetim.OnlineKod != liste.First().OnlineKod)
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
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                // A null series becomes "" and is sent as an empty evraknoSeri.
                terminal_serisi = liste.First().TerminalSeri ?? "";
                EntryEvrakSeri.Text = terminal_serisi;
                EntryDepo.Text = liste.First().depoAdi ?? "";
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // The query uses tip=1, evrakTip=0 and an empty evraknoSira, with `cins` taken
                // from the field (4 here, 5 in Sarf1). The connection details come from the
                // settings row and MainPage.veritabaniAdi.
                string url = "http://mobil.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=1&cins=" + cins + "&evrakTip=0&evraknoSeri=" + terminal_serisi + "&evraknoSira=&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                // The answer may arrive as a JSON string: "\"17\"" has its quotes replaced by
                // spaces and is then trimmed to "17".
                EntryNo.Text = (await client.GetStringAsync(url)).Replace('"', ' ').Trim();
            }
            catch (Exception ex)
            {
                // Any failure, such as an empty settings table or a network error, ends here as an
                // alert, and EntryNo keeps its previous text.
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }

        /// <summary>The page where the lines of this document are entered.</summary>
        protected virtual Page Satirlar(ArrayList sayfa_bilgileri) => new Fire2(sayfa_bilgileri, sayfa_Adi);

        private void BtnDepo_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Depolar.Depos());
        }

        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            // Resets only the date and the document number; series, number and depot stay.
            Tarih1();
            EntryBelge.Text = "";
        }

        private async void Btnileri_Clicked(object sender, EventArgs e)
        {
            // Only the depot is checked. An empty or non-numeric EntryNo makes int.Parse throw
            // below, and the catch shows the message without navigating; "17" becomes EvrakSira
            // 17.
            if (EntryDepo.Text == "" || EntryDepo.Text == null)
            {
                await DisplayAlert("UYARI", "Depo Seçiniz", "TAMAM");
                return;
            }
            try
            {
                SprModell spr = new SprModell();
                spr.EvrakSeri = terminal_serisi;
                spr.EvrakSira = int.Parse(EntryNo.Text);
                spr.BelgeNo = EntryBelge.Text ?? "";
                spr.Tarih = tarihh;

                ArrayList sayfa_bilgileri = new ArrayList();
                sayfa_bilgileri.Add(spr);

                // Awaited before the push, so the blanked row is saved by the time the line page
                // is built.
                await VeritabaniTemizle();
                await Navigation.PushAsync(Satirlar(sayfa_bilgileri));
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
            // `tarihh` is set here as well, so it holds today's date even if the user never picks
            // one.
            tarihh = PckrTarih.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private void PckrTarih_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The invariant culture keeps the Gregorian calendar and the same text whatever the
            // device culture is.
            tarihh = e.NewDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>The stock last picked elsewhere must not reach the line page.</summary>
        private async Task VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            // The row is fetched again by the first row's ID and saved back, so its other fields
            // (series, depot, customer) stay as they are.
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
