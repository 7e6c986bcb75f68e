/*
 * Runs a stock-count screen: the user picks a depot, scans or types a barcode, and the page looks
 * up the product's name and unit from a remote web API. When a quantity is entered and added, each
 * line is sent to the service at once and shown in a list on the page. Document state is shared
 * across adds through fields: a static document number fetched on the first add, a date string
 * from the picker, and the id returned by each add, which is passed to the next add. Saving only
 * clears the local list and resets the first-add flag, so the next add starts a new document
 * number. Each time the page appears, it checks the account's session code, fills the depot and
 * stock fields from the local settings store, and can reload rows handed over from SayimaDevam.
 */
using System;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections;
using System.Net.Http;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using RenraZo.QRServis;
using RenraZo.Depolar;
using RenraZo.Modull;
using RenraZo.Ortak;
using Acr.UserDialogs;
using RenraZo.StokEkleme;
using Rg.Plugins.Popup.Extensions;
using System.Diagnostics;
using System.Globalization;
using RenraZo.Sayim.SayimaDevam;

namespace RenraZo.Sayim.Sayim
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StokSayim : ContentPage
    {
        bool guncelle;
        
        int _yeniSatirNo;
        /// <summary>
        /// Document sequence number sent with every added line; it is static, so all instances of
        /// this page share it, and it is reset only when UrunEkle fetches a new number.
        /// </summary>
        public static int yeniEvrakSiraNo = 0;
        /// <summary>
        /// True until the first add of a document has fetched a new document number; the
        /// constructor and BtnKaydet_Clicked set it back to true.
        /// </summary>
        public static bool ilkKayitMi = true;
        int satirNo;
        List<Urunler> datagrideEkle = new List<Urunler>();
        /// <summary>
        /// Rows added or resumed in this session, in insertion order; ItemTapped deletes from it
        /// and BtnKaydet_Clicked empties it.
        /// </summary>
        public ArrayList urunler_bilgisi = new ArrayList();
        public string sayfa_adi = "";
        public string gelen_sayfa_adi = "";
        public static string text_arama="";
        /// <summary>
        /// Count date as "yyyy-MM-dd", set by Tarih1 and PckrStokSay_DateSelected and sent as Tarih
        /// with each line.
        /// </summary>
        public string tarihh="";
        public string SecilenID = "";
        /// <summary>
        /// Raw response body of the last UrunEkle call, JSON quotes included; it is empty before
        /// the first add of the page.
        /// </summary>
        public string sayimsonuclariGuid = "";
        /// <summary>
        /// sayimsonuclariGuid with quote characters turned into spaces and trimmed, as sent in the
        /// SayimGuid parameter.
        /// </summary>
        public string guidd = "";
        Urunler ekle_sayim = new Urunler();

        public StokSayim()
        {
            InitializeComponent();
            // Blanks the stock fields of the stored settings row, which OnAppearing later reads
            // back into the barcode entry; the call is not awaited.
            VeritabaniTemizle();
            EntryBarkod.Focus();
            EntryBarkod.Text = "";
            EntryMiktar.Text = "";
            EntryStokAdi.Text = "";
            LblBirim.Text = "";
            Liste_urunekle.ItemsSource = null;
            urunler_bilgisi.Clear();
            // Forces the first add on this page to request a fresh document number even if another
            // instance had already set the shared flag to false.
            ilkKayitMi = true;

            // OnAppearing replaces this with the terminal serial from the settings store.
            EntryEvrakSiraNo.Text = "001";

            Btndepo.Clicked += Btndepo_Clicked;
            BtnKaydet.Clicked += BtnKaydet_Clicked;
            BtnEkle.Clicked += BtnEkle_Clicked;
            BtnListe.Clicked += BtnListe_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
        }

        /// <summary>
        /// Compares the session code stored on the device with the codes the server returns for
        /// this login; on any mismatch it shows a warning and kills the process. OnAppearing does
        /// not await it, so the rest of the page keeps loading while the check runs.
        /// </summary>
        async void Kontrol()
        {
            var liste = await App.Database.VerileriGetirAsync();
            HttpClient httpClient12 = new HttpClient();
            httpClient12.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var sorgula12 = "http://mobile-api.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi 
                + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre)+"" + "&veriTabaniYolu="+ Sifrele.DBTencrypt("203.0.113.10") + 
                "&databaseAdi=panel_db" + "&user=panel_user" + 
                "&sifre=" + Sifrele.DBTencrypt("<WEB_SERVICE_PASSWORD>") + "";
            var icerikk12 = await httpClient12.GetStringAsync(sorgula12);
            var Sor12 = JsonConvert.DeserializeObject<List<YonetimPanel>>(icerikk12);
            foreach (var item in Sor12)
            {
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited: a session mismatch ends the app later, after the page has appeared.
            Kontrol();
            EntryBarkod.Focus();
            var liste = await App.Database.VerileriGetirAsync();
            // Empty string when the stored terminal serial is null.
            EntryEvrakSiraNo.Text = liste.First().TerminalSeri?? "";
            Tarih1();
            // Resumes rows handed over from SayimaDevam only when that list exists and has items.
            if (SayimaDevam.SayimaDevam.urunler != null && SayimaDevam.SayimaDevam.urunler.Count != 0)
            {
                doldur();
            }
            // Reads the stored stock code and depot name, then looks up the stock's name and unit;
            // any exception in this block is ignored, so the page still opens.
            try
            {
                EntryBarkod.Text = liste.First().StokKodu;
                EntryDepo.Text = liste.First().depoAdi;
                stok_list();
                
            }
            catch
            {

            }
            
        }
        /// <summary>
        /// Shows the resumed rows and depot name from SayimaDevam and makes urunler_bilgisi refer
        /// to the same list, so Kaydet and delete act on those rows.
        /// </summary>
        void doldur()
        {

            // Clearing ItemsSource before reassigning makes the ListView rebind even if the same
            // list instance is set again.
            Liste_urunekle.ItemsSource = null;
            EntryDepo.Text = SayimaDevam.SayimaDevam.depo_ad??"";
            urunler_bilgisi = SayimaDevam.SayimaDevam.urunler;
            Liste_urunekle.ItemsSource = SayimaDevam.SayimaDevam.urunler;

          


        }
        void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            EntryBarkod.Text = "";
            EntryMiktar.Text = "";
            EntryStokAdi.Text = "";
            LblBirim.Text = "";
            // Also clears the stored stock fields, so OnAppearing does not put the old stock code
            // back into the barcode entry.
            VeritabaniTemizle();
        }
        void BtnListe_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Ortak.Stoklar(EntryBarkod.Text));
        }
        /// <summary>
        /// Turns the picked date into "yyyy-MM-dd" text for tarihh. The "dd.MM.yyyy HH:mm:ss"
        /// string has 19 characters with dots turned into dashes; dropping the last 9 (" HH:mm:ss")
        /// leaves "dd-MM-yyyy", which splits into day, month and year and is rebuilt year first.
        /// </summary>
        void PckrStokSay_DateSelected(object sender, DateChangedEventArgs e)
        {
            var secilenTarih = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).Replace(".", "-");
            var gunAyYil = secilenTarih.Substring(0, secilenTarih.Length - 9);
            string[] parca = gunAyYil.Split('-');
            tarihh = parca[2] + "-" + parca[1] + "-" + parca[0];
        }
        void BtnEkle_Clicked(object sender, EventArgs e)
        {
            // Disabled during validation; the "Depo Seçiniz" placeholder text counts as no depot.
            BtnEkle.IsEnabled = false;
            
            if (EntryDepo.Text == "Depo Seçiniz" || string.IsNullOrEmpty(EntryDepo.Text))
            {
                DisplayAlert("UYARI", "Depo Seçiniz", "OK");
                BtnEkle.IsEnabled = true;
                return;
                
            }
            if (EntryMiktar.Text == "" || EntryMiktar.Text == null)
            {
                DisplayAlert("UYARI", "Miktar giriniz", "OK");
                BtnEkle.IsEnabled = true;
                return;

            }
            // UrunEkle is async void and is not awaited, so the button is re-enabled here at once;
            // UrunEkle disables it again itself until its requests finish.
            UrunEkle();
          
            BtnEkle.IsEnabled = true;
            EntryBarkod.Focus();

        }

        /// <summary>
        /// Lines are already on the server after each add, so saving only needs at least one row;
        /// it then empties the local list and sets ilkKayitMi so the next add opens a new document
        /// number.
        /// </summary>
        async void BtnKaydet_Clicked(object sender, EventArgs e)
        {
            BtnKaydet.IsEnabled = false;
            try
            {
                if (urunler_bilgisi.Count == 0)
                {
                    await DisplayAlert("UYARI", "Ürün Ekleyiniz!", "OK");
                    BtnKaydet.IsEnabled = true;
                    return;
                }

                Liste_urunekle.ItemsSource = null;
                urunler_bilgisi.Clear();
                ilkKayitMi = true;
                await DisplayAlert("UYARI", "Kaydedildi", "OK");
                EntryBarkod.Focus();
                BtnKaydet.IsEnabled = true;
            }
            catch (Exception ex)
            {
                BtnKaydet.IsEnabled = true;
                await DisplayAlert("UYARI", ex.Message, "OK");
            }
        }
        
        /// <summary>
        /// Looks up a barcode with the Getir endpoint and fills barcode, name and first unit name.
        /// If the service returns null, it keeps the typed code and offers to create the stock. On
        /// any exception it keeps the code and shows the error text.
        /// </summary>
        public async void Stok_Sorgulama(string gelen)
        {
            UserDialogs.Instance.ShowLoading("Stok Bilgisi Getiriliyor...",MaskType.Gradient);
            var liste = await App.Database.VerileriGetirAsync();
            try
            {
                HttpClient httpClien = new HttpClient();
                httpClien.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var sorgula = "http://mobile-api.example/api/DoraFonksiyon/Getir/?code=" + Uri.EscapeDataString(gelen) + "&veriTabaniYolu=" + 
                    liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                var icerikk = await httpClien.GetStringAsync(sorgula);
                var Sor = JsonConvert.DeserializeObject<VeriModel>(icerikk);
                if (Sor != null)
                {
                    EntryBarkod.Text = Sor.STOKBARKODNO;
                    EntryStokAdi.Text = Sor.STOKISMI;
                    LblBirim.Text = Sor.STOKBIRIM1AD;
                    UserDialogs.Instance.HideLoading();
                }
                else
                {
                    EntryBarkod.Text = gelen;
                    UserDialogs.Instance.HideLoading();
                    await StokEklemeKisim();
                }
            }
            catch (Exception ex)
            {
                EntryBarkod.Text = gelen;
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// On "EVET" opens the stock-creation page with the current barcode; "HAYIR" does nothing.
        /// </summary>
        public async Task StokEklemeKisim()
        {
            if (await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PushAsync(new StokEkle1(EntryBarkod.Text));
            }
        }
        /// <summary>
        /// Clears the stored and on-screen stock fields, then scans through the platform QR
        /// service; a null result (nothing scanned) skips the lookup, and any thrown exception
        /// shows "Okunmadı".
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                VeritabaniTemizle();
                EntryBarkod.Text = "";
                EntryMiktar.Text = "";
                EntryStokAdi.Text = "";
                LblBirim.Text = "";
                var liste = await App.Database.VerileriGetirAsync();
                var gelenBarkod = await DependencyService.Get<IQrScanningService>().ScanAsync();

                if (gelenBarkod != null)
                {
                    // Not awaited; Stok_Sorgulama hides its own loading dialog and reports its own
                    // errors.
                    Stok_Sorgulama(gelenBarkod);
                }
            }
            catch (Exception ex)
            {
               await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }
        }
        /// <summary>
        /// Fills stock name and unit for the barcode in the entry; an empty or null barcode skips
        /// the request. A null response makes Sor.ISIM throw, and that lands in the catch as "Ürün
        /// Bulunamadı" just like a network failure.
        /// </summary>
        async void stok_list()
        {
            try
            {
                var liste = await App.Database.VerileriGetirAsync();
                if (EntryBarkod.Text != "" && EntryBarkod.Text != null)
                {
                    HttpClient httpClien = new HttpClient();
                    httpClien.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    var sorgula = "http://mobile-api.example/api/DoraFonksiyon/DoraSayimStokListesi/?code=" + Uri.EscapeDataString(EntryBarkod.Text) + "&veriTabaniYolu=" 
                        + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                    var icerikk = await httpClien.GetStringAsync(sorgula);
                    var Sor = JsonConvert.DeserializeObject<SprModell>(icerikk);
                    EntryStokAdi.Text = Sor.ISIM;
                    LblBirim.Text = Sor.BIRIMAD;
                }
            }
            catch (Exception)
            {
                await DisplayAlert("UYARI", "Ürün Bulunamadı", "TAMAM");
                EntryBarkod.Focus();
            }
        }
        /// <summary>
        /// Only the "Sil" button deletes; "Silme", "Kapat" and dismissing the sheet do nothing.
        /// </summary>
        async void Liste_urunekle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
           var secim = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme","Sil");
            if (secim == "Sil")
            {

                try
                {
                    var liste = await App.Database.VerileriGetirAsync();
                    HttpClient httpClien = new HttpClient();
                    httpClien.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    // VtSymId holds the raw JSON body from UrunEkle, so its quote characters are
                    // turned into spaces and trimmed to leave the bare id.
                    var sorgula = "http://mobile-api.example/api/DoraFonksiyon/SayimSatirSil/?guid=" + ((Urunler)e.Item).VtSymId.Replace('"', ' ').Trim() +
                        "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                    var icerikk = await httpClien.GetStringAsync(sorgula);
                    // The row leaves the local list only after the delete request returns; the
                    // response body is not checked. If the request throws, the row stays and no
                    // message is shown.
                    urunler_bilgisi.Remove(e.Item);
                    Liste_urunekle.ItemsSource = null;
                    // Rebinds to urunler_bilgisi itself, which is in insertion order, while
                    // UrunEkle shows a newest-first copy.
                    Liste_urunekle.ItemsSource = urunler_bilgisi;
                }
                catch
                {

                }
            }
        }
        async void EntryBarkod_Completed(object sender, EventArgs e)
        {
            try
            {
                // stok_list is async void, so its awaited failures are handled and reported inside
                // stok_list itself.
                stok_list();
            }
            catch (Exception)
            {
                await DisplayAlert("UYARI", "Ürün Bulunamadı", "TAMAM");
            }
        }
        void Btndepo_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Depos());
        }
        /// <summary>
        /// Sends one counted line to the service and adds it to the on-screen list. The order is:
        /// stock lookup, unit number lookup, quantity conversion, document number on the first add
        /// only, then the UrunEkle call. The id returned by that call becomes both the row's
        /// VtSymId and the SayimGuid sent with the next add. Any exception after the settings read
        /// shows "Servera Ulaşamadı" and re-enables the button.
        /// </summary>
        async void UrunEkle()
        {
            BtnEkle.IsEnabled = false;
            try
            {
                UserDialogs.Instance.ShowLoading("Ekleniyor...", MaskType.Gradient);
                Liste_urunekle.ItemsSource = null;
                if (EntryBarkod.Text != "")
                {
                    var liste = await App.Database.VerileriGetirAsync();
                    int? depo_numarasi = 1;
                    // Replaces the default of 1 with the stored depot id, which may be null.
                    depo_numarasi = liste.First().depoID;
                    try
                    {
                        _yeniSatirNo += 1;
                        if (EntryMiktar.Text == "")
                        {
                            await DisplayAlert("UYARI", "Lütfen Miktar Giriniz", "TAMAM");
                            return;
                        }

                        HttpClient httpClien2 = new HttpClient();
                        httpClien2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        var sorgula2 = "http://mobile-api.example/api/DoraFonksiyon/DoraSayimStokListesi/?code=" + Uri.EscapeDataString(EntryBarkod.Text ?? "") + "&veriTabaniYolu=" + 
                            liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                        var icerikk2 = await httpClien2.GetStringAsync(sorgula2);
                        var stokBilgisi = JsonConvert.DeserializeObject<SprModell>(icerikk2);
                        Urunler ekleUrun = new Urunler();
                        if (stokBilgisi != null)
                        {
                            
                            EntryStokAdi.Text = stokBilgisi.ISIM;

                            // Parsed with the current culture; text that is not a number throws
                            // and is reported as a server error by the catch below.
                            double stokmiktar = Convert.ToDouble(EntryMiktar.Text);

                            var sorgulaBirim = "http://mobile-api.example/api/DoraFonksiyon/BarBirim/?code=" + Uri.EscapeDataString(EntryBarkod.Text ?? "") + "&veriTabaniYolu=" + 
                                liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                            var icerikBirim = await httpClien2.GetStringAsync(sorgulaBirim);
                            // The unit endpoint returns a JSON string, which is then converted to
                            // a unit number; anything outside 0–255 or not numeric throws in
                            // Convert.ToByte.
                            var birim = JsonConvert.DeserializeObject<string>(icerikBirim);

                            int birimNo = Convert.ToByte(birim);
                            // Multiplies the quantity by the matching unit coefficient, and for
                            // units 2–4 also by -1. For example, 3 with unit 1 and BIRIM1 of 1
                            // stays 3, while 3 with unit 2 and BIRIM2 of 12 becomes 3 × 12 × -1 =
                            // -36. Any other unit number leaves the quantity as entered.
                            if (birimNo == 1)
                            {
                                double katsayi1 = stokBilgisi.BIRIM1;
                                stokmiktar = stokmiktar * katsayi1;
                            }
                            else if (birimNo == 2)
                            {
                                double katsayi1 = stokBilgisi.BIRIM2;
                                stokmiktar = stokmiktar * katsayi1 * -1;
                            }
                            else if (birimNo == 3)
                            {
                                double katsayi1 = stokBilgisi.BIRIM3;
                                stokmiktar = stokmiktar * katsayi1 * -1;
                            }
                            else if (birimNo == 4)
                            {
                                double katsayi1 = stokBilgisi.BIRIM4;
                                stokmiktar = stokmiktar * katsayi1 * -1;
                            }
                            // Only the first add of a document asks for the last document number;
                            // for example "41" becomes 42, and that number is reused for every
                            // later line until the flag is reset.
                            if (ilkKayitMi == true)
                            {
                                var sorgula20 = "http://mobile-api.example/api/DoraFonksiyon/SonEvrakNoGetir/?veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                                var icerikk20 = await httpClien2.GetStringAsync(sorgula20);
                                var sonEvrakNo = JsonConvert.DeserializeObject<string>(icerikk20);
                                var yeniEvrakNo = int.Parse(sonEvrakNo) + 1;
                                yeniEvrakSiraNo = yeniEvrakNo;
                                ilkKayitMi = false;
                            }
                                string webadresi;
                            // Quotes from the previous JSON response are stripped; on the first
                            // add of the page this sends an empty SayimGuid.
                            guidd = sayimsonuclariGuid.Replace('"', ' ');
                            guidd = guidd.Trim();
                            
                                webadresi = "http://mobile-api.example/api/DoraFonksiyon/UrunEkle/?&Barkod=" + Uri.EscapeDataString(EntryBarkod.Text ?? "") + "&Birim=" + birimNo + "&DepoAdi=" + Uri.EscapeDataString(EntryDepo.Text) + "&EvrakSeriNo=" + Uri.EscapeDataString(EntryEvrakSiraNo.Text.Trim()) + "&Miktar=" + stokmiktar + "&Tarih=" + tarihh + "&UrunAdi=" + Uri.EscapeDataString(EntryStokAdi.Text.Trim()) + "&ID=" + depo_numarasi + "&EvrakSiraNo=" + yeniEvrakSiraNo + "&SayimGuid=" + guidd +"&BedenNo=&RenkNo=&RafKodu=&KoridorKodu=&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                            
                            var icerikk1 = await httpClien2.GetStringAsync(webadresi);
                            // The whole response body, quotes included, is kept and chained into
                            // the next add.
                            sayimsonuclariGuid = icerikk1;                            
                            ekleUrun.UrunAdi = EntryStokAdi.Text;
                            ekleUrun.Barkod = EntryBarkod.Text;
                            ekleUrun.Miktar = stokmiktar;
                            ekleUrun.Birim = stokBilgisi.BIRIMAD;
                            ekleUrun.VtSymId = sayimsonuclariGuid;
                            // Next row ID is the highest ID in datagrideEkle plus one, or 1 when
                            // that list is empty.
                            if (datagrideEkle.FirstOrDefault() != null)
                            {
                                ekleUrun.ID = datagrideEkle.OrderByDescending(x => x.ID).FirstOrDefault().ID + 1;
                            }
                            else
                            {
                                ekleUrun.ID = 1;
                            }
                            
                            urunler_bilgisi.Add(ekleUrun);
                            // Binds a reversed copy so the newest line shows first, while
                            // urunler_bilgisi keeps insertion order.
                            var veri = new ArrayList();
                            for (int i = urunler_bilgisi.Count - 1; i >= 0; i--)
                            {
                                veri.Add(urunler_bilgisi[i]);
                            }
                            Liste_urunekle.ItemsSource = veri;
                            // Inputs are cleared only after a successful add, so a failed add
                            // keeps the user's entries for a retry.
                            EntryMiktar.Text = "";
                            EntryBarkod.Text = "";
                            EntryStokAdi.Text = "";
                            LblBirim.Text = "";
                        }
                        else
                        {
                            await DisplayAlert("UYARI", "Barkod Kaydı Bulunamadı! Farklı Bir Barkod Giriniz.", "TAMAM");
                        }
                        
                        BtnEkle.IsEnabled = true;
                        UserDialogs.Instance.HideLoading();
                    }
                    catch (Exception)
                    {
                        BtnEkle.IsEnabled = true;
                        await DisplayAlert("UYARI", "Servera Ulaşamadı!Lütfen Tekrar Ekleyin", "TAMAM");
                        UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    await DisplayAlert("UYARI", "Barkod No Giriniz!", "TAMAM");
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                await DisplayAlert("UYARI", "Servera Ulaşamadı!Lütfen Ekleyin", "TAMAM");
                UserDialogs.Instance.HideLoading();
            }
            
            
        }
        /// <summary>
        /// Limits the picker to a fixed lower bound and 200 days ahead, selects today, and sets
        /// tarihh from the current date. If the short date contains "/", tarihh uses the invariant
        /// "yyyy-MM-dd" format. Otherwise the short date is taken as dot-separated day.month.year,
        /// so "dd.MM.yyyy" becomes "yyyy-MM-dd".
        /// </summary>
        void Tarih1()
        {
            DateTime dt = DateTime.Now.AddDays(200);
            PckrStokSay.MinimumDate = Convert.ToDateTime("2017-01-01");
            PckrStokSay.MaximumDate = dt;
            PckrStokSay.Date = DateTime.Now;
            PckrStokSay.Format = "dd/MM/yyyy";
            // Keeps only the part before the first space, in case the culture's short date
            // includes more text.
            string kisaTarih = DateTime.Now.ToShortDateString().Split(' ')[0] ;
            string tarihMetni = "";
            if (kisaTarih.Contains("/"))
                {
                tarihMetni = kisaTarih.Replace("/", "-");
                string[] parca = tarihMetni.Split('-');
                tarihh = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            }
            else
            {
                tarihMetni = kisaTarih.Replace(".", "-");
                string[] parca = tarihMetni.Split('-');
                tarihh = parca[2] + "-" + parca[1] + "-" + parca[0];
            }
            
           
            
        }

        async void SonsatirNo()
        {
            var liste = await App.Database.VerileriGetirAsync();
            HttpClient httpClien = new HttpClient();
            httpClien.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var sorgula = "http://mobile-api.example/api/DoraFonksiyon/SonEvrakNoGetir/?veriTabaniYolu=" +liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
            var icerikk = await httpClien.GetStringAsync(sorgula);
            
        }
        /// <summary>
        /// Loads the Ayar2 record whose ID matches the first stored settings row, blanks its stock
        /// name, code, unit, unit price, barcode and tax, and saves it back.
        /// </summary>
        async void VeritabaniTemizle()
        {
            var liste = await App.Database.VerileriGetirAsync();
            Ayar2 ayar2 = await App.Database.IDileGetirAsync(liste.First().ID);
            ayar2.StokAdi = "";
            ayar2.StokKodu = "";
            ayar2.Birim = "";
            ayar2.BirimFiyati = "";
            ayar2.Barkodu = "";
            ayar2.Vergi = 0;
            await App.Database.KaydetAsync(ayar2);
        }
    }
}
