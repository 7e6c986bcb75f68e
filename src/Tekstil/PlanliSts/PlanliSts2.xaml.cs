/*
 * A Xamarin.Forms page that collects the header of a planned sale document before the line-entry
 * step. Each time the page appears, it reads the first stored settings record, asks a web service
 * for the next document number, and fills the entries from PlanliSts1's selected customer, the
 * saved depot and responsible-centre names and Personeller's selection. The date picker keeps
 * tarihh as a year-first string. The forward button asks the service whether the number is taken,
 * builds an SprModell from the entries, saves the irsaliyemi choice into the settings record,
 * replaces the contents of the shared sayfa_bilgileri list and opens PlanliSts3.
 */
using RenraZo.Depolar;
using RenraZo.Modull;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Tekstil.PlanliSts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanliSts2 : ContentPage
    {
        public static Int32 depoNo = -1;
        /// <summary>
        /// Holds the same ArrayList reference as PlanliSatis2, so clearing and adding here changes
        /// the list that class sees.
        /// </summary>
        public static ArrayList sayfa_bilgileri = Satis.PlanliSatis.PlanliSatis2.sayfa_bilgileri;
        /// <summary>
        /// Set from the picker, true for index 0, and written into the settings record as "true" or
        /// "false" before moving on.
        /// </summary>
        public static bool irsaliyemi;
        /// <summary>
        /// Year-first date text built by Tarih1 and PckrTarih_DateSelected, later parsed and
        /// reformatted as dd.MM.yyyy.
        /// </summary>
        public string tarihh = "";
        public string depoID = "";

        public string sayfa_Adi = "PlanliSts2";
        public string gelen_sayfa_adi = "";
        SprModell ekle = new SprModell();
        public int secili_olan = 0;
        public PlanliSts2()
        {
            InitializeComponent();
            Tarih1();
            PckrPlansizsatis.SelectedIndex = 0;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btnileri.Clicked += Btnileri_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            Btnpersonel.Clicked += Btnpersonel_Clicked;
            BtnSorM.Clicked += BtnSorM_Clicked;
        }
        /// <summary>
        /// Runs on every return from the Depos, Personeller or SorM pages too, so chosen names are
        /// reloaded and the document number is requested again.
        /// </summary>
        protected override void OnAppearing()
        {
            Gelen_Degerler();
        }
        private async void Gelen_Degerler()
        {
            // config.First() below throws on an empty settings list, and the catch turns that into
            // an alert.
            List<Ayar2> config = await App.Database.VerileriGetirAsync();
            try
            {
                string tip = "1";
                string cins = "0";
                string evrakTip = "1";
                // Picker index 0 asks for the last number with evrakTip "1"; any other index uses
                // "4".
                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    irsaliyemi = true;
                }
                else
                {
                    irsaliyemi = false;
                    tip = "1";
                    cins = "0";
                    evrakTip = "4";
                }
                EntryEvrakSeri.Text = "DBTW";
                HttpClient hC = new HttpClient();
                hC.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string adres = "http://mobil.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evrakTip +
                    "&evraknoSeri=DBTW&evraknoSira=" + "&veriTabaniYolu=" + config.First().VeriTabaniYolu + "&databaseAdi=MikroDB_V16_MYSTOK&user=" +
                    config.First().KullanicAdi + "&sifre=" + config.First().Sifre;
                var content = await hC.GetStringAsync(adres);
                // Quote characters become spaces rather than being removed, and Int32.Parse in
                // Btnileri_Clicked accepts the surrounding whitespace.
                string KayitNo = content.Replace('"', ' ');
                EntryNo.Text = KayitNo;

                EntryCariKodu.Text = PlanliSts1.secilen_cari_kod == null ? "" : PlanliSts1.secilen_cari_kod;
                EntryCariAdi.Text = PlanliSts1.secilen_cari == null ? "" : PlanliSts1.secilen_cari;
                // Falls back to the fixed depot name when the setting is null or empty, so
                // EntryDepo is only empty after BtnTemizle.
                EntryDepo.Text = config.First().depoAdi == null || config.First().depoAdi == "" ? "Merkez Depo" : config.First().depoAdi;
                EntrySorM.Text = config.First().SorM_Adi == null || config.First().SorM_Adi == "" ? "" : config.First().SorM_Adi;
                // Personeller.personel_adi is static, so a selection made on the pushed
                // Personeller page shows here when this page reappears.
                EntryPersonel.Text = Personeller.personel_adi == null || Personeller.personel_adi == "" ? "" : Personeller.personel_adi;
                EntryOP.Text = "0";
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }   
 
        private void BtnSorM_Clicked(object sender, EventArgs e)
        {
            // These three handlers only push selection pages; results come back through
            // OnAppearing.
            Navigation.PushAsync(new SorM());
        }

        private void Btnpersonel_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Personeller());
        }

        private void BtnDepo_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Depos());
        }

        private async void Btnileri_Clicked(object sender, EventArgs e)
        {
            List<Ayar2> config = await App.Database.VerileriGetirAsync();
            try
            {
                // Index 0 checks stock movements and the other choice checks account movements,
                // each with its own tip, cins and evrakTip; a trimmed reply of "1" means the
                // number is already used and stops here.
                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    string tip = "1";
                    string cins = "0";
                    string evrakTip = "1";
                    HttpClient hC = new HttpClient();
                    hC.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    var content = await hC.GetStringAsync("http://mobil.example/api/DoraFonksiyon/StokHareketleriYapilirmi/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evrakTip +
                          "&evraknoSeri=DBTW&evrakNosira=" + EntryNo.Text + "&veriTabaniYolu=" + config.First().VeriTabaniYolu + "&databaseAdi=MikroDB_V16_MYSTOK&user=" +
                          config.First().KullanicAdi + "&sifre=" + config.First().Sifre);
                    string sonuc = content.Replace('"', ' ').Trim();
                    if (sonuc == "1")
                    {
                        await DisplayAlert("UYARI", "Bu evrak numarasına ait kayıt vardır. Başka evrak numarası giriniz.", "TAMAM");
                        return;
                    }
                }
                else
                {
                    string tip = "0";
                    string cins = "6";
                    string evrakTip = "63";
                    HttpClient hC = new HttpClient();
                    hC.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    var content = await hC.GetStringAsync("http://mobil.example/api/DoraFonksiyon/CariHesapHareketleriYapilirMi/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evrakTip +
                          "&evraknoSeri=DBTW&evrakNosira=" + EntryNo.Text + "&veriTabaniYolu=" + config.First().VeriTabaniYolu + "&databaseAdi=MikroDB_V16_MYSTOK&user=" +
                          config.First().KullanicAdi + "&sifre=" + config.First().Sifre);
                    string sonuc = content.Replace('"', ' ').Trim();
                    if (sonuc == "1")
                    {
                        await DisplayAlert("UYARI", "Bu evrak numarasına ait kayıt vardır. Başka evrak numarası giriniz.", "TAMAM");
                        return;
                    }
                }
                SprModell sayfa = new SprModell();
                sayfa.Personel = EntryPersonel.Text == null ? "" : EntryPersonel.Text;
                sayfa.SorumluMerkezi = EntrySorM.Text == null ? "" : EntrySorM.Text;
                // DateTime.Parse reads the year-first tarihh under the current culture; a parse
                // failure lands in the catch as an alert.
                sayfa.Tarih = System.DateTime.Parse(tarihh).ToString("dd.MM.yyyy");
                sayfa.EvrakSeri = EntryEvrakSeri.Text;
                // A non-numeric EntryNo throws FormatException, which is shown as an alert and
                // blocks navigation.
                sayfa.EvrakSira = Int32.Parse(EntryNo.Text);
                sayfa.BelgeNo = EntryBelge.Text == null ? "" : EntryBelge.Text;
                sayfa.CariKod = EntryCariKodu.Text == null ? "" : EntryCariKodu.Text;
                sayfa.CariUnvan = EntryCariAdi.Text == null ? "" : EntryCariAdi.Text;
                sayfa.Personel = EntryPersonel.Text == null ? "" : EntryPersonel.Text;
                sayfa.SorumluMerkezi = EntrySorM.Text == null ? "" : EntrySorM.Text;
                sayfa.DepoAdi = EntryDepo.Text == null ? "" : EntryDepo.Text;

                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    irsaliyemi = true;
                }
                else
                {
                    irsaliyemi = false;
                }
                // The settings record is fetched again by the ID of the first config entry so that
                // only its Irsaliyemi field changes before saving.
                var ayar = await App.Database.IDileGetirAsync(config.First().ID);
                ayar.Irsaliyemi = irsaliyemi ? "true" : "false";
                await App.Database.KaydetAsync(ayar);
                // Clearing first keeps exactly one SprModell in the shared list for PlanliSts3.
                sayfa_bilgileri.Clear();
                sayfa_bilgileri.Add(sayfa);
                // EntryDepo is empty only after a clear, and this check runs after the list and
                // settings have already been updated.
                if (EntryDepo.Text == "")
                {
                    await DisplayAlert("UYARI", "Lütfen Depo Seçiniz!", "TAMAM");
                    return;
                }
                await Navigation.PushAsync(new PlanliSts3());
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }

        private void PckrTarih_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The invariant culture keeps dots and colons as separators; the time part " HH:mm:ss"
            // is exactly 9 characters and is cut off below.
            string cevir = e.NewDate.ToString("d.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            cevir = cevir.Replace(".", "-");
            string[] ayir = cevir.Substring(0, cevir.Length - 9).Split('-');
            // Reorders day-month-year into year-month-day, for example parts d, MM, yyyy become
            // yyyy-MM-d with the day left unpadded.
            tarihh = ayir[2] + "-" + ayir[1] + "-" + ayir[0];
        }

        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            // Resets the picker and text entries but leaves EntryNo, the date and tarihh
            // untouched.
            PckrPlansizsatis.SelectedIndex = 0;
            EntryBelge.Text = "";
            EntryDepo.Text = "";
            EntrySorM.Text = "";
            EntryPersonel.Text = "";
            EntryCariAdi.Text = "";
            EntryCariKodu.Text = "";
        }
        private void PckrPlansizsatis_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void Tarih1()
        {
            // Dates can be picked from the fixed minimum up to 20 days after today.
            var myDate = DateTime.Now.AddDays(20);
            PckrTarih.MinimumDate = Convert.ToDateTime("2017-01-01");
            PckrTarih.MaximumDate = myDate;
            PckrTarih.Date = DateTime.Now;
            // The picker display format is separate from tarihh, which is built below in its own
            // year-first form.
            PckrTarih.Format = "dd/MM/yyyy";
            // With the d.MM.yyyy format there is no space, so Split(' ')[0] returns the whole
            // string before dots become dashes.
            string tarih = DateTime.Now.ToString("d.MM.yyyy", CultureInfo.InvariantCulture).Split(' ')[0].Replace(".", "-");
            string[] ayir = tarih.Split('-');
            tarihh = ayir[2] + "-" + ayir[1] + "-" + ayir[0];
        }
    }
}
