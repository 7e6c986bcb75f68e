/*
 * Shows the confirmation step of a planned sale. It totals the stock lines passed in by the
 * previous page, lets the user apply a percentage discount and enter three description lines, and
 * on confirm posts the sale to a remote web API as a series of GET requests. The constructor
 * starts a session check (Kontrol), computes the totals into gnlToplam and wires the buttons.
 * Confirmation reads connection settings from the first local App.Database row and chooses the
 * invoice or dispatch-note path by its Irsaliyemi flag. It takes document header data from
 * PlanliSatis2.sayfa_bilgileri, and afterwards resets PlanliSatis3's shared statics and blanks the
 * settings row through VeritabaniTemizle.
 */
using Acr.UserDialogs;
using RenraZo.Modull;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Satis.PlanliSatis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlanliSatis4 : ContentPage
    {
        public List<Siparis_Model> veriler;
        public string donen_guid_degeri = "";
        public static string yenisiparis;
        /// <summary>
        /// Discount percentage as typed, captured when confirmation starts and sent with every
        /// stock movement; it is "0" when the entry's text is null.
        /// </summary>
        public static string Iskontor;
        public static string yeniurun;
        public double top_tutar;
        /// <summary>
        /// Sub-total plus PlanliSatis3.toplamvergi, set once by Hesaplama_Plansiz; the discount
        /// handler always subtracts from this stored value, so retyping the discount never
        /// compounds an earlier one.
        /// </summary>
        public decimal? gnlToplam = 0;
        public static List<UrunEklemeClass> urunListesi = new List<UrunEklemeClass>();
        public static string sayfa_adii = "PlanliOnay";
        public static string gelen_sayfa_adi = "";
        public static string terminal_serisi = "";
        public System.Collections.ArrayList deneeme = new System.Collections.ArrayList();
        /// <summary>
        /// Stock lines being confirmed; replaced by the constructor's list and emptied after a
        /// successful save or on exit.
        /// </summary>
        public List<Stoklar> _veriler2 = new List<Stoklar>();
        public System.Collections.ArrayList stoklar = new System.Collections.ArrayList();
        public PlanliSatis4(List<Stoklar> list)
        {

            // InitializeComponent must run before Hesaplama_Plansiz, which writes into the Entry
            // controls it creates.
            InitializeComponent();
            // Kontrol is async void and not awaited, so the page keeps building while the session
            // check is still in flight, and an exception inside it is not caught here.
            Kontrol();
            _veriler2 = list;
            Hesaplama_Plansiz(list);

            BtnOnay.Clicked += BtnOnay_Clicked;
            BtnCikiss.Clicked += BtnCikiss_Clicked;
            BtnIptal.Clicked += BtnIptal_Clicked;
        }
        async void Kontrol()
        {
            // Only the first stored settings row is used; with no rows, First throws.
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string url = "http://api.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=panel_db&user=panel_user&sifre=" + Sifrele.DBTencrypt("<PASSWORD>");
            string result = await client.GetStringAsync(url);
            List<YonetimPanel> result2 = JsonConvert.DeserializeObject<List<YonetimPanel>>(result);
            foreach (var data in result2)
            {
                // Every returned row is compared, so any row whose OnlineKod differs from the
                // locally stored code shows the warning and ends the process; an empty result
                // leaves the app running.
                if (data.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        private async void BtnIptal_Clicked(object sender, EventArgs e)
        {
            // Pushes a fresh PlanliSatis3 with an empty argument on top of this page instead of
            // popping back to the existing one.
            await Navigation.PushAsync(new PlanliSatis3(""));
        }

        private async void BtnCikiss_Clicked(object sender, EventArgs e)
        {

            await BackButtonPressed();
        }

        /// <summary>
        /// Recomputes the shown grand total whenever the discount percentage changes, using
        /// gnlToplam as the undiscounted base.
        /// </summary>
        void Entry_Iskonto_TextChanged(object sender, TextChangedEventArgs e)
        {
            //Genel Toplamdan İskonto Düşme
            try
            {
                // Zero or empty means no discount. A non-numeric value makes Convert throw, the
                // empty catch swallows it, and the previous grand total stays on screen.
                if (Entry_Iskonto.Text != "0" && Entry_Iskonto.Text != "")
                {
                    decimal iskontooran = Convert.ToDecimal(Entry_Iskonto.Text) / 100;
                    // The discount base is re-read from the displayed sub-total and VAT, while the
                    // subtraction uses gnlToplam; e.g. Ara 100, KDV 18, Iskonto 10 gives 118 ×
                    // 0.10 = 11.8 and, with gnlToplam 118, a grand total of 106.2.
                    decimal aratoplam = decimal.Parse(Entry_Ara_Toplam.Text) + decimal.Parse(Entry_KDV.Text);
                    decimal iskontodene = aratoplam * iskontooran;
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam - iskontodene);
                }
                else
                {
                    //Eğer iskonto Girilmemişse Görüntülenen Rakamlar Normal Olacak
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam.ToString());
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Saves the sale. Each remote call is awaited in turn, so a later request runs only after
        /// the earlier one has succeeded.
        /// </summary>
        async void BtnOnay_Clicked(object sender, EventArgs e)
        {

            // The button is disabled and a loading mask is shown so the save can't be started
            // twice; both success paths and the catch re-enable the button and hide the mask.
            BtnOnay.IsEnabled = false;
            UserDialogs.Instance.ShowLoading("İşlem kaydediliyor...", MaskType.Clear);

            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            double cha_vergi1 = 0;
            double cha_vergi2 = 0;
            double cha_vergi3 = 0;
            double cha_vergi4 = 0;
            string fat_uuid = "";
            Iskontor = Entry_Iskonto.Text == null ? "0" : Entry_Iskonto.Text.Trim();

            HttpClient client3 = new HttpClient();
            client3.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

            try
            {
                // Only the exact string "false" selects the invoice path; "true", an empty string
                // or any other value falls through to the dispatch-note branch.
                if ((await App.Database.VerileriGetirAsync()).First().Irsaliyemi == "false")
                {
                    // For each stock line, a remote lookup returns a tax code, stripped of
                    // backslashes and quotes. Codes 1 to 4 add Tutar × 0, 1, 8 or 18 percent to
                    // cha_vergi1 to cha_vergi4; e.g. a line with Tutar 200 and code "4" adds 36 to
                    // cha_vergi4. Any other code adds nothing.
                    foreach (var item in _veriler2)
                    {
                        HttpClient vergiHttp = new HttpClient() { DefaultRequestHeaders = { { "User-Agent", "Mozilla" } } };
                        string vergi_bul = await vergiHttp
                            .GetStringAsync("http://api.example/api/DoraFonksiyon/ToptanVergi/" +
                                            "?stokKodu=" + item.kod + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
                                            "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre
                            ); 
                        vergi_bul = vergi_bul.Replace("\\", " ");
                        vergi_bul = vergi_bul.Replace('"', ' ').Trim();

                        if (vergi_bul == "1")
                        {
                            cha_vergi1 = cha_vergi1 + item.Tutar * 0 / 100;
                        }
                        else if (vergi_bul == "2")
                        {
                            cha_vergi2 = cha_vergi2 + item.Tutar * 1 / 100;
                        }
                        else if (vergi_bul == "3")
                        {
                            cha_vergi3 = cha_vergi3 + item.Tutar * 8 / 100;
                        }
                        else if (vergi_bul == "4")
                        {
                            cha_vergi4 = cha_vergi4 + item.Tutar * 18 / 100;
                        }
                    }

                    // This value is passed to the last-number lookup and to the account movement;
                    // it is overwritten with EvrakSira before the stock movements are posted.
                    string evraktip = "63";

                    // The break at the end of the loop means only the first header in
                    // PlanliSatis2.sayfa_bilgileri is used; with no headers, no account movement
                    // is posted and fat_uuid stays empty.
                    foreach (var data in PlanliSatis2.sayfa_bilgileri)
                    {
                        var gelenVeriler = ((SprModell)data);

                        HttpClient http = new HttpClient();
                        http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        string adres = "http://api.example/api/DoraFonksiyon/CariHesapSonEvrakNo/?evrakTip=" + evraktip + "&evraknoSeri=" + gelenVeriler.EvrakSeri + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        var sonEvrakNo = await http.GetStringAsync(adres);
                        // Quotes are replaced by spaces, which Int32.Parse accepts as surrounding
                        // whitespace; a non-numeric reply throws into the outer catch.
                        int evrakno = Int32.Parse(sonEvrakNo.Replace('"', ' '));

                        // Meblag is the displayed sub-total text, not the discounted grand total,
                        // and the four accumulated tax sums travel with it.
                        string cari_hareketi = "http://api.example/api/DoraFonksiyon/CariHesapHareketleriKayit/?CariKod=" + liste.First().CariKodu + "&Tarih=" + gelenVeriler.Tarih.ToString() + "&Evraktip=" + evraktip + "&Meblag=" + Entry_Ara_Toplam.Text + "&DovizKur=" + "1" + "&Aciklama=" + "" + "&EvrakNoSeri=" + gelenVeriler.EvrakSeri + "&EvrakNoSira=" + evrakno.ToString() + "&CariCinsi=" + "6" + "&CariTip=" + "0" +
                                       "&BelgeTarihi=" + gelenVeriler.Tarih.ToString() + "&plasiyer_kodu=" + liste.First().Personel_Kodu + "&SorumlulukMerkezi=" + liste.First().SorM_Kodu +
                                       "&ChaDCins=" + "0" + "&ChaKarsiDCinsi=" + "0" + "&Cha_Vergi1=" + cha_vergi1.ToString() + "&Cha_Vergi2=" + cha_vergi2.ToString() + "&Cha_Vergi3=" + cha_vergi3.ToString() + "&Cha_Vergi4=" + cha_vergi4.ToString() +
                                       "&NormalIade=" + "0" + "&HareketGuid=" + "" +
                                       "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        // The reply, unquoted and trimmed, becomes fat_uuid, which every following
                        // stock movement carries.
                        fat_uuid = await client3.GetStringAsync(cari_hareketi);
                        fat_uuid = fat_uuid.Replace('"', ' ').Trim();

                        break;
                    }

                    // For the first header, each line with a nonzero completed quantity is posted
                    // as one request, in list order; lines whose tamamlananmiktar is 0 are
                    // skipped.
                    foreach (var data in PlanliSatis2.sayfa_bilgileri)
                    {
                        var gelenVeriler1 = ((SprModell)data);
                        // From here on, evraktip holds the header's EvrakSira and is sent as
                        // sth_evraknoSira.
                        evraktip = gelenVeriler1.EvrakSira.ToString();
                        foreach (var item in _veriler2)
                        {
                            if (item.tamamlananmiktar != 0)
                            {
                                // result is declared anew for each line, so HareketGuid is always
                                // sent empty and the reply is not read afterward.
                                var result = "";
                                string Belge_No = gelenVeriler1.BelgeNo == null ? "" : gelenVeriler1.BelgeNo;
                                string Dir_Id = liste.First().SorM_Kodu;
                                string Plisyer_Kodu = liste.First().Personel_Kodu;
                                string Depo = liste.First().depoID.ToString();

                                //Faturaya Çevirme Aşaması
                                string url = "http://api.example/api/DoraFonksiyon/StokHareketKaydet/?DBCno=0" +
                                    "&Tarih=" + gelenVeriler1.Tarih +
                                    "&DBCno=0" + "&StokKod=" + item.kod +
                                    "&Evraktip=" + (liste.First().Irsaliyemi == "true" ? 1 : 4) +
                                    "&Miktar=" + item.tamamlananmiktar +
                                    "&NormalIade=0" + "&EvrakNoSeri=" + gelenVeriler1.EvrakSeri +
                                    "&EvrakNoSira=" + gelenVeriler1.EvrakSira + "&Cins=0" + "&Tip=1" + "&CariKodu=" + gelenVeriler1.CariKod +
                                    "&BelgeNo=" + Belge_No + "&OdemeOP=0" + "&DepoNo=" + Depo + "&SrmMerkezi=" + Dir_Id + "&GirisDepoId=" + Depo + "&CikisDepoId=" + Depo +
                                    "&Tutar=" + item.Tutar + "&siparistipi=planli" + "&Iskonto=" + Iskontor + "&HareketGuid=" + result + "" + "&sth_evraknoSira=" + evraktip + "&fat_uuid=" + fat_uuid +
                                    "&SiparisGuid=" + item.Guid + "&PlasiyerKodu=" + Plisyer_Kodu +
                                    "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                                // Irsaliyemi is "false" in this branch, so Evraktip in the URL
                                // resolves to 4.
                                result = await client3.GetStringAsync(url);
                            }
                        }
                        // Runs after the stock movements: it fetches the document sequence for the
                        // series, then posts the three description fields, URL-escaped. Its own
                        // catch swallows any failure, so a save whose descriptions fail still
                        // reports success.
                        try
                        {
                            HttpClient kln2 = new HttpClient();
                            kln2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                            string aciklama1 = "";
                            string aciklama2 = "";
                            string aciklama3 = "";

                            aciklama1 = EntryAciklama1.Text == null ? "" : EntryAciklama1.Text;
                            aciklama2 = EntryAciklama2.Text == null ? "" : EntryAciklama2.Text;
                            aciklama3 = EntryAciklama3.Text == null ? "" : EntryAciklama3.Text;

                            string evrak_sira_getir = "http://api.example/api/DoraFonksiyon/EvrakAciklamaEvrakNo/?evrakseri=" + gelenVeriler1.EvrakSeri + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                            string evrak_sira_result = await client3.GetStringAsync(evrak_sira_getir);

                            var r1 = "http://api.example/api/DoraFonksiyon/EvrakAciklamaEklemePro/?evraktip=" + (liste.First().Irsaliyemi == "true" ? 1 : 4) + "&evrakseri=" + gelenVeriler1.EvrakSeri + "&evraksira=" + evrak_sira_result + "&acik1=" + Uri.EscapeDataString(aciklama1) + "&acik2=" + Uri.EscapeDataString(aciklama2) + "&acik3=" + Uri.EscapeDataString(aciklama3) + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                            await kln2.GetStringAsync(r1);

                            // This break and the one in the catch both end the header loop after
                            // its first entry.
                            break;
                        }
                        catch (Exception)
                        {


                            break;
                        }



                    }

                    // After a save, the line list, PlanliSatis3's shared stock list and its tax
                    // totals are emptied, so the next sale starts from zero.
                    await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");
                    _veriler2.Clear();
                    PlanliSatis3.stok_bilgileri.Clear();
                    PlanliSatis3.toplamvergi = 0;
                    PlanliSatis3.liste_satir_vergi = 0;
                    BtnOnay.IsEnabled = true;
                    UserDialogs.Instance.HideLoading();
                    // VeritabaniTemizle is async void and not awaited, so navigation begins while
                    // the settings row may still be being written.
                    VeritabaniTemizle();
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    //SIRAYLA GİRİLECEK OLAN STOK HAREKETLERİ=>
                    //Önce Belge Bilgileri Giriliyor.
                    //Sonrasında Belgenin içerisindeki Stoklar Giriliyor.
                    foreach (var data in PlanliSatis2.sayfa_bilgileri)
                    {
                        // Only the first header is used to register the dispatch-note detail, with
                        // evrakTip 1, before any stock movement is posted.
                        var gelenVeriler = ((SprModell)data);
                        string adres = "http://api.example/api/DoraFonksiyon/EIrsaliyeDetayEkle/?" + "&evrakTip=1" + "&evrakNoSeri=" + gelenVeriler.EvrakSeri + "&evrakNoSira=" + gelenVeriler.EvrakSira.ToString() + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        await client3.GetStringAsync(adres);
                        break;
                    }
                    // Follows the same stock-movement and description sequence as the invoice
                    // path, but fat_uuid is still empty because no account movement is posted in
                    // this branch.
                    foreach (var data in PlanliSatis2.sayfa_bilgileri)
                    {
                        var gelenVeriler = ((SprModell)data);
                        string evraktip = gelenVeriler.EvrakSira.ToString();
                        foreach (var item in _veriler2)
                        {
                            if (item.tamamlananmiktar != 0)
                            {
                                var result = "";
                                string Belge_No = gelenVeriler.BelgeNo == null ? "" : gelenVeriler.BelgeNo;
                                string Dir_Id = liste.First().SorM_Kodu;
                                string Plisyer_Kodu = liste.First().Personel_Kodu;
                                string Depo = liste.First().depoID.ToString();

                                //Faturaya Çevirme Aşaması
                                string url = "http://api.example/api/DoraFonksiyon/StokHareketKaydet/?DBCno=0" +
                                    "&Tarih=" + gelenVeriler.Tarih +
                                    "&DBCno=0" + "&StokKod=" + item.kod +
                                    "&Evraktip=" + (liste.First().Irsaliyemi == "true" ? 1 : 4) +
                                    "&Miktar=" + item.tamamlananmiktar +
                                    "&NormalIade=0" + "&EvrakNoSeri=" + gelenVeriler.EvrakSeri +
                                    "&EvrakNoSira=" + gelenVeriler.EvrakSira + "&Cins=0" + "&Tip=1" + "&CariKodu=" + gelenVeriler.CariKod +
                                    "&BelgeNo=" + Belge_No + "&OdemeOP=0" + "&DepoNo=" + Depo + "&SrmMerkezi=" + Dir_Id + "&GirisDepoId=" + Depo + "&CikisDepoId=" + Depo +
                                    "&Tutar=" + item.Tutar + "&siparistipi=planli" + "&Iskonto=" + Iskontor + "&HareketGuid=" + result + "" + "&sth_evraknoSira=" + evraktip + "&fat_uuid=" + fat_uuid +
                                    "&SiparisGuid=" + item.Guid + "&PlasiyerKodu=" + Plisyer_Kodu +
                                    "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                                // Evraktip is 1 when Irsaliyemi is "true" and 4 for any other
                                // value that reaches this branch.
                                result = await client3.GetStringAsync(url);
                            }
                        }
                        try
                        {




                            HttpClient kln2 = new HttpClient();
                            kln2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                            string aciklama1 = "";
                            string aciklama2 = "";
                            string aciklama3 = "";

                            aciklama1 = EntryAciklama1.Text == null ? "" : EntryAciklama1.Text;
                            aciklama2 = EntryAciklama2.Text == null ? "" : EntryAciklama2.Text;
                            aciklama3 = EntryAciklama3.Text == null ? "" : EntryAciklama3.Text;



                            string evrak_sira_getir = "http://api.example/api/DoraFonksiyon/EvrakAciklamaEvrakNo/?evrakseri=" + gelenVeriler.EvrakSeri + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                            string evrak_sira_result = await client3.GetStringAsync(evrak_sira_getir);

                            var r1 = "http://api.example/api/DoraFonksiyon/EvrakAciklamaEklemePro/?evraktip=" + (liste.First().Irsaliyemi == "true" ? 1 : 4) + "&evrakseri=" + gelenVeriler.EvrakSeri + "&evraksira=" + evrak_sira_result + "&acik1=" + Uri.EscapeDataString(aciklama1) + "&acik2=" + Uri.EscapeDataString(aciklama2) + "&acik3=" + Uri.EscapeDataString(aciklama3) + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                            await kln2.GetStringAsync(r1);

                            break;
                        }
                        catch (Exception)
                        {


                            break;
                        }
                    }
                    // The same cleanup as the invoice path, run only when every stock movement
                    // request succeeded.
                    await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");
                    _veriler2.Clear();
                    PlanliSatis3.stok_bilgileri.Clear();
                    PlanliSatis3.toplamvergi = 0;
                    PlanliSatis3.liste_satir_vergi = 0;
                    BtnOnay.IsEnabled = true;
                    UserDialogs.Instance.HideLoading();
                    VeritabaniTemizle();
                    await Navigation.PopToRootAsync();
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the try, including First on an empty settings table or an
                // HTTP error, re-enables the button and shows the exception message; requests
                // already sent are not reversed.
                BtnOnay.IsEnabled = true;
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Uyarı", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// Asks for confirmation and changes nothing on "HAYIR". On "EVET" it discards the lines,
        /// blanks the settings row without awaiting it, and returns to the root page.
        /// </summary>
        public async System.Threading.Tasks.Task BackButtonPressed()
        {
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                _veriler2.Clear();
                VeritabaniTemizle();
                await Navigation.PopToRootAsync();
            }
        }
        /// <summary>
        /// Blanks the customer, stock, cost-centre, personnel, barcode and tax fields of the first
        /// settings row and then saves the row. Connection fields such as VeriTabaniYolu,
        /// KullanicAdi and Sifre are not touched, so later requests can still reach the server.
        /// </summary>
        async void VeritabaniTemizle()
        {
            var liste = await App.Database.VerileriGetirAsync();
            var secilenid = liste.First().ID;

            var item = await App.Database.IDileGetirAsync(secilenid);

            item.CariAdi = "";
            item.CariKodu = "";
            item.CariBakiye = "";
            item.CariTelefon = "";

            item.StokAdi = "";
            item.StokKodu = "";
            item.Birim = "";
            item.BirimFiyati = "";

            item.SorM_Adi = "";
            item.SorM_Kodu = "";

            item.Personel_Adi = "";
            item.Personel_Kodu = "";

            item.Barkodu = "";

            item.Vergi = 0;

            // The warehouse is reset to 1 rather than 0.
            item.depoID = 1;
            item.depoAdi = "";

            // With Irsaliyemi set to an empty string, a later confirmation takes the dispatch-note
            // path unless the flag is set again.
            item.Irsaliyemi = "";

            await App.Database.KaydetAsync(item);
        }
        /// <summary>
        /// Adds up the Tutar of every line, converting each through its string form into decimal,
        /// and shows the sub-total, PlanliSatis3.toplamvergi as VAT, and their sum, all in the
        /// current culture's N format; e.g. Tutar 100 and 50 with toplamvergi 27 give 150.00, 27.00
        /// and 177.00, and gnlToplam becomes 177. An empty list gives a zero sub-total.
        /// </summary>
        private void Hesaplama_Plansiz(List<Stoklar> list)
        {
            decimal? araToplam = 0;
            foreach (var data in list)
            {

                araToplam += decimal.Parse(data.Tutar.ToString());

            }

            Entry_Ara_Toplam.Text = string.Format("{0:N}", araToplam);
            Entry_KDV.Text = string.Format("{0:N}", PlanliSatis3.toplamvergi);
            Entry_Genel_Toplam.Text = string.Format("{0:N}", (araToplam + PlanliSatis3.toplamvergi));
            gnlToplam = (araToplam + PlanliSatis3.toplamvergi);

        }
    }
}
