/*
 * Builds the header of a goods receipt against a purchase order. Each appearance runs the session
 * check and Gelen_Degerler. Gelen_Degerler stores the waybill or invoice choice and a depot in the
 * settings row and asks the server for the next document number under the terminal's series. Going
 * forward first asks the server whether that number is already used, then puts the header into the
 * static sayfa_bilgileri list and opens PlanliMalKabul3. PlanliMalKabul4 reads the header from
 * that list when posting. Exit resets the shared selection fields of the settings row.
 */
using RenraZo.Modull;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.SatinAlma.PlanliMalKabul
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanliMalKabul2 : ContentPage
    {
        public static string sayfa_Adi = "PlanliMalKabul2";
        /// <summary>
        /// Mirrors the picker: true for index 0 (waybill), false otherwise. It is rewritten on
        /// every Gelen_Degerler run.
        /// </summary>
        public static bool irsaliyemi = true;
        /// <summary>
        /// Reloaded from the settings row's TerminalSeri on every Gelen_Degerler run. It serves as
        /// the series of both the number query and the existence check.
        /// </summary>
        public static string terminal_serisi = "";
        // The receipt header; PlanliMalKabul4 posts with it.
        public static ArrayList sayfa_bilgileri = new ArrayList();

        public PlanliMalKabul2()
        {
            InitializeComponent();
            Tarih1();
            PckrPlansizsatis.SelectedIndex = 0;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            Btnileri.Clicked += Btnileri_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            Btnpersonel.Clicked += Btnpersonel_Clicked;
            BtnSorM.Clicked += BtnSorM_Clicked;
            BtnCikis.Clicked += BtnCikis_Clicked;
        }

        public async Task BackButtonPressed()
        {
            bool result = await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR");
            if (result)
            {
                // The clearing is not awaited, so PopToRootAsync starts while the settings row is
                // still being written.
                VeritabaniTemizle();
                await Navigation.PopToRootAsync();
            }
        }

        private async void BtnCikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both calls run unawaited. Because Gelen_Degerler reruns on every appearance,
            // returning from the depot, centre or personnel pages refreshes those entries from the
            // settings row.
            Kontrol();
            Gelen_Degerler();
        }

        // Alış irsaliyesi: tip 0 (giriş), cins 0, evrak tipi 13; alış faturası: evrak tipi 3.
        async void Gelen_Degerler()
        {
            var liste = await App.Database.VerileriGetirAsync();
            terminal_serisi = liste.First().TerminalSeri ?? "";
            try
            {
                var tip = "0";
                var cins = "0";
                var evraktip = "13";
                HttpClient webClient = new HttpClient();
                webClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                VeriModel depo = null;
                // The depot list is fetched only when no depot name is stored and
                // PlanliMalKabul1.depoo is non-empty. The name match ignores case, and a name with
                // no match leaves depo null.
                if (string.IsNullOrEmpty(liste.First().depoAdi) && !string.IsNullOrEmpty(PlanliMalKabul1.depoo))
                {
                    // No depot chosen: the goods go into the order's depot.
                    string depoUrl = "http://mobil.example/api/DoraFonksiyon/DepoListesi/?veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                    var depolar = JsonConvert.DeserializeObject<List<VeriModel>>(await webClient.GetStringAsync(depoUrl));
                    depo = depolar?.FirstOrDefault(x => string.Equals(x.dep_adi, PlanliMalKabul1.depoo, StringComparison.OrdinalIgnoreCase));
                }

                var guncelle = await App.Database.IDileGetirAsync(liste.First().ID);
                // Index 0 stores "true" and keeps evraktip 13. Any other index stores "false" and
                // switches to 3. For example, index 1 makes the number query use evrakTip=3, and
                // PlanliMalKabul4 later reads "false" and posts an invoice.
                if (PckrPlansizsatis.SelectedIndex == 0)
                {
                    guncelle.Irsaliyemi = "true";
                    irsaliyemi = true;
                }
                else
                {
                    guncelle.Irsaliyemi = "false";
                    irsaliyemi = false;
                    evraktip = "3";
                }
                // A matched depot overrides the stored one. With no match and no stored name, only
                // depoID becomes 1 and the name stays empty. A depot name already stored is kept
                // as is.
                if (depo != null)
                {
                    guncelle.depoID = depo.dep_no;
                    guncelle.depoAdi = depo.dep_adi;
                }
                else if (string.IsNullOrEmpty(guncelle.depoAdi))
                {
                    // The default depot (1, shown as "Merkez Depo").
                    guncelle.depoID = 1;
                }
                await App.Database.KaydetAsync(guncelle);
                EntryEvrakSeri.Text = terminal_serisi;

                string url = "http://mobil.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=" + tip + "&cins=" + cins + "&evrakTip=" + evraktip + "&evraknoSeri=" + terminal_serisi + "&evraknoSira=&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                // The reply is a JSON string. Its quotes become spaces and are trimmed, so a reply
                // of "42" with quotes yields 42.
                EntryNo.Text = (await webClient.GetStringAsync(url)).Replace('"', ' ').Trim();

                EntryCariKodu.Text = PlanliMalKabul1.secilen_cari_kod ?? "";
                EntryCariAdi.Text = PlanliMalKabul1.secilen_cari ?? "";
                // An empty stored name shows as "Merkez Depo", which matches the depoID of 1 set
                // above.
                EntryDepo.Text = string.IsNullOrEmpty(guncelle.depoAdi) ? "Merkez Depo" : guncelle.depoAdi;
                EntrySorM.Text = liste.First().SorM_Adi;
                EntryPersonel.Text = liste.First().Personel_Adi;
            }
            catch (Exception ex)
            {
                // Network or JSON failures of either request end up here. Values set before the
                // failure, including a saved settings row, stay as they are.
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

        private async void Btnileri_Clicked(object sender, EventArgs e)
        {
            var liste = await App.Database.VerileriGetirAsync();
            string url;
            // Index 0 checks stock movements with tip 0, cins 0 and evrakTip 13. Otherwise it
            // checks account movements with tip 1, cins 6 and evrakTip 0, the same values
            // PlanliMalKabul4 uses for an invoice's account movement.
            if (PckrPlansizsatis.SelectedIndex == 0)
            {
                url = "http://mobil.example/api/DoraFonksiyon/StokHareketleriYapilirmi/?tip=0&cins=0&evrakTip=13&evraknoSeri=" + terminal_serisi + "&evrakNosira=" + EntryNo.Text + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
            }
            else
            {
                url = "http://mobil.example/api/DoraFonksiyon/CariHesapHareketleriYapilirMi/?tip=1&cins=6&evrakTip=0&evraknoSeri=" + terminal_serisi + "&evrakNosira=" + EntryNo.Text + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
            }
            HttpClient webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var varmi = (await webClient.GetStringAsync(url)).Replace('"', ' ').Trim();
            // Only the reply "1" blocks going forward. Any other reply lets the header be built.
            if (varmi == "1")
            {
                await DisplayAlert("UYARI", "Bu evrak numarasına ait kayıt vardır. Başka evrak numarası giriniz.", "TAMAM");
                return;
            }
            // Gelen_Degerler always fills this entry, so it can be empty only after BtnTemizle has
            // cleared it.
            if (string.IsNullOrEmpty(EntryDepo.Text))
            {
                await DisplayAlert("UYARI", "Lütfen Depo Seçiniz!", "TAMAM");
                return;
            }

            SprModell ekle = new SprModell();
            // Personnel and centre are taken as codes from the settings row, not from the entries,
            // which show only the names.
            ekle.Personel = liste.First().Personel_Kodu;
            ekle.SorumluMerkezi = liste.First().SorM_Kodu;
            // PlanliMalKabul4 sends this yyyy-MM-dd text as both Tarih and BelgeTarihi. The
            // picker's display format does not affect it.
            ekle.Tarih = PckrTarih.Date.ToString("yyyy-MM-dd");
            ekle.EvrakSeri = terminal_serisi;
            // Throws a FormatException for an empty or non-numeric number entry.
            ekle.EvrakSira = int.Parse(EntryNo.Text);
            ekle.BelgeNo = EntryBelge.Text ?? "";
            ekle.CariKod = EntryCariKodu.Text ?? "";
            ekle.CariUnvan = EntryCariAdi.Text ?? "";
            ekle.OdemePlani = EntryOP.Text ?? "";
            ekle.DepoAdi = EntryDepo.Text;
            // Clearing before adding keeps exactly one header, and PlanliMalKabul4 takes the first
            // item.
            sayfa_bilgileri.Clear();
            sayfa_bilgileri.Add(ekle);

            await Navigation.PushAsync(new PlanliMalKabul3());
        }

        /// <summary>
        /// Clears only the screen entries. The settings row keeps its depot, centre and personnel,
        /// so the next Gelen_Degerler shows them again.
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
        /// Performs the same session check as the other pages: the first row whose OnlineKod
        /// differs from the stored one shows the alert and then kills the process.
        /// </summary>
        private async void Kontrol()
        {
            var liste = await App.Database.VerileriGetirAsync();
            HttpClient webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string url = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=DATABASE_NAME" + "&user=DATABASE_USER" + "&sifre=" + Sifrele.DBTencrypt("DATABASE_PASSWORD");
            var post = await webClient.GetStringAsync(url);
            var panel = JsonConvert.DeserializeObject<List<YonetimPanel>>(post);
            foreach (var item in panel)
            {
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        private void PckrPlansizsatis_SelectedIndexChanged(object sender, EventArgs e)
        {
            Gelen_Degerler();
        }

        void Tarih1()
        {
            // Dates are limited to the range from the start of 2017 up to 20 days after today, and
            // the picker starts on today.
            PckrTarih.MinimumDate = Convert.ToDateTime("2017-01-01");
            PckrTarih.MaximumDate = DateTime.Now.AddDays(20);
            PckrTarih.Date = DateTime.Now;
            PckrTarih.Format = "dd/MM/yyyy";
        }

        /// <summary>
        /// Resets the customer, stock, centre and personnel fields. It sets depoID to 1 with an
        /// empty depot name and leaves Irsaliyemi untouched.
        /// </summary>
        async void VeritabaniTemizle()
        {
            var liste = await App.Database.VerileriGetirAsync();
            var guncelle = await App.Database.IDileGetirAsync(liste.First().ID);
            guncelle.CariAdi = "";
            guncelle.CariKodu = "";
            guncelle.CariBakiye = "";
            guncelle.CariTelefon = "";
            guncelle.StokAdi = "";
            guncelle.StokKodu = "";
            guncelle.Birim = "";
            guncelle.BirimFiyati = "";
            guncelle.SorM_Adi = "";
            guncelle.SorM_Kodu = "";
            guncelle.Personel_Adi = "";
            guncelle.Personel_Kodu = "";
            guncelle.Barkodu = "";
            guncelle.Vergi = 0;
            guncelle.depoID = 1;
            guncelle.depoAdi = "";
            await App.Database.KaydetAsync(guncelle);
        }
    }
}
