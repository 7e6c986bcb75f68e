/*
 * Shows the subtotal, tax and grand total of lines collected on earlier pages, applies an optional
 * percentage discount to the shown total, and on confirmation posts those lines to a remote HTTP
 * API. Shared state comes from static members of PlansizMalKabul1 (header rows in sayfa_bilgileri,
 * the irsaliyemi flag) and PlansizMalKabul2 (stock lines and tax totals), plus the first row of
 * the local settings table. Saving runs in a fixed order: look up the last document numbers, post
 * an account movement or waybill detail, post each stock line, then add the description texts.
 * Afterwards the shared lists, tax totals and settings fields are reset and navigation returns to
 * the root page.
 */
using Acr.UserDialogs;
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

namespace RenraZo.SatinAlma.PlansizMalKabul
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlansizMalKabul3 : ContentPage
    {

        public double top_tutar;
        /// <summary>
        /// Grand total before discount, set by Hesaplama_Plansiz; the discount handler subtracts
        /// from this stored value rather than from the displayed text, so editing the discount
        /// repeatedly does not compound.
        /// </summary>
        public decimal? gnlToplam = 0;
        /// <summary>
        /// Copied once from the static PlansizMalKabul1.irsaliyemi when the page instance is
        /// created; later changes to the static are not seen here.
        /// </summary>
        public bool irsaliyemii = PlansizMalKabul1.irsaliyemi;

        /// <summary>
        /// Line items handed in by the caller; the save loops cast each element to Siparis_Model,
        /// so any other element type throws InvalidCastException there.
        /// </summary>
        public ArrayList _veriler = new ArrayList();

        public PlansizMalKabul3(ArrayList list)
        {


            InitializeComponent();

            // Kontrol is async void, so the constructor continues as soon as its first await
            // yields and the session check completes later, while the page is already showing.
            Kontrol();

            _veriler = list;

            // Totals come from PlansizMalKabul2.stok_bilgileri, not from the list passed in, while
            // saving posts the lines in _veriler.
            Hesaplama_Plansiz();

            BtnOnay.Clicked += BtnOnay_Clicked;
            BtnCikiss.Clicked += BtnCikiss_Clicked;
            BtnIptal.Clicked += BtnIptal_Clicked;
        }

        /// <summary>
        /// Fetches the records for the stored login from the remote panel and compares each one's
        /// OnlineKod with the locally stored one, to detect a login from another device.
        /// </summary>
        private async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

            var apiKontrol = "http://mobile-api.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=DATABASE_NAME&user=DB_USER&sifre=" + Sifrele.DBTencrypt("DB_PASSWORD");
            var contentKontrol = await client.GetStringAsync(apiKontrol);

            var veriKontrol = JsonConvert.DeserializeObject<List<YonetimPanel>>(contentKontrol);

            foreach (var item in veriKontrol)
            {
                // One mismatching record is enough: the user is alerted and the process is killed
                // with no further cleanup or saving.
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");

                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        private async void BtnIptal_Clicked(object sender, EventArgs e)
        {
            // Pushes a fresh PlansizMalKabul2 onto the stack rather than popping, so this page
            // stays beneath it.
            await Navigation.PushAsync(new PlansizMalKabul2(""));
        }

        private async void BtnCikiss_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        private async void BtnOnay_Clicked(object sender, EventArgs e)
        {
            // Stays disabled until the save succeeds or fails, so a second tap cannot start a
            // parallel save; both exit paths re-enable it.
            BtnOnay.IsEnabled = false;

            UserDialogs.Instance.ShowLoading("İşlem kaydediliyor...", MaskType.Gradient);

            string sonevrakserino = "";
            string soncarievrak = "";
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            double cha_vergi1 = 0;
            double cha_vergi2 = 0;
            double cha_vergi3 = 0;
            double cha_vergi4 = 0;
            string fat_uuid = "";

            HttpClient client3 = new HttpClient();
            client3.DefaultRequestHeaders.Add("User-Agent", "Mozilla");


            try
            {
                // Each iteration overwrites sonevrakserino and soncarievrak, so the values kept
                // are those returned for the last header entry.
                foreach (object satir in PlansizMalKabul1.sayfa_bilgileri)
                {
                    SprModell data = satir as SprModell;

                    // The setting is reread from the database here; any Irsaliyemi value other
                    // than exactly "false" takes the evrakTip 13 request.
                    if(((await App.Database.VerileriGetirAsync()).First().Irsaliyemi == "false"))
                    {
                        var url = "http://mobile-api.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?&tip=" + 0 + "&cins=" + 0 + "&evrakTip=" + 3 + "&evraknoSeri=" + data.EvrakSeri + "&evraknoSira=" + data.EvrakSira + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        sonevrakserino = await client3.GetStringAsync(url);
                    }
                    else
                    {
                        var url = "http://mobile-api.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?&tip=" + 0 + "&cins=" + 0 + "&evrakTip=" + 13 + "&evraknoSeri=" + data.EvrakSeri + "&evraknoSira=" + data.EvrakSira + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        sonevrakserino = await client3.GetStringAsync(url);
                    }
                
                    var cariurl = "http://mobile-api.example/api/DoraFonksiyon/CariHesapSonEvrakNo/?evrakTip=0&evraknoSeri=" + data.EvrakSeri + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                    soncarievrak = await client3.GetStringAsync(cariurl);
                }

                // The API returns JSON-quoted strings; quotes become spaces and are trimmed, e.g.
                // "42" in quotes becomes 42.
                soncarievrak = soncarievrak.Replace('"', ' ').Trim();
                sonevrakserino = sonevrakserino.Replace('"', ' ').Trim(); 
                string evraktip = "";
                string vergi_bul;
                

                // Only this path computes tax totals and posts an account movement; the other path
                // posts a waybill detail and leaves fat_uuid empty.
                if (((await App.Database.VerileriGetirAsync()).First().Irsaliyemi == "false"))
                {
                    foreach (Siparis_Model item in _veriler)
                    {
                        HttpClient client = new HttpClient() { DefaultRequestHeaders = { { "User-Agent", "Mozilla" } } };
                        vergi_bul = await client.GetStringAsync("http://mobile-api.example/api/DoraFonksiyon/ToptanVergi/?stokKodu=" + item.StokKodu + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre);
                        vergi_bul = vergi_bul.Replace("\\", " ");
                        vergi_bul = vergi_bul.Replace('"', ' ').Trim();
                        // Each line's Tutar is added to the bucket for its tax code at 0, 1, 8 or
                        // 18 percent, e.g. Tutar 200 with code "4" adds 36 to cha_vergi4;
                        // unrecognised codes add nothing.
                        if (vergi_bul == "1")
                        {
                            cha_vergi1 = cha_vergi1 + (((item.Tutar * 0) / 100));
                        }
                        else if (vergi_bul == "2")
                        {
                            cha_vergi2 = cha_vergi2 + (((item.Tutar * 1) / 100));
                        }
                        else if (vergi_bul == "3")
                        {
                            cha_vergi3 = cha_vergi3 + (((item.Tutar * 8) / 100));
                        }
                        else if (vergi_bul == "4")
                        {
                            cha_vergi4 = cha_vergi4 + (((item.Tutar * 18) / 100));
                        }
                    }
                    evraktip = "0";
                    // The break at the end means only the first header entry is posted.
                    foreach (object satir in PlansizMalKabul1.sayfa_bilgileri)
                    {
                        SprModell data = satir as SprModell;
                        HttpClient clientk = new HttpClient();
                        clientk.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                        var url3 = "http://mobile-api.example/api/DoraFonksiyon/CariHesapSonEvrakNo/?evrakTip=0&evraknoSeri=" + data.EvrakSeri + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;

                        // Quotes become spaces and Convert.ToInt32 accepts the surrounding
                        // whitespace; a non-numeric reply throws FormatException, which the outer
                        // catch shows to the user.
                        int sonid = Convert.ToInt32((await clientk.GetStringAsync(url3)).Replace('"', ' '));

                        // Meblag is the subtotal text as shown on screen, with the grouping from N
                        // formatting, not the discounted grand total.
                        string url = "http://mobile-api.example/api/DoraFonksiyon/CariHesapHareketleriKayit/?CariKod=" + liste.First().CariKodu + "&Tarih=" + data.Tarih + "&Evraktip=" + evraktip + "&Meblag=" + Entry_Ara_Toplam.Text + "&DovizKur=" + 1 + "&Aciklama=" + "" + "&EvrakNoSeri=" + data.EvrakSeri + "&EvrakNoSira=" + sonid + "&CariCinsi=" + 6 + "&CariTip=" + 1 + "&BelgeTarihi=" + data.Tarih + "&ChaDCins=" + 0 + "&ChaKarsiDCinsi="+0+"&Cha_Vergi1=" + cha_vergi1 + "&Cha_Vergi2=" + cha_vergi2 + "&Cha_Vergi3=" + cha_vergi3 + "&Cha_Vergi4=" + cha_vergi4 + "&NormalIade=" + 0 + "&HareketGuid=" + "" + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

                        // The response is later sent as fat_uuid with every stock movement.
                        fat_uuid = await client3.GetStringAsync(url);
                        break;
                    }
                }
                else
                {
                    foreach (SprModell nesne in PlansizMalKabul1.sayfa_bilgileri)
                    {
                        // Uses the last stock document number looked up above; the response is not
                        // used and the break limits this to the first header.
                        var url3 = "http://mobile-api.example/api/DoraFonksiyon/EIrsaliyeDetayEkle/?&evrakTip=" + 13 + "&evrakNoSeri=" + nesne.EvrakSeri + "&evrakNoSira=" + sonevrakserino + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        await client3.GetStringAsync(url3);
                        break;
                    }
                }
                
                // Both the try and the catch below end in break, so only the first header entry is
                // processed.
                foreach (var satir in PlansizMalKabul1.sayfa_bilgileri)
                {
                    SprModell data = satir as SprModell;

                    int evrak_SiraNo = data.EvrakSira;
                    // evraktip is reused here to carry the header's EvrakSira, sent as
                    // sth_evraknoSira.
                    evraktip = evrak_SiraNo.ToString();

                    // The same settings depot id is sent as DepoNo, GirisDepoId and CikisDepoId.
                    string depoidd = liste.FirstOrDefault().depoID.ToString() ?? "1";

                    string evrak_tiip = "";
                    // Only exactly "true" selects 13; any other value, including an empty one,
                    // gives 3.
                    if(liste.First().Irsaliyemi == "true")
                    {
                        evrak_tiip = "13";
                    }
                    else
                    {
                        evrak_tiip = "3";
                    }

                    foreach (Siparis_Model item in _veriler)
                    {
                        // Declared inside the loop, so every request sends an empty HareketGuid.
                        string hareketGuid = "";

                        var url1 = "http://mobile-api.example/api/DoraFonksiyon/StokHareketKaydet/?DBCno=0" + "&Tarih=" + data.Tarih + "&DBCno=0" + "&StokKod=" + item.StokKodu + "&Evraktip=" + evrak_tiip + "&Miktar=" + item.Miktar + "&NormalIade=0" + "&EvrakNoSeri=" + data.EvrakSeri + "&EvrakNoSira=" + sonevrakserino + "&Cins=0" + "&Tip=0" + "&CariKodu=" + data.CariKod + "&BelgeNo=" + data.BelgeNo + "&OdemeOP=0" + "&DepoNo=" + depoidd + "&SrmMerkezi=" + data.SorumluMerkezi + "&GirisDepoId=" + depoidd + "&CikisDepoId=" + depoidd + "&Tutar=" + item.Tutar + "&siparistipi=" + "plansiz" + "&HareketGuid=" + hareketGuid + "&sth_evraknoSira=" + evraktip + "&fat_uuid=" + fat_uuid + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;

                        hareketGuid = await client3.GetStringAsync(url1);
                    }
                    try
                    {
                        HttpClient client = new HttpClient();
                        client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        string aciklama1 = "";
                        string aciklama2 = "";
                        string aciklama3 = "";

                        // Null texts become empty strings because Uri.EscapeDataString throws
                        // ArgumentNullException on null.
                        if(EntryAciklama1.Text == null)
                        {
                            aciklama1 = "";
                        }
                        else
                        {
                            aciklama1 = EntryAciklama1.Text;
                        }

                        if (EntryAciklama2.Text == null)
                        {
                            aciklama2 = "";
                        }
                        else
                        {
                            aciklama2 = EntryAciklama2.Text;
                        }

                        if (EntryAciklama3.Text == null)
                        {
                            aciklama3 = "";
                        }
                        else
                        {
                            aciklama3 = EntryAciklama3.Text;
                        }
                        
                        var ApiSonEvrakNo = "http://mobile-api.example/api/DoraFonksiyon/EvrakAciklamaEvrakNo/?evrakseri=" + data.EvrakSeri + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                        // The description is attached to a document number fetched by series here,
                        // not to sonevrakserino.
                        string sonEvrakNo = await client.GetStringAsync(ApiSonEvrakNo);

                        // Only the three description texts are URL-escaped; the other values are
                        // concatenated as they are.
                        var apiAciklama = "http://mobile-api.example/api/DoraFonksiyon/EvrakAciklamaEklemePro/?evraktip=" + evrak_tiip + "&evrakseri=" + data.EvrakSeri + "&evraksira=" + sonEvrakNo + "&acik1=" + Uri.EscapeDataString(aciklama1) + "&acik2=" + Uri.EscapeDataString(aciklama2) + "&acik3=" + Uri.EscapeDataString(aciklama3) + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        await client.GetStringAsync(apiAciklama);

                        break;
                    }
                    catch
                    {
                        // A failure while adding descriptions is swallowed, so the save is still
                        // reported as successful.
                        break;
                    }
                }
                await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");

                // Static lists and tax totals of PlansizMalKabul2 are reset so the next entry flow
                // starts empty.
                _veriler.Clear();
                PlansizMalKabul2.stok_bilgileri.Clear();
                PlansizMalKabul2.toplamvergi = 0;
                PlansizMalKabul2.liste_satir_vergi = 0;

                // VeritabaniTemizle is async void and not awaited, so the pop to root can run
                // before the settings row is saved.
                VeritabaniTemizle();
                BtnOnay.IsEnabled = true;
                

                UserDialogs.Instance.HideLoading();
                await Navigation.PopToRootAsync();

            }
            catch (Exception ex)
            {
                // Any failed request or parse anywhere above lands here; movements already posted
                // before the failure are not undone.
                BtnOnay.IsEnabled = true;
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Uyarı", ex.Message, "TAMAM");
            }
        }

        private void Hesaplama_Plansiz()
        {
            decimal? araTplm = 0;
            foreach (Siparis_Model deger in PlansizMalKabul2.stok_bilgileri)
            {
                decimal? satirsayisiToplamTutari = decimal.Parse(deger.listedeki_satir_sayisi_toplam_tutar);
                araTplm = araTplm + satirsayisiToplamTutari;
            }
            Entry_Ara_Toplam.Text = string.Format("{0:N}", araTplm);
            Entry_KDV.Text = string.Format("{0:N}", PlansizMalKabul2.toplamvergi);
            Entry_Genel_Toplam.Text = string.Format("{0:N}", araTplm + PlansizMalKabul2.toplamvergi);

            gnlToplam = araTplm + PlansizMalKabul2.toplamvergi;
        }

        /// <summary>
        /// Asks for confirmation; on yes only this page's list is cleared, the static lists of the
        /// other pages are left as they are, and navigation returns to the root.
        /// </summary>
        public async Task BackButtonPressed()
        {
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                _veriler.Clear();
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Applies the entered percentage to subtotal plus tax and subtracts it from gnlToplam,
        /// e.g. subtotal 100, tax 18 and discount 10 give 11.8 off, shown as 106.20.
        /// </summary>
        private void Entry_Iskonto_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Entry_Iskonto.Text != "0" && Entry_Iskonto.Text != "")
                {
                    decimal iskontooran = (Convert.ToDecimal(Entry_Iskonto.Text)) / 100;

                    // Parses the N-formatted entry texts back into decimals; any parse error is
                    // caught silently and the displayed total stays unchanged.
                    decimal hes = ((decimal.Parse(Entry_Ara_Toplam.Text) + decimal.Parse(Entry_KDV.Text)) * iskontooran);

                    Entry_Genel_Toplam.Text = string.Format("{0:N}", (gnlToplam - hes)); ;
                }
                else
                {
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam);
                }

            }
            catch { }
        }

        /// <summary>
        /// Loads the first settings row again by its ID, blanks the customer, stock, unit,
        /// personnel and barcode fields, resets Vergi to 0, depoID to 1 and Irsaliyemi to empty,
        /// then saves the row.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            Ayar2 Ayarlar = await App.Database.IDileGetirAsync((liste.First().ID));

            Ayarlar.CariAdi = "";
            Ayarlar.CariKodu = "";
            Ayarlar.CariBakiye = "";
            Ayarlar.CariTelefon = "";
            Ayarlar.StokAdi = "";
            Ayarlar.StokKodu = "";
            Ayarlar.Birim = "";
            Ayarlar.BirimFiyati = "";
            Ayarlar.SorM_Adi = "";
            Ayarlar.SorM_Kodu = "";
            Ayarlar.Personel_Adi = "";
            Ayarlar.Personel_Kodu = "";
            Ayarlar.Barkodu = "";
            Ayarlar.Vergi = 0;
            Ayarlar.depoID = 1;
            Ayarlar.depoAdi = "";
            Ayarlar.Irsaliyemi = "";

            await App.Database.KaydetAsync(Ayarlar);
        }
    }
}
