/*
 * Runs one step of a planned sale. It loads the planned stock lines for the document series and
 * number chosen earlier, lets the user pick a line by typed code, QR scan or a stored choice, and
 * records delivered quantities against each line's remaining amount. Each add raises a line's
 * completed quantity, recomputes its remaining quantity and amount, and adds that entry's tax to a
 * static running total. stokList is the shared state: Secilen_Stoklar fills it once, lookups and
 * Btn_Ekle check codes against it, and Btn_Tamamla hands it to PlanliSatis4 after blanking the
 * stored stock choice. Each time the page appears it also checks that no other device has taken
 * over the account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RenraZo.Depolar;
using RenraZo.Modull;
using RenraZo.QRServis;
using RenraZo.Satis.PlanliSatis;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Satis.PlanliSatis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanliSatis3 : ContentPage
    {
        
        /// <summary>
        /// Static, so it outlives a single page instance. The constructor clears it, and
        /// OnAppearing and yenile bind the list view to it.
        /// </summary>
        public static System.Collections.ArrayList stok_bilgileri = new ArrayList();
        
        public string gelen_birim_degeri = "";
        
        public string sayfa_adiii = "PlanliSatis3";
        
        public string gelen_sayfa_adi = "";
        
        /// <summary>
        /// VAT code of the stock last loaded into the entries. Each lookup and Stok_Listesi set it,
        /// and Vergi_Top maps it to a rate.
        /// </summary>
        public string vergi = "";
        
        public static double liste_adet_tutar = 0;
        
        public double listedeki_satir_sayisi_toplam_tutar = 0;
        
        public string satir_toplami = "";
        
        public string barkod_kod = "";
        
        /// <summary>
        /// Today's date in year-month-day order, built by Tarih.
        /// </summary>
        public string trh = "";
        
        public System.Collections.ArrayList onceki_Sayfa_bilgileri = new System.Collections.ArrayList();
        
        private string gelenStokKodu = "";
        
        private string gelenMiktar = "";
        
        private string p_stokKodu = "";
        
        public object gelenBirimFiyat = "";
        
        private string p_stokBarkod = "";
        
        /// <summary>
        /// Document number and series of the planned sale, copied from PlanliSatis1 just before the
        /// planned lines are fetched.
        /// </summary>
        public string gelenEvrakNo = "";
        
        public string gelenEvrakSeri = "";

        /// <summary>
        /// Planned lines of the current document. Typed or scanned codes are accepted only if they
        /// appear here, and this same list is passed on to PlanliSatis4.
        /// </summary>
        public List<Stoklar> stokList = new List<Stoklar>();

        /// <summary>
        /// Static running tax total. Every successful add increases it, and only the constructor
        /// resets it to zero.
        /// </summary>
        public static decimal? toplamvergi = 0;

        /// <summary>
        /// Tax of the most recent add only; each Vergi_Top call overwrites it.
        /// </summary>
        public static decimal? liste_satir_vergi = 0;

        public bool irsaliyemi = false;
        
        public double stokMiktari;

        /// <summary>
        /// Clears the static list and tax total so a new page does not carry amounts from an
        /// earlier one. The four buttons are wired here, once, so they are not subscribed again on
        /// later appearances.
        /// </summary>
        public PlanliSatis3(string ad)
        {
            InitializeComponent();
            Entry_kodu.Focus();
            Temizle();
            this.gelen_sayfa_adi = ad;

            Liste_stoklar.ItemsSource = null;
            stok_bilgileri.Clear();
            toplamvergi = 0;
            Btn_Temizle.Clicked += Btn_Temizle_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
            Btn_Ekle.Clicked += Btn_Ekle_Clicked;
            Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Kontrol, Stok_Listesi and Secilen_Stoklar are async void and not awaited, so they
            // interleave at their awaits instead of finishing one after another.
            Kontrol();

            Liste_stoklar.ItemsSource = stok_bilgileri;

            Entry_kodu.Focus();

            Tarih();

            Stok_Listesi();
            Secilen_Stoklar();
        }
        
        /// <summary>
        /// Reads the login from the first local Ayar2 record and asks the service for the account's
        /// records. If any returned OnlineKod differs from the one stored on this device, the user
        /// is warned and the process is ended.
        /// </summary>
        private async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string url = "http://api.service.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=sample_db&user=app_user&sifre=" + Sifrele.DBTencrypt("DB_PASSWORD_PLACEHOLDER");
            string HttpResponse = await client.GetStringAsync(url);
            List<YonetimPanel> gelenveri = JsonConvert.DeserializeObject<List<YonetimPanel>>(HttpResponse);

            # region kontrol

            foreach (var item in gelenveri)
            {
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! " +
                                                "Uygulamadan Çıkılacak...",
                        "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }
            }
            #endregion
        }

        private async void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {
            // VeritabaniTemizle is not awaited, so the navigation below can start before the
            // blanked choice is saved.
            VeritabaniTemizle();

            gelen_sayfa_adi = "";
            // Passes the same list instance, with its completed quantities and amounts, to the
            // next step.
            await Navigation.PushAsync(new PlanliSatis4(stokList));
        }

        private async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
            // Blank, "0" and non-numeric quantities are rejected before anything changes.
            if (Entry_Miktar.Text.Trim() == "" || Entry_Miktar.Text.Trim() == "0" || !double.TryParse(Entry_Miktar.Text.Trim(), out _))
            {
                await DisplayAlert("UYARI", "Miktar giriniz.", "TAMAM");
                return;
            }

            // The code must match a planned line's kod exactly, so a code that Secilen_Stoklar did
            // not return is refused.
            Stoklar stok = stokList.FirstOrDefault(x => x.kod == Entry_kodu.Text);
            if (stok == null)
            {
                await DisplayAlert("UYARI", "Stok listesinde olmayan bir ürün eklenemez.", "TAMAM");
                return;
            }

            // Example: a planned 10 with 4 already completed leaves 6, so entering 7 is refused
            // while 6 is accepted.
            if (stok.kalanmiktar < double.Parse(Entry_Miktar.Text.Trim()))
            {
                await DisplayAlert("UYARI", "Miktar kalan miktardan fazla olamaz.", "TAMAM");
                return;
            }

            try
            {
                stok.birimfiyat = double.Parse(Entry_Brm_Fiyat.Text.Trim());
                // Quantities accumulate. At price 2.5, adding 4 and then 2 gives completed 6,
                // Tutar 2.5 × 6 = 15 and remaining 10 − 6 = 4 for a planned 10. The price typed
                // now also reprices the line's earlier quantities.
                stok.tamamlananmiktar += double.Parse(Entry_Miktar.Text.Trim());
                stok.Tutar = double.Parse(Entry_Brm_Fiyat.Text) * stok.tamamlananmiktar;
                stok.kalanmiktar = stok.planlananmiktar - stok.tamamlananmiktar;
                // Taxes only the quantity just entered, not the line's whole completed total.
                Vergi_Top();
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
                return;
            }

            // Clearing the source and then setting a fresh copy makes the list view redraw the
            // changed lines.
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stokList.ToList();

            Temizle();
            Entry_kodu.Focus();
        }

        private async void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";

            await Navigation.PushAsync(new Sevk_StokListesi(Entry_kodu.Text));
        }

        private void Btn_Temizle_Clicked(object sender, EventArgs e)
        {
            Temizle();
        }
        
        private void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }
        private void Tarih()
        {
            // InvariantCulture with a dot-separated format never yields "/", so only the else
            // branch runs here.
            string tarihMetni = DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture).Split(' ')[0];
            string[] Bol;
            string gelen_Tarih = "";
            if (tarihMetni.Contains("/"))
            {
                gelen_Tarih = tarihMetni.Replace("/", "-");
                Bol = gelen_Tarih.Split('-');
                trh = "17-07-2019";
            }
            else
            {
                gelen_Tarih = tarihMetni.Replace(".", "-");
                Bol = gelen_Tarih.Split('-');
                // Reorders day, month and year, so "05.03.<year>" becomes "<year>-03-05".
                trh = Bol[2] + "-" + Bol[1] + "-" + Bol[0];
            }
        }

        private void Vergi_Top()
        {
            // vergi is the stock's VAT code (1-4): its rate applies to the line total, as PlanliSatis4 posts it.
            string oran = vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : "0";
            // Example: price 10, quantity 3 and code "4" give rate 18, so 10 × 3 × 18 / 100 = 5.4.
            // Any code other than 2, 3 or 4 gives rate 0. Both entry texts are parsed with the
            // device culture.
            liste_satir_vergi = decimal.Parse(Entry_Brm_Fiyat.Text) * decimal.Parse(Entry_Miktar.Text) * decimal.Parse(oran) / 100;

            toplamvergi += liste_satir_vergi;
        }

        private void Tutar_toplam()
        {
            // Price × quantity × unit factor, for example 2 × 5 × 12 = 120, shown with the
            // culture's number format. gelen_birim_degeri must hold a number or the parse throws.
            liste_adet_tutar = double.Parse(Entry_Brm_Fiyat.Text.Trim()) * double.Parse(Entry_Miktar.Text.Trim()) * double.Parse(gelen_birim_degeri);
            listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar;
            satir_toplami = string.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);
        }
        
        /// <summary>
        /// Rebinds the view to the static list, forcing a redraw.
        /// </summary>
        private void yenile()
        {
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stok_bilgileri;
        }

        /// <summary>
        /// Scans a QR code and resolves it with the same lookup as Entry_kodu_Completed. A found
        /// stock fills the entries and is kept only if it is a planned line. A null answer, or any
        /// failure of the lookup, is treated as an unknown code and offers to create the stock. A
        /// failure of the scan itself ends at the outer catch with a "not read" alert.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                List<Ayar2> DataBilgileri = await App.Database.VerileriGetirAsync();

                var result = await DependencyService.Get<IQrScanningService>().ScanAsync();

                if (result != null)
                {
                    try
                    {
                        var client = new HttpClient();
                        client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        var url = "http://api.service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" +
                              Uri.EscapeDataString(result) + "&veriTabaniYolu=" +
                              DataBilgileri.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" +
                              DataBilgileri.First().KullanicAdi + "&sifre=" + DataBilgileri.First().Sifre;
                        var HttpResponse = await client.GetStringAsync(url);

                        var gelenveri = JsonConvert.DeserializeObject<VeriModel>(HttpResponse);
                        Entry_Miktar.Text = "";
                        if (gelenveri != null)
                        {
                            Entry_Miktar.Text = "";
                            Entry_kodu.Text = gelenveri.STOKKODU;
                            Entry_Brm_Fiyat.Text = string.Format("{0:N}", gelenveri.FIYAT);
                            EntryStokAdi.Text = gelenveri.STOKISMI;
                            // The VAT code is stored here so the next add taxes at this stock's
                            // rate.
                            vergi = gelenveri.STOKPREKANDEVERGI;

                            Stoklar stok = stokList.FirstOrDefault(u => u.kod == gelenveri.STOKKODU);
                            if (stok == null)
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
                    catch (Exception exception)
                    {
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
            catch (Exception exception)
            {
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }
        }

        /// <summary>
        /// Asks the user and, on yes, opens stock creation with the current code filled in. On no,
        /// nothing changes.
        /// </summary>
        public async Task StokEklemeKisim()
        {
            var sonuc = await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR");
            if (sonuc == true)
            {
                await Navigation.PushAsync(new StokEkleme.StokEkle1(Entry_kodu.Text));
            }
        }

        /// <summary>
        /// Looks up a typed code. Unlike the scan path, a null answer only clears the quantity, and
        /// only an exception offers to create the stock.
        /// </summary>
        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {
            try
            {
                List<Ayar2> DataBilgileri = await App.Database.VerileriGetirAsync();

                var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://api.service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" +
                          Uri.EscapeDataString(Entry_kodu.Text) + "&veriTabaniYolu=" +
                          DataBilgileri.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" +
                          DataBilgileri.First().KullanicAdi + "&sifre=" + DataBilgileri.First().Sifre;
                var HttpResponse = await client.GetStringAsync(url);

                var gelenveri = JsonConvert.DeserializeObject<VeriModel>(HttpResponse);
                Entry_Miktar.Text = "";
                if (gelenveri != null)
                {
                    Entry_Miktar.Text = "";
                    Entry_kodu.Text = gelenveri.STOKKODU;
                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", gelenveri.FIYAT);
                    EntryStokAdi.Text = gelenveri.STOKISMI;
                    vergi = gelenveri.STOKPREKANDEVERGI;

                    Stoklar stok = stokList.FirstOrDefault(u => u.kod == gelenveri.STOKKODU);
                    if (stok == null)
                    {
                        await DisplayAlert("UYARI", "Listede olan ürünleri ekleyebilirsiniz!", "TAMAM");
                        Temizle();
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                await StokEklemeKisim();
            }
        }

        /// <summary>
        /// Also called after adds and after rejected lookups. It leaves vergi and stokList
        /// untouched.
        /// </summary>
        private void Temizle()
        {
            Entry_kodu.Text = "";
            Entry_Brm_Fiyat.Text = "";
            Entry_Miktar.Text = "";
            EntryStokAdi.Text = "";
            Entry_kodu.Focus();
        }

        /// <summary>
        /// Fetches the planned lines of the document by series and number, with fixed tip and cins
        /// of "0".
        /// </summary>
        private async void Secilen_Stoklar()
        {
            List<Ayar2> DataBilgileri = await App.Database.VerileriGetirAsync();
            string tip = "0";
            string cins = "0";
            gelenEvrakNo = PlanliSatis1.evrakNo;
            gelenEvrakSeri = PlanliSatis1.evrakSeri;
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://api.service.example/api/DoraFonksiyon/SK_StokListesi/?tip=" + tip + "&cins=" + cins + "&evrakseri=" + gelenEvrakSeri + "&evraksira=" + gelenEvrakNo + "&veriTabaniYolu=" + DataBilgileri.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + DataBilgileri.First().KullanicAdi + "&sifre=" + DataBilgileri.First().Sifre;
                var HttpResponse = await client.GetStringAsync(url);

                var gelenveri = JsonConvert.DeserializeObject<List<SprModell>>(HttpResponse);
                // Because of this guard the planned list is built only once per page instance.
                // Returning from another page therefore keeps the completed quantities instead of
                // reloading them.
                if (stokList.Count == 0)
                foreach (SprModell dto in gelenveri)
                {
                    Stoklar stok = new Stoklar();
                    stok.ad = dto.STOKADI;
                    stok.kod = dto.STOKKOD;
                    // Prices arrive in invariant format, so "12.5" parses the same on any device
                    // culture.
                    stok.birimfiyat = Convert.ToDouble(dto.BIRIMFIYAT, CultureInfo.InvariantCulture);
                    stok.planlananmiktar = dto.MIKTAR;
                    stok.tamamlananmiktar = 0;
                    // A fresh line starts with nothing completed, so remaining equals planned and
                    // Tutar is 0.
                    stok.kalanmiktar = stok.planlananmiktar - stok.tamamlananmiktar;
                    stok.Tutar = stok.birimfiyat * stok.tamamlananmiktar;
                    stok.Guid = dto.SIPARISGUID.ToString();
                    stokList.Add(stok);
                }

                Liste_stoklar.ItemsSource = null;
                // The view shows lines ordered by code, while stokList itself keeps the service's
                // order.
                Liste_stoklar.ItemsSource = stokList.OrderBy(x => x.kod).ToList();
            }
            catch (Exception e)
            {
                await DisplayAlert("UYARI", "HATA", "TAMAM");
            }
        }

        /// <summary>
        /// Loads a stock choice kept in the first local Ayar2 record into the entries, then checks
        /// that choice against the planned lines.
        /// </summary>
        private async void Stok_Listesi()
        {
            try
            {
                List<Ayar2> DataBilgileri = await App.Database.VerileriGetirAsync();

                try
                {
                    EntryStokAdi.Text = DataBilgileri.First().StokAdi;
                    gelenStokKodu = DataBilgileri.First().StokKodu;
                    gelenBirimFiyat = DataBilgileri.First().BirimFiyati;
                    Entry_Miktar.Text = "0";
                    Entry_Miktar.Text = "";

                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", gelenBirimFiyat.ToString());

                    p_stokKodu = EntryStokAdi.Text;
                    Entry_kodu.Text = DataBilgileri.First().StokKodu.ToString();
                    vergi = DataBilgileri.First().Vergi.ToString();

                    gelenMiktar = stokMiktari.ToString();

                    Stoklar stok = stokList.FirstOrDefault(u => u.kod == gelenStokKodu);
                    // An empty stored code means no choice is pending, so no warning is shown.
                    if (stok ==  null && gelenStokKodu != "")
                    {
                        await DisplayAlert("UYARI", "Listede olan ürünleri ekleyebilirsiniz!", "TAMAM");
                        Temizle();
                        return;
                    }

                    // First throws when no planned line has the code, including the empty case.
                    // The inner catch swallows that and leaves the entries as loaded.
                    var birimfiyat = stokList.First(x => x.kod == gelenStokKodu).birimfiyat;
                    // Shows the planned line's price rather than the stored one.
                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", decimal.Parse(birimfiyat.ToString()));
                }
                catch
                {

                }
            }
            catch (Exception exception)
            {
                await DisplayAlert("UYARI", exception.Message, "TAMAM");
            }
        }


        /// <summary>
        /// Blanks the stored stock choice in the first local record so Stok_Listesi finds nothing
        /// to load the next time the page appears.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            List<Ayar2> DataBilgileri_ = await App.Database.VerileriGetirAsync();
            Ayar2 dbilgi = await App.Database.IDileGetirAsync(DataBilgileri_.First().ID);

            dbilgi.StokAdi = "";
            dbilgi.StokKodu = "";
            dbilgi.Birim = "";
            dbilgi.BirimFiyati = "";
            await App.Database.KaydetAsync(dbilgi);
        }
    }
}
