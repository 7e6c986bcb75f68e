/*
 * Runs the header step of a planned sale. The page gathers the date, document series and number,
 * customer, warehouse, responsibility centre and staff, then hands them to the next page. Each
 * time it appears, it checks the login session against a remote service and fills its fields from
 * the first local database record and from customer values left in PlanliSatis1's static fields.
 * The forward button asks the server whether the series and number already have records, packs the
 * header into a SprModell held in the static sayfa_bilgileri list, and opens PlanliSatis3.
 */
using RenraZo.Modull;
using RenraZo.Satis.PlanliSatis;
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

namespace RenraZo.Satis.PlanliSatis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanliSatis2 : ContentPage
    {
        public static int depoNo = -1;
        /// <summary>
        /// Date in yyyy-MM-dd form, with dashes. Tarih1 sets it at construction and
        /// PckrTarih_DateSelected sets it again when the user picks a date, so it has a value even
        /// if the picker is never touched.
        /// </summary>
        public static string tarihh = "";
        public static string depoID = "";
        public static string sayfa_Adi = "PlanliSatis2";
        public static string gelen_sayfa_adi = "";
        /// <summary>
        /// Set by Btnileri_Clicked to false for picker index 0 and true otherwise, which is the
        /// reverse of the Irsaliyemi text that Gelen_Degerler stores for the same index.
        /// </summary>
        public static bool irsaliyemi = false;
        SprModell ekle = new SprModell();
        public static string Plasiyer_kod = "";
        public static string terminal_serisi = "";
        /// <summary>
        /// Static, so it outlives this page; Btnileri_Clicked clears it and adds exactly one
        /// SprModell before PlanliSatis3 is opened.
        /// </summary>
        public static ArrayList sayfa_bilgileri = new ArrayList();
        public int secili_olan = 0;
        /// <summary>
        /// The ad argument is kept in the static gelen_sayfa_adi, and Tarih1 sets the picker range
        /// and tarihh before any handler is wired.
        /// </summary>
        public PlanliSatis2(string ad)
        {
            InitializeComponent();

            gelen_sayfa_adi = ad;
            Tarih1();
            PckrPlansizsatis.SelectedIndex = 0;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btnileri.Clicked += Btnileri_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            Btnpersonel.Clicked += Btnpersonel_Clicked;
            BtnSorM.Clicked += BtnSorM_Clicked;
            BtnCikis.Clicked += BtnCikis_Clicked;
        }
        /// <summary>
        /// Only on confirmation does it clear the stored selections and pop to the root page.
        /// VeritabaniTemizle is async void and is not awaited, so the pop can begin before its save
        /// finishes.
        /// </summary>
        public async Task BackButtonPressed()
        {
            bool result = await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR");
            if (result == true)
            {
                VeritabaniTemizle();
                await Navigation.PopToRootAsync();
            }

        }

        private async void BtnCikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        /// <summary>
        /// Both calls are async void and are not awaited, so the session check and the field fill
        /// run side by side. They repeat every time the page comes back into view, for example
        /// after returning from the depot, staff or responsibility-centre pages.
        /// </summary>
        protected override void OnAppearing()
        {
            Kontrol();
            Gelen_Degerler();
        }
        /// <summary>
        /// Reads the first stored record and fills the form from it. It also records the document
        /// kind chosen in the picker and asks the server for the last document number of the
        /// terminal series.
        /// </summary>
        async void Gelen_Degerler()
        {
            var liste = await App.Database.VerileriGetirAsync();
            terminal_serisi = liste.First().TerminalSeri == null ? "" : liste.First().TerminalSeri;
            try
            {

                var tip = "1";
                var cins = "0";
                var evraktip = "1";
                var guncelle1 = await App.Database.IDileGetirAsync(liste.First().ID);
                // Index 0 keeps evraktip at 1 and stores "true"; any other index stores "false"
                // and switches evraktip to 4, while tip and cins keep the same values.
                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    guncelle1.Irsaliyemi = "true";

                }
                else
                {
                    guncelle1.Irsaliyemi = "false";
                    tip = "1";
                    cins = "0";
                    evraktip = "4";
                }
                // The Irsaliyemi flag is saved to the record before the HTTP call, so it persists
                // even if the number request fails.
                await App.Database.KaydetAsync(guncelle1);
                EntryEvrakSeri.Text = terminal_serisi;

                HttpClient webClient2 = new HttpClient();
                webClient2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // The request sends the terminal series with an empty evraknoSira, together with
                // the connection values held in the stored record.
                string url2 = ("http://mobil.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evraktip + "&evraknoSeri=" + terminal_serisi + "&evraknoSira=&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre);
                // Quote characters are turned into spaces rather than removed. EntryNo can
                // therefore hold surrounding blanks, which int.Parse in Btnileri_Clicked
                // tolerates.
                var sonEvrakNo = (await webClient2.GetStringAsync(url2)).Replace('"', ' ');
                try
                {
                    EntryNo.Text = sonEvrakNo;
                    EntryCariKodu.Text = PlanliSatis1.secilen_cari_kod == null ? "" : PlanliSatis1.secilen_cari_kod;
                    EntryCariAdi.Text = PlanliSatis1.secilen_cari == null ? "" : PlanliSatis1.secilen_cari;
                    // A null or empty stored depot name is shown as "Merkez Depo".
                    EntryDepo.Text = liste.First().depoAdi == null || liste.First().depoAdi == "" ? "Merkez Depo" : liste.First().depoAdi;
                    EntrySorM.Text = liste.First().SorM_Adi;
                    EntryPersonel.Text = liste.First().Personel_Adi;
                    // Plasiyer_kod is static, so the staff code stays readable by other pages
                    // after this one closes.
                    Plasiyer_kod = liste.First().Personel_Kodu;
                    return;

                }
                catch
                {
                    return;
                }

            }
            catch (Exception ex)
            {
                // Database and HTTP errors raised inside the try end up here as an alert; the page
                // stays open.
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        private void BtnSorM_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Depolar.SorM());
        }

        private void Btnpersonel_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Depolar.Personeller());
        }

        private void BtnDepo_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Depolar.Depos());
        }

        /// <summary>
        /// Before moving on, it checks whether the chosen series and number are already used. Index
        /// 0 queries stock movements with tip 1, cins 0, evrakTip 1; any other index queries
        /// account movements with tip 0, cins 6, evrakTip 63.
        /// </summary>
        private async void Btnileri_Clicked(object sender, EventArgs e)
        {
            try
            {
                var liste = await App.Database.VerileriGetirAsync();
                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    var tip = "1";
                    var cins = "0";
                    var evrakTip = "1";
                    HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    string url = ("http://mobil.example/api/DoraFonksiyon/StokHareketleriYapilirmi/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evrakTip + "&evraknoSeri=" + terminal_serisi + "&evrakNosira=" + EntryNo.Text + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre);
                    var kayitVar = (await client.GetStringAsync(url)).Replace('"', ' ').Trim();
                    // The reply is trimmed after quote removal, and only the exact text "1" counts
                    // as an existing record; any other reply lets the flow continue.
                    if (kayitVar == "1")
                    {
                        await DisplayAlert("UYARI", "Bu evrak numarasına ait kayıt vardır. Başka evrak numarası giriniz.", "TAMAM");
                        return;
                    }
                }
                else
                {
                    var tip = "0";
                    var cins = "6";
                    var evrakTip = "63";
                    HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    string url = ("http://mobil.example/api/DoraFonksiyon/CariHesapHareketleriYapilirMi/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evrakTip + "&evraknoSeri=" + terminal_serisi + "&evrakNosira=" + EntryNo.Text + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre);
                    var kayitVar = (await client.GetStringAsync(url)).Replace('"', ' ').Trim();
                    if (kayitVar == "1")
                    {
                        await DisplayAlert("UYARI", "Bu evrak numarasına ait kayıt vardır. Başka evrak numarası giriniz.", "TAMAM");
                        return;
                    }
                }
                // This local SprModell hides the field of the same name. Personel and
                // SorumluMerkezi are each assigned twice below with the same values.
                SprModell ekle = new SprModell();
                ekle.Personel = EntryPersonel.Text == null ? "" : EntryPersonel.Text;
                ekle.SorumluMerkezi = EntrySorM.Text == null ? "" : EntrySorM.Text;
                ekle.Tarih = tarihh;
                ekle.EvrakSeri = terminal_serisi;
                // A non-numeric or empty EntryNo makes int.Parse throw; the catch below shows it
                // as an alert and navigation does not happen.
                ekle.EvrakSira = int.Parse(EntryNo.Text);
                ekle.BelgeNo = EntryBelge.Text == null ? "" : EntryBelge.Text;
                ekle.CariKod = EntryCariKodu.Text == null ? "" : EntryCariKodu.Text;
                ekle.CariUnvan = EntryCariAdi.Text == null ? "" : EntryCariAdi.Text;
                ekle.OdemePlani = EntryOP.Text == null ? "" : EntryOP.Text;
                ekle.Personel = EntryPersonel.Text == null ? "" : EntryPersonel.Text;
                ekle.SorumluMerkezi = EntrySorM.Text == null ? "" : EntrySorM.Text;
                ekle.DepoAdi = EntryDepo.Text == null ? "" : EntryDepo.Text;

                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    irsaliyemi = false;
                }
                else
                {
                    irsaliyemi = true;
                }
                // Clearing first keeps the list at a single header, even after the user comes back
                // and presses forward again.
                sayfa_bilgileri.Clear();
                sayfa_bilgileri.Add(ekle);


                // The depot check runs after sayfa_bilgileri is filled, so stopping here leaves
                // the list holding this header.
                if (EntryDepo.Text == "")
                {
                    await DisplayAlert("UYARI", "Lütfen Depo Seçiniz!", "TAMAM");
                    return;
                }
                await Navigation.PushAsync(new PlanliSatis3(sayfa_Adi));
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// The new date is formatted with the invariant culture as dd.MM.yyyy HH:mm:ss and cut at
        /// the space. Its separators become dashes, and the three parts are reversed, so dd.MM.yyyy
        /// turns into yyyy-MM-dd in tarihh.
        /// </summary>
        private void PckrTarih_DateSelected(object sender, DateChangedEventArgs e)
        {

            var tarihMetni = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).Split(' ')[0];
            string tireliTarih = "";
            if (tarihMetni.Contains("/"))
            {
                tireliTarih = tarihMetni.Replace("/", "-");
                var noDizisi = tireliTarih.Split('-');
                tarihh = noDizisi[2] + "-" + noDizisi[1] + "-" + noDizisi[0];
            }
            else
            {
                tireliTarih = tarihMetni.Replace(".", "-");
                var noDizisi = tireliTarih.Split('-');
                tarihh = noDizisi[2] + "-" + noDizisi[1] + "-" + noDizisi[0];
            }
        }
        /// <summary>
        /// Resets the picker to index 0 and blanks the document, depot, responsibility-centre and
        /// staff entries; the customer fields and document number are kept. With EntryDepo set to
        /// "", Btnileri_Clicked stops at its depot check until a depot is filled in again.
        /// </summary>
        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            PckrPlansizsatis.SelectedIndex = 0;
            EntryBelge.Text = "";
            EntryDepo.Text = "";
            EntrySorM.Text = "";
            EntryPersonel.Text = "";
        }
        /// <summary>
        /// Fetches the account's login records from the remote service and compares each record's
        /// OnlineKod with the stored one. Any mismatch shows an alert and then ends the whole
        /// process; an empty reply list does nothing.
        /// </summary>
        private async void Kontrol()
        {
            var liste = await App.Database.VerileriGetirAsync();
            HttpClient webClient2 = new HttpClient();
            webClient2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string url2 = ("http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=DATABASE_NAME" + "&user=DATABASE_USER" + "&sifre=" + Sifrele.DBTencrypt("DATABASE_PASSWORD"));
            var post2 = (await webClient2.GetStringAsync(url2));
            var gelenpost2 = JsonConvert.DeserializeObject<List<YonetimPanel>>(post2);
            foreach (var item2 in gelenpost2)
            {
                if (item2.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// Switching the document kind reruns the fill, which updates the stored Irsaliyemi flag
        /// and asks for the last number of the newly chosen document type.
        /// </summary>
        private void PckrPlansizsatis_SelectedIndexChanged(object sender, EventArgs e)
        {
            Gelen_Degerler();
        }

        /// <summary>
        /// Limits the picker to dates from a fixed minimum up to 20 days ahead and shows today,
        /// then builds tarihh from today's date.
        /// </summary>
        void Tarih1()
        {
            var gun = DateTime.Now.AddDays(20);
            PckrTarih.MinimumDate = Convert.ToDateTime("2017-01-01");
            PckrTarih.MaximumDate = gun;
            PckrTarih.Date = System.DateTime.Now;
            PckrTarih.Format = "dd/MM/yyyy";
            // The invariant culture with an explicit dotted pattern gives dd.MM.yyyy, so the dot
            // branch reverses the parts into yyyy-MM-dd.
            var tarihMetni = DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture).Split(' ')[0];
            string tireliTarih = "";
            if (tarihMetni.Contains("/"))
            {
                tireliTarih = tarihMetni.Replace("/", "-");
                var noDizisi = tireliTarih.Split('-');
                tarihh = "17-07-2019";
                return;
            }
            else
            {
                tireliTarih = tarihMetni.Replace(".", "-");
                var noDizisi = tireliTarih.Split('-');
                tarihh = noDizisi[2] + "-" + noDizisi[1] + "-" + noDizisi[0];
                return;
            }
        }
        /// <summary>
        /// Blanks the customer, stock, unit, price, responsibility-centre, staff, barcode and
        /// depot-name fields of the first stored record. It sets Vergi to 0 and depoID to 1, then
        /// saves the record.
        /// </summary>
        async void VeritabaniTemizle()
        {
            var liste = await App.Database.VerileriGetirAsync();
            var guncelle1 = await App.Database.IDileGetirAsync(liste.First().ID);
            guncelle1.CariAdi = "";
            guncelle1.CariKodu = "";
            guncelle1.CariBakiye = "";
            guncelle1.CariTelefon = "";
            guncelle1.StokAdi = "";
            guncelle1.StokKodu = "";
            guncelle1.Birim = "";
            guncelle1.BirimFiyati = "";
            guncelle1.SorM_Adi = "";
            guncelle1.SorM_Kodu = "";
            guncelle1.Personel_Adi = "";
            guncelle1.Personel_Kodu = "";
            guncelle1.Barkodu = "";
            guncelle1.Vergi = 0;
            guncelle1.depoID = 1;
            guncelle1.depoAdi = "";
            await App.Database.KaydetAsync(guncelle1);
        }
    }
        }
