/*
 * Finishes a purchase return: shows its totals, and on confirmation posts it to a remote web API
 * as a chain of GET requests. The page reads shared static state from SatinIade1 (header entries,
 * flag) and SatinIade2 (stock lines, tax total), and resets it after a successful save. On
 * construction a background check compares the account's online code with the stored one and
 * closes the app on a mismatch. Confirmation first gets a document sequence number, then records
 * either a current-account movement or an e-dispatch detail, depending on the stored Irsaliyemi
 * flag. It then posts one stock movement per line and the note lines.
 */
using RenraZo.Modull;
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
namespace RenraZo.SatinAlma.Iade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatinIade3 : ContentPage
    {
        public double top_tutar;
        /// <summary>
        /// Undiscounted grand total set by Hesaplama_Plansiz; the discount handler always subtracts
        /// from this value, so repeated edits don't compound.
        /// </summary>
        public decimal? gnlToplam = 0;
        /// <summary>
        /// Copied once from SatinIade1.irsaliyemi when the page is created, so later changes to
        /// that static field are not seen here.
        /// </summary>
        public bool irsaliyemii = SatinIade1.irsaliyemi;
		/// <summary>
		/// Holds the Siparis_Model lines to post, and is replaced by the constructor argument.
		/// </summary>
		public ArrayList _veriler = new ArrayList();
        public SatinIade3(ArrayList list)
        {
            InitializeComponent();
            // Kontrol is async void and not awaited, so the device check runs alongside the rest
            // of the constructor and page display.
            Kontrol();
            _veriler =list;
            // The totals come from SatinIade2.stok_bilgileri, not from the list passed in.
            Hesaplama_Plansiz();
            BtnOnay.Clicked += BtnOnay_Clicked;
            BtnCikiss.Clicked += BtnCikiss_Clicked;
            BtnIptal.Clicked += BtnIptal_Clicked;
        }
        private async void Kontrol()
        {
            // Uses the first local record for login data; an empty table makes First throw.
            var listem = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var uri = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + listem.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(listem.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=PANEL_DATABASE&user=PANEL_USER&sifre=" + Sifrele.DBTencrypt("PANEL_PASSWORD");
            var jsonstr7 = await client.GetStringAsync(uri);
            List<YonetimPanel> degerler = JsonConvert.DeserializeObject<List<YonetimPanel>>(jsonstr7);
            // Every returned record is compared, and any online code that differs from the local
            // one ends the app after the alert.
            foreach (var item in degerler)
            {
                if (item.OnlineKod != listem.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    // Kill ends the process at once, so nothing after the alert runs for this or
                    // later records.
                    Process.GetCurrentProcess().Kill();
                }
            }
        }
        private void BtnIptal_Clicked(object sender, EventArgs e)
        {
            // Pushes a fresh SatinIade2 with an empty argument onto the stack instead of popping
            // back.
            Navigation.PushAsync(new SatinIade2(""));
        }
        private async void BtnCikiss_Clicked(object sender, EventArgs e)
        {
            // Leaves only after the user confirms in BackButtonPressed.
            await BackButtonPressed();
        }
        private async void BtnOnay_Clicked(object sender, EventArgs e)
        {
            // Disabled until the save finishes or fails, so a second tap cannot start a duplicate
            // posting.
            BtnOnay.IsEnabled = false;
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("İade işleminiz gerçekleştiriliyor...", Acr.UserDialogs.MaskType.Clear);
            var listem_yeni = await App.Database.VerileriGetirAsync();
            string sonevrakserino = "";
            // Per-rate tax sums, filled from the server's tax class for each line and sent with
            // the account movement.
            Double cha_vergi1 = 0;
            Double cha_vergi2 = 0;
            Double cha_vergi3 = 0;
            Double cha_vergi4 = 0;
            string fat_uuid = "";
            HttpClient client3 = new HttpClient();
            client3.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            try
            {
                // Each header entry overwrites sonevrakserino, so only the last entry's sequence
                // number is used later; the evrakTip is 3 when the flag is "false" and 13
                // otherwise.
                foreach (SprModell item in SatinIade1.sayfa_bilgileri)
                {
                    string uri6;
                    if (listem_yeni.First().Irsaliyemi == "false")
                    {
                        uri6 = "http://mobil.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?&tip=0&cins=0&evrakTip=3&evraknoSeri=" + item.EvrakSeri + "&evraknoSira=" + item.EvrakSira + "&veriTabaniYolu=" + listem_yeni.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + listem_yeni.First().KullanicAdi + "&sifre=" + listem_yeni.First().Sifre;
                        sonevrakserino = await client3.GetStringAsync(uri6);
                    }
                    else
                    {
                        uri6 = "http://mobil.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?&tip=0&cins=0&evrakTip=13&evraknoSeri=" + item.EvrakSeri + "&evraknoSira=" + item.EvrakSira + "&veriTabaniYolu=" + listem_yeni.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + listem_yeni.First().KullanicAdi + "&sifre=" + listem_yeni.First().Sifre;
                        sonevrakserino = await client3.GetStringAsync(uri6);
                    }
                }
                // The API returns a JSON string, so quotes become spaces and are trimmed; for
                // example "\"42\"" becomes 42.
                sonevrakserino = sonevrakserino.Replace('"', ' ').Trim();
                if (( await App.Database.VerileriGetirAsync()).First().Irsaliyemi == "false")
                {
                    foreach (Siparis_Model item in _veriler)
                    {
                        HttpClient client10 = new HttpClient();
                        client10.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        string ver = await client10.GetStringAsync("http://mobil.example/api/DoraFonksiyon/ToptanVergi/?stokKodu=" + item.StokKodu + "&veriTabaniYolu=" + listem_yeni.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + listem_yeni.First().KullanicAdi + "&sifre=" + listem_yeni.First().Sifre);
                        ver = ver.Replace("\\", " ");
                        ver = ver.Replace('"', ' ').Trim();
                        // Class 1 adds nothing, class 2 adds 1%, class 3 adds 8% and class 4 adds
                        // 18%; for example a Tutar of 200 in class 4 adds 36 to cha_vergi4, and
                        // unknown codes add nothing.
                        if (ver == "1")
                        {
                            cha_vergi1 = cha_vergi1 + item.Tutar * 0 / 100;
                        }
                        else if (ver == "2")
                        {
                            cha_vergi2 = cha_vergi2 + item.Tutar * 1 / 100;
                        }
                        else if (ver == "3")
                        {
                            cha_vergi3 = cha_vergi3 + item.Tutar * 8 / 100;
                        }
                        else if (ver == "4")
                        {
                            cha_vergi4 = cha_vergi4 + item.Tutar * 18 / 100;
                        }
                    }
                    string evraktip = "0";
                    foreach (var itemem in SatinIade1.sayfa_bilgileri)
                    {
                        var gelenVeriler = (SprModell)itemem;
                        var liste = await App.Database.VerileriGetirAsync();
                        HttpClient client2 = new HttpClient();
                        client2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        string uri5 = "http://mobil.example/api/DoraFonksiyon/CariHesapSonEvrakNo/?evrakTip=0&evraknoSeri=" + gelenVeriler.EvrakSeri + "&veriTabaniYolu=" + listem_yeni.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + listem_yeni.First().KullanicAdi + "&sifre=" + listem_yeni.First().Sifre;
                        var json = await client2.GetStringAsync(uri5);
                        // The quotes become spaces, which Convert.ToInt32 tolerates; a non-numeric
                        // reply throws and lands in the outer catch.
                        var numarasi = Convert.ToInt32(json.Replace('"', ' '));
                        // Meblag is the subtotal as shown in Entry_Ara_Toplam (N-formatted); the
                        // four tax sums travel as separate parameters.
                        var urii2 = "http://mobil.example/api/DoraFonksiyon/CariHesapHareketleriKayit/?CariKod=" + liste.First().CariKodu + "&Tarih=" + gelenVeriler.Tarih + "&Evraktip=" + evraktip + "&Meblag=" + Entry_Ara_Toplam.Text + "&DovizKur=1&Aciklama=&EvrakNoSeri=" + gelenVeriler.EvrakSeri + "&EvrakNoSira=" + numarasi + "&CariCinsi=6&CariTip=1&BelgeTarihi=" + gelenVeriler.Tarih + "&ChaDCins=0&ChaKarsiDCinsi=0&Cha_Vergi1=" + cha_vergi1 + "&Cha_Vergi2=" + cha_vergi2 + "&Cha_Vergi3=" + cha_vergi3 + "&Cha_Vergi4=" + cha_vergi4 + "&NormalIade=1&HareketGuid=&veriTabaniYolu=" + listem_yeni.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + listem_yeni.First().KullanicAdi + "&sifre=" + listem_yeni.First().Sifre;
                        // The reply is kept as fat_uuid and passed to every stock movement posted
                        // below.
                        fat_uuid = await client3.GetStringAsync(urii2);
                        // The break means only the first header entry is posted here.
                        break;
                    }
                }
                else
                {
                    foreach (var item in SatinIade1.sayfa_bilgileri)
                    {
                        var gelenVeriler = (SprModell)item;
                        // Uses the sequence number fetched earlier as evrakNoSira, for the first
                        // header entry only.
                        string uri = "http://mobil.example/api/DoraFonksiyon/EIrsaliyeDetayEkle/?&evrakTip=1&evrakNoSeri=" + gelenVeriler.EvrakSeri + "&evrakNoSira=" + sonevrakserino + "&veriTabaniYolu=" + listem_yeni.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + listem_yeni.First().KullanicAdi + "&sifre=" + listem_yeni.First().Sifre;
                        await client3.GetStringAsync(uri);
                        break;
                    }
                }
                // Breaks in both the try and catch below stop this loop after the first header
                // entry.
                foreach (var itemem in SatinIade1.sayfa_bilgileri)
                {
                    var gelenVeriler = (SprModell)itemem;
                    string evrakSira = gelenVeriler.EvrakSira.ToString();
                    foreach (Siparis_Model item in _veriler)
                    {
                        // The same local depot id is used as depot, entry depot and exit depot.
                        var depoid = listem_yeni.FirstOrDefault().depoID.ToString() ?? "";
                        var hareketGuid = "";
                        // When Irsaliyemi is "true" it sends Evraktip 1 and Tip 1, otherwise 3 and
                        // 0. EvrakNoSira is the server-supplied number, while sth_evraknoSira
                        // carries the header's own EvrakSira.
                        var uri2 = "http://mobil.example/api/DoraFonksiyon/StokHareketKaydet/?DBCno=0&Tarih=" + gelenVeriler.Tarih + "&DBCno=0&StokKod=" + item.StokKodu + "&Evraktip=" + (listem_yeni.First().Irsaliyemi == "true" ? 1 : 3) + "&Miktar=" + item.Miktar + "&NormalIade=1&EvrakNoSeri=" + gelenVeriler.EvrakSeri + "&EvrakNoSira=" + sonevrakserino + "&Cins=0&Tip=" + (listem_yeni.First().Irsaliyemi == "true" ? 1 : 0) + "&CariKodu=" + gelenVeriler.CariKod + "&BelgeNo=" + gelenVeriler.BelgeNo + "&OdemeOP=0&DepoNo=" + depoid + "&SrmMerkezi=&GirisDepoId=" + depoid + "&CikisDepoId=" + depoid + "&Tutar=" + item.Tutar + "&siparistipi=plansiz&HareketGuid=" + hareketGuid + "&sth_evraknoSira=" + evrakSira + "&fat_uuid=" + fat_uuid + "&veriTabaniYolu=" + listem_yeni.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + listem_yeni.First().KullanicAdi + "&sifre=" + listem_yeni.First().Sifre;
                        hareketGuid = await client3.GetStringAsync(uri2);
                    }
                    // The notes step has its own catch, so a failure here is silently skipped and
                    // the save is still reported as done.
                    try
                    {
                        HttpClient client4 = new HttpClient();
                        client4.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        string aciklama1 = "";
                        string aciklama2 = "";
                        string aciklama3 = "";
                        // User text is escaped so spaces or '&' don't break the query string, and
                        // a null entry becomes empty.
                        aciklama1 = Uri.EscapeDataString(EntryAciklama1.Text ?? "");
                        aciklama2 = Uri.EscapeDataString(EntryAciklama2.Text ?? "");
                        aciklama3 = Uri.EscapeDataString(EntryAciklama3.Text ?? "");
                        string url = "http://mobil.example/api/DoraFonksiyon/EvrakAciklamaEvrakNo/?evrakseri=" + gelenVeriler.EvrakSeri + "&veriTabaniYolu=" + listem_yeni.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + listem_yeni.First().KullanicAdi + "&sifre=" + listem_yeni.First().Sifre;
                        // Gets the sequence number under which the three note lines are stored.
                        string aciklamaSira = await client4.GetStringAsync(url);
                        string url2 = "http://mobil.example/api/DoraFonksiyon/EvrakAciklamaEklemePro/?evraktip=" + ((listem_yeni.First().Irsaliyemi == "true") ? 1 : 3) + "&evrakseri=" + gelenVeriler.EvrakSeri + "&evraksira=" + aciklamaSira + "&acik1=" + aciklama1 + "&acik2=" + aciklama2 + "&acik3=" + aciklama3 + "&veriTabaniYolu=" + listem_yeni.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + listem_yeni.First().KullanicAdi + "&sifre=" + listem_yeni.First().Sifre;
                        await client4.GetStringAsync(url2);
                        break;
                    }
                    catch
                    {
                        break;
                    }
                }
                await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");
                // Clearing the shared lists and tax totals lets the next return start empty.
                _veriler.Clear();
                SatinIade2.stok_bilgileri.Clear();
                SatinIade2.toplamvergi = 0;
                SatinIade2.liste_satir_vergi = 0;
                // Not awaited, so the local record reset can still be running while the page pops
                // to the root.
                VeritabaniTemizle();
                BtnOnay.IsEnabled = true;
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                await Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                BtnOnay.IsEnabled = true;
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                await DisplayAlert("Uyarı", ex.Message, "TAMAM");
            }
        }
        private void Hesaplama_Plansiz()
        {
            decimal? tutar = 0;
            foreach (Siparis_Model stok in SatinIade2.stok_bilgileri)
            {
                // A line total that isn't a number throws here, during page construction.
                decimal? listedeki_tutar_listede_satirlar_toplam = Decimal.Parse(stok.listedeki_satir_sayisi_toplam_tutar);
                tutar = tutar + listedeki_tutar_listede_satirlar_toplam;
            }
            Entry_Ara_Toplam.Text = string.Format("{0:N}", tutar);
            Entry_KDV.Text = string.Format("{0:N}", SatinIade2.toplamvergi);
            Entry_Genel_Toplam.Text = string.Format("{0:N}", tutar + SatinIade2.toplamvergi);
            gnlToplam = tutar + SatinIade2.toplamvergi;
        }
        public async System.Threading.Tasks.Task BackButtonPressed()
        {
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                // Lines are cleared only on "EVET"; "HAYIR" leaves the page and its data as they
                // are.
                _veriler.Clear();
                await Navigation.PopToRootAsync();
            }
        }
        private void Entry_Iskonto_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Percent discount on subtotal plus tax. For example, 150 and 27 with 10 gives
                // 17.7 off, and the total shows 159.3; parse errors are ignored and the previous
                // total stays.
                if (Entry_Iskonto.Text != "0" && Entry_Iskonto.Text != "")
                {
                    decimal hesapla = Convert.ToDecimal(Entry_Iskonto.Text) / 100;
                    decimal toptutar2 = (decimal.Parse(Entry_Ara_Toplam.Text) + decimal.Parse(Entry_KDV.Text)) * hesapla;
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam - toptutar2);
                }
                else
                {
                    // For "0" or empty input this restores gnlToplam as its plain ToString text.
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam.ToString());
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Resets the selection fields of the first local record: strings become empty, Vergi is
        /// set to 0, depoID to 1 and Irsaliyemi to empty, and the record is saved back.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            var liste = await App.Database.VerileriGetirAsync();
            // The record is loaded again by its ID so the changes are saved over that same row.
            var Ayar2 = await App.Database.IDileGetirAsync(liste.First().ID);
            Ayar2.CariAdi = "";
            Ayar2.CariKodu = "";
            Ayar2.CariBakiye = "";
            Ayar2.CariTelefon = "";
            Ayar2.StokAdi = "";
            Ayar2.StokKodu = "";
            Ayar2.Birim = "";
            Ayar2.BirimFiyati = "";
            Ayar2.SorM_Adi = "";
            Ayar2.SorM_Kodu = "";
            Ayar2.Personel_Adi = "";
            Ayar2.Personel_Kodu = "";
            Ayar2.Barkodu = "";
            Ayar2.Vergi = 0;
            Ayar2.depoID = 1;
            Ayar2.depoAdi = "";
            Ayar2.Irsaliyemi = "";
            await App.Database.KaydetAsync(Ayar2);
        }
    }
}
