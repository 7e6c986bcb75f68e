/*
 * Records received quantities against a planned purchase order on a Xamarin.Forms page. On each
 * appearance it checks the account session, loads the order's lines once from the web service into
 * stokList, and fills the entry fields from the stock choice saved in the local settings row. A
 * stock is picked by typed code, QR scan or a stock list page; only codes already on the order can
 * be added, and each add raises that line's completed quantity and the running tax. Completing
 * clears the saved stock choice and passes the same stokList object to PlanliMalKabul4.
 */
using RenraZo.Modull;
using RenraZo.QRServis;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace RenraZo.SatinAlma.PlanliMalKabul
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlanliMalKabul3 : ContentPage
	{
		public static ArrayList stok_bilgileri = new ArrayList();
		public static double liste_adet_tutar = 0;
		public double listedeki_satir_sayisi_toplam_tutar;
		/// <summary>
		/// Static running tax for the whole receipt, so it is shared by every instance of this
		/// page; the constructor resets it to 0 and each successful add in Btn_Ekle_Clicked
		/// increases it.
		/// </summary>
		public static decimal? toplamvergi = 0m;
		public static decimal? liste_satir_vergi = 0m;
		public string gelen_birim_degeri = "";
		public string sayfa_adiii = "PlanliSatis3";
		/// <summary>
		/// VAT code of the stock last loaded into the fields, set by the code lookups and by
		/// Stok_Listesi; Btn_Ekle_Clicked reads it when it adds that stock.
		/// </summary>
		public string vergi = "";
		public string satir_toplami = "";
		public string barkod_kod = "";
		public bool irsaliyemi;
		/// <summary>
		/// Set by Tarih on each appearance; in the dotted-date branch it holds the day reordered as
		/// year-month-day.
		/// </summary>
		public string trh = "";
		public ArrayList onceki_Sayfa_bilgileri = new ArrayList();
		string gelenStokKodu = "";
		string gelenMiktar = "";
		public double stokMiktari;
		private string p_stokAdi = "";
		public object gelenBirimFiyat = "";
		private string p_stokBarkod = "";
		public string gelenEvrakNo = "";
		public string gelenEvrakSeri = "";
	    /// <summary>
	    /// One entry per order line, keyed by kod; it is filled once in Secilen_Stoklar and then
	    /// changed in place by each add, so its totals carry over while the page instance lives.
	    /// </summary>
	    public List<Stoklar> stokList=new List<Stoklar>();
		public PlanliMalKabul3()
		{	
			InitializeComponent();
			// Clears tax left from an earlier receipt, because the field is static and outlives
			// the page.
			toplamvergi = 0;
			Entry_kodu.Focus();
			Btn_Temizle.Clicked += Btn_Temizle_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
			Btn_Ekle.Clicked += Btn_Ekle_Clicked;
			Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;
		}

        private void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {
            // Runs without being awaited, so navigation starts while the stored stock choice is
            // still being cleared.
            VeritabaniTemizle();
            // The list is passed by reference, so the next page sees the received and remaining
            // quantities gathered here.
            Navigation.PushAsync(new PlanliMalKabul4(stokList));
        }

        private async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
            // A zero or blank quantity is refused before any lookup; a non-numeric value is caught
            // later by the parse inside the try.
            if(Entry_Miktar.Text.Trim()==""|| Entry_Miktar.Text.Trim() == "0")
            {
                await DisplayAlert("UYARI", "Miktar giriniz.", "TAMAM");
                return;
            }
            // Match is by exact code text; a code not on the order falls to the else branch and
            // cannot be added.
            var  s =stokList.FirstOrDefault(x=>x.kod==Entry_kodu.Text);
            if (s!=null)
            {
                try
                {
                    // Example: planned 10 with 3 already received leaves kalanmiktar 7, so 8 is
                    // refused and 4 is accepted.
                    if (s.kalanmiktar < double.Parse(Entry_Miktar.Text.Trim()))
                    {
                        await DisplayAlert("UYARI", "Miktar kalan miktardan fazla olamaz.", "TAMAM");
                        return;
                    }
                   else
                    {
                        // The price text comes from the "N" format and may contain group
                        // separators, which double.Parse accepts in the current culture.
                        s.birimfiyat = double.Parse(Entry_Brm_Fiyat.Text.Trim());
                        // Continuing the example, adding 4 to 3 gives tamamlananmiktar 7, Tutar
                        // becomes price × 7 and kalanmiktar becomes 10 − 7 = 3.
                        s.tamamlananmiktar = s.tamamlananmiktar + double.Parse(Entry_Miktar.Text.Trim());
                        s.Tutar = double.Parse(Entry_Brm_Fiyat.Text )* s.tamamlananmiktar;
                        s.kalanmiktar = s.planlananmiktar - s.tamamlananmiktar;
                        // vergi is the stock's VAT code (1-4): its rate applies to the line total, as PlanliMalKabul4 posts it.
                        string oran = vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : "0";
                        // Example: price 5, quantity 4, code "4" gives 5 × 4 × 18 / 100 = 3.6
                        // added to toplamvergi; an unknown or empty code gives rate 0 and adds
                        // nothing.
                        liste_satir_vergi = decimal.Parse(Entry_Brm_Fiyat.Text) * decimal.Parse(Entry_Miktar.Text) * decimal.Parse(oran) / 100;
                        toplamvergi += liste_satir_vergi;
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("UYARI", ex.Message, "TAMAM");
                    return;
                }
            }
           else
            {
                await DisplayAlert("UYARI", "Stok listesinde olmayan bir ürün eklenemez.", "TAMAM");
                return;
            }
            // ItemsSource is set to null first so the list view rebuilds from the changed Stoklar
            // objects.
            Liste_stoklar.ItemsSource = null;
           
            // Rebinds in stokList's own order, not the code-sorted order used when the lines were
            // loaded.
            Liste_stoklar.ItemsSource = stokList.ToList();

            Temizle();
        }

        private async void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RenraZo.Depolar.Sevk_StokListesi(Entry_kodu.Text));
        }

        private void Btn_Temizle_Clicked(object sender, EventArgs e)
        {
			Temizle();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs without being awaited: if the service reports another device's OnlineKod, it
            // shows an alert and ends the process.
            Kontrol();
            Tarih();
            Entry_kodu.Focus();

            // The order lines are loaded once: reloading them on a return would drop the received quantities.
            if (stokList.Count == 0)
                Secilen_Stoklar();
            // Reads the stock saved in the local settings row, for example one chosen on the stock
            // list page, and fills the fields with it.
            Stok_Listesi();
        }
        async void Kontrol()
        {
            List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
            HttpClient http = new HttpClient();
            http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            // Session check: the service returns account rows whose OnlineKod must match the one
            // stored on this device.
            string uri = "http://service.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" +
                ayar.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(ayar.First().login_sifre) + "&veriTabaniYolu=" +
                Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=panel_db&user=panel_user&sifre=" + Sifrele.DBTencrypt("<DB_PASSWORD>");

            var veri = await http.GetStringAsync(uri);
            List<YonetimPanel> model = JsonConvert.DeserializeObject<List<YonetimPanel>>(veri);
            foreach (var item in model)
            {
                // Every returned row is compared; a single mismatch is enough to end the app.
                if (item.OnlineKod != ayar.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }
            }
        }
        void Tutar_toplam()
		{
			// Line total is price × quantity × unit factor; for example 2.5 × 4 × 1 = 10, and
			// satir_toplami then holds 10 in "N" format.
			liste_adet_tutar = double.Parse(Entry_Brm_Fiyat.Text.Trim()) * double.Parse(Entry_Miktar.Text.Trim())
				* double.Parse(gelen_birim_degeri);
			listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar;
			satir_toplami = string.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);
		}
		void yenile()
		{
			Liste_stoklar.ItemsSource = null;
			// Binds the static stok_bilgileri list rather than stokList.
			Liste_stoklar.ItemsSource = stok_bilgileri;
		}
		void Temizle()
		{
			Entry_kodu.Text = "";
			Entry_Brm_Fiyat.Text = "";
			Entry_Miktar.Text = "";
			EntryStokAdi.Text = "";
			Entry_kodu.Focus();
		}
		private void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
		{
		}
		void Tarih()
		{
            // Keeps only the date part of the short date string, in case the string also carries a
            // time.
            string bugun = DateTime.Now.ToShortDateString().Split(' ')[0];
            string tarih = "";
            if (bugun.Contains("/"))
            {
                tarih = bugun.Replace("/", "-");
                string[] parcala = tarih.Split('-');
                trh = "17-07-2019";
            }
            else
            {
                tarih = bugun.Replace(".", "-");
                string[] parcala = tarih.Split('-');
                // A dotted day.month.year date such as dd.MM.yyyy is reordered into yyyy-MM-dd.
                trh = parcala[2] + "-" + parcala[1] + "-" + parcala[0];
            }
		}
		private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                // Scanning is asked of the platform service; a failure here lands in the outer
                // catch and shows the not-read alert.
                string result = await DependencyService.Get<IQrScanningService>().ScanAsync();
                if (result != null)
                {
                    try
                    {
                        HttpClient http = new HttpClient();
                        http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                       string url =
                        "http://service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Uri.EscapeDataString(result) + "&veriTabaniYolu=" +
                        ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi +
                        "&sifre=" + ayar.First().Sifre;
                      
                            var veri = await http.GetStringAsync(url);
                            VeriModel gelenveri = JsonConvert.DeserializeObject<VeriModel>(veri);
                            Entry_Miktar.Text = "";
                            // A null result means the service found no stock for the code, so the
                            // user is offered to create one.
                            if (gelenveri != null)
                            {
                                Entry_Miktar.Text = "";
                                Entry_kodu.Text = gelenveri.STOKKODU;
                                Entry_Brm_Fiyat.Text = string.Format("{0:N}", gelenveri.FIYAT);
                                EntryStokAdi.Text = gelenveri.STOKISMI;
                                // The lookup's VAT code replaces the previous one, so the next add
                                // uses this stock's rate.
                                vergi = gelenveri.STOKPREKANDEVERGI;
                                var s = stokList.FirstOrDefault(u => u.kod == gelenveri.STOKKODU);
                                // Known stocks that are not on this order are shown, then refused,
                                // and the fields are cleared.
                                if (s==null)
                                {
                                    await DisplayAlert("UYARI", "Listede olan ürünleri ekleyebilirsiniz!", "TAMAM");
                                    Temizle();
                                    return;
                                }
                            }
                            else
                            {
                                Entry_kodu.Text = result;
                                await StokEklemeKisim();
                            }                        

                    }
                    catch (Exception)
                    {
                        // A failed request or unreadable reply is treated like an unknown code and
                        // leads to the new-stock prompt.
                        Entry_kodu.Text = result;
                        await StokEklemeKisim();
                    }
                    await App.Database.VerileriGetirStoklarAsync();
                    if (result == null)
                    {
                        Entry_kodu.Text = "";
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }

		}

        public async System.Threading.Tasks.Task StokEklemeKisim()
        {
            // Opens the stock creation page with the current code only if the user answers yes.
            if (await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PushAsync(new RenraZo.StokEkleme.StokEkle1(Entry_kodu.Text));
            }
        }

        async private void Entry_kodu_Completed(object sender, EventArgs e)
        {
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                HttpClient http = new HttpClient();
                http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    // Same lookup as the scan path, but on the typed code; a null text is sent as
                    // an empty code.
                    string url = "http://service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text ?? "") + "&veriTabaniYolu=" +
                   ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi +
                   "&sifre=" + ayar.First().Sifre;

                    var veri = await http.GetStringAsync(url);
                    VeriModel gelenveri = JsonConvert.DeserializeObject<VeriModel>(veri);
                    Entry_Miktar.Text = "";
                    // Unlike the scan path, a null reply here leaves the fields empty and does not
                    // offer to create a stock.
                    if (gelenveri != null)
                    {
                        Entry_Miktar.Text = "";
                        Entry_kodu.Text = gelenveri.STOKKODU;
                        Entry_Brm_Fiyat.Text = string.Format("{0:N}", gelenveri.FIYAT);
                        EntryStokAdi.Text = gelenveri.STOKISMI;
                        vergi = gelenveri.STOKPREKANDEVERGI;
                        var s = stokList.FirstOrDefault(u => u.kod == gelenveri.STOKKODU);
                        if (s == null)
                        {
                            await DisplayAlert("UYARI", "Listede olan ürünleri ekleyebilirsiniz!", "TAMAM");
                            Temizle();
                            return;
                        }
                    }

            }
            catch (Exception)
            {
                // Any failure in the lookup, including a network error, is treated as an unknown
                // code.
                await StokEklemeKisim();
            }
        }
        async void Stok_Listesi()
        {
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                try
				{
                    // Every value comes from the first settings row; if a value is missing, the
                    // exception is swallowed by the empty inner catch and the fields keep what was
                    // set so far.
                    EntryStokAdi.Text = ayar.First().StokAdi;
                    gelenStokKodu = ayar.First().StokKodu;
                    gelenBirimFiyat = ayar.First().BirimFiyati;
                    Entry_Miktar.Text = "0";
                    Entry_Miktar.Text = "";
                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", gelenBirimFiyat.ToString());
                    p_stokAdi = EntryStokAdi.Text;
                    Entry_kodu.Text = ayar.First().StokKodu.ToString();
                    vergi = ayar.First().Vergi.ToString();
                    gelenMiktar = stokMiktari.ToString();
                    var s = stokList.FirstOrDefault(u => u.kod == gelenStokKodu);
                    // An empty saved code skips this warning; the First call below then throws,
                    // and the inner catch swallows it.
                    if (s==null && gelenStokKodu != "")
                    {
                        await DisplayAlert("UYARI", "Listede olan ürünleri ekleyebilirsiniz!", "TAMAM");
                        Temizle();
                        return;
                    }
                    
                    // The price agreed on the order line replaces the saved price, so adds use the
                    // order price.
                    var deger = stokList.First(x => x.kod == gelenStokKodu).birimfiyat;
                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", decimal.Parse(deger.ToString()));

                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                await DisplayAlert("UYARI", e.Message, "");
            }
        }
        async void Secilen_Stoklar()
        {
            List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
            // The fixed tip and cins values pick the kind of document lines the service returns.
            string tip = "1";
            string cins = "0"; 
            // Series and number come from the static fields set on PlanliMalKabul1, so that page
            // must have set them first.
            gelenEvrakNo = PlanliMalKabul1.evrakNo;
            gelenEvrakSeri = PlanliMalKabul1.evrakSeri;
            try
            {
                HttpClient http = new HttpClient();
                http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string uri = "http://service.example/api/DoraFonksiyon/SK_StokListesi/?tip=" + tip + "&cins=" + cins + "&evrakseri=" + gelenEvrakSeri + "&evraksira=" + gelenEvrakNo + "&veriTabaniYolu="
                + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                var veri = await http.GetStringAsync(uri);
                List<SprModell> model_liste = JsonConvert.DeserializeObject<List<SprModell>>(veri);
                // Emptied before filling so a repeated load cannot duplicate lines.
                stokList.Clear();
                foreach (var item in model_liste)
                {
                    var  stok = new Stoklar();
                    stok.ad = item.STOKADI;
                    stok.kod = item.STOKKOD;
                    // Prices are read with the invariant culture, so "12.5" means 12.5 whatever
                    // the device culture is.
                    stok.birimfiyat = Convert.ToDouble(item.BIRIMFIYAT, System.Globalization.CultureInfo.InvariantCulture);
                    stok.planlananmiktar = item.MIKTAR;
                    stok.tamamlananmiktar = 0;
                    // Every line starts with nothing received: remaining equals planned and Tutar
                    // is 0.
                    stok.kalanmiktar = stok.planlananmiktar - stok.tamamlananmiktar;
                    stok.Tutar = stok.birimfiyat * stok.tamamlananmiktar;
                    stok.Guid = item.SIPARISGUID.ToString();
                    stokList.Add(stok);
                }
                Liste_stoklar.ItemsSource = null;
                // The display is sorted by code, while stokList keeps the service order.
                Liste_stoklar.ItemsSource = stokList.OrderBy(x => x.kod).ToList();
            }
            catch (Exception)
            {
                // A failed request or unreadable reply leaves stokList empty, and OnAppearing then
                // tries the load again on the next return.
                await DisplayAlert("UYARI", "HATA", "TAMAM");
            }
        }
        private async void VeritabaniTemizle()
        {
            List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
            // Loads the settings row by its ID so the same row is updated rather than a new one
            // being added.
            var degiskenler = await App.Database.IDileGetirAsync(ayar.First().ID);
            degiskenler.StokAdi = "";
            degiskenler.StokKodu = "";
            degiskenler.Birim = "";
            degiskenler.BirimFiyati = "";
            // Once saved, the empty StokKodu makes Stok_Listesi skip its "not in list" warning the
            // next time the page appears.
            await App.Database.KaydetAsync(degiskenler);
        }
    }
}
