/*
 * Shows saved stock-count documents for one depot and date range so that a count can be continued.
 * OnAppearing checks the session, resets both date pickers to today and clears the shared product
 * list. BtnYenileDevam_Clicked downloads all count rows, turns their dates into day-month-year
 * strings and keeps those inside the tarihbaslangic–tarihbitis range, comparing them with
 * TarihKontrolBuyuk. It then groups the rows into one entry per document. Tapping an entry loads
 * that document's lines into the static urunler list, marks StokSayim as continuing that document,
 * clears the cached selections and switches to the first tab.
 */
using System;
using System.Collections;
using System.Globalization;
using RenraZo.Depolar;
using RenraZo.Modull;
using RenraZo.Sayim.Sayim;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;

namespace RenraZo.Sayim.SayimaDevam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SayimaDevam : ContentPage
    {
        List<Urunler> datagrideEkle = new List<Urunler>();
        
        public string sayfa_adi = "";
        public string gelen_sayfa_adi = "";
        public string SecilenID = "";
        public string sayimsonuclariGuid = "";

        /// <summary>
        /// Lower bound of the filter as a dash-separated day-month-year string. It is set by
        /// TarihDevamBaslangic and PckrIlkDevam_DateSelected, and TarihKontrolBuyuk reads it by
        /// position.
        /// </summary>
        public string tarihbaslangic = "";
        public string tarihbitis = "";
        public SayimaDevam()
        {
            InitializeComponent();
            BtnDepoDevam.Clicked += BtnDepoDevam_Clicked;
            BtnYenileDevam.Clicked += BtnYenileDevam_Clicked;
        }
       
        /// <summary>
        /// Compares each OnlineKod returned by the service with the one stored locally. On any
        /// mismatch it shows an alert and ends the process. ayar.First() throws if no settings row
        /// exists.
        /// </summary>
        private async void Kontrol()
        {
            var ayar = await App.Database.VerileriGetirAsync();

            HttpClient monitor = new HttpClient();
            monitor.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string IdAdress = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi="+ayar.First().login_kul_adi+"&kul_sifre="+Sifrele.DBTencrypt(ayar.First().login_sifre)+ "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=sample_patrondb&user=sample_user&sifre=" + Sifrele.DBTencrypt("DB_PASSWORD_PLACEHOLDER");
            var gelenMonitor = await monitor.GetStringAsync(IdAdress);
            List<YonetimPanel> onlinekod = JsonConvert.DeserializeObject<List<YonetimPanel>>(gelenMonitor.ToString());

            foreach (YonetimPanel liste in onlinekod)
            {
                if (liste.OnlineKod != ayar.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    var process = System.Diagnostics.Process.GetCurrentProcess();
                    process.Kill();
                }
            }

        }
        /// <summary>
        /// Kontrol is async void, so it runs without being awaited. The date setup resets both
        /// bounds to today, which drops any range picked on an earlier visit.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            Kontrol();
            TarihDevamBaslangic();
            TarihDevamBitis();
            
            // Product rows loaded by an earlier tap are discarded every time the page appears.
            urunler.Clear();
            SayimaDevamListeYenile.ItemsSource = null;
            var ayar = await App.Database.VerileriGetirAsync();
            EntryDepoDevam.Text = ayar.First().depoAdi;
        }
        /// <summary>
        /// Does nothing beyond a warning until a depot name is present. Any network, JSON or
        /// date-parsing failure is caught below and shown as an alert.
        /// </summary>
        private async void BtnYenileDevam_Clicked(object sender, EventArgs e)
        {
            var ayar = await App.Database.VerileriGetirAsync();
            if (EntryDepoDevam.Text == "" || EntryDepoDevam.Text == null)
            {
                await DisplayAlert("UYARI", "Depo Seçiniz!", "Tamam");
                return;
            }
            else
            {
                try
                {
                    SayimaDevamListeYenile.ItemsSource = null;
                    HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    string url = "http://mobil.example/api/DoraFonksiyon/UrunListesi/?veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                    var data = await client.GetStringAsync(url);
                    List<VeriModel> sayimSatirlari = JsonConvert.DeserializeObject<List<VeriModel>>(data);
                    foreach (VeriModel item in sayimSatirlari)
                    {
                        // The service date has the form yyyy-MM-ddThh:mm:ss. Only the part before
                        // T is kept, and it is rewritten as dd.MM.yyyy so TarihKontrolBuyuk finds
                        // the day at index 0 and the year at index 2.
                        item.Tarihi = DateTime.Parse(item.Tarihi.Split('T')[0], CultureInfo.InvariantCulture).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
                    }

                    // Both TarihKontrolBuyuk calls accept equal dates, so rows on the start or end
                    // day are included. Rows sharing date, depot, sequence number and serial
                    // number become one entry. The serial keeps only the text before its first
                    // dash, and the entries are ordered by sequence number.
                    List<VeriModel> listedeki = sayimSatirlari.Where(gelen => (gelen.DepoAdi == EntryDepoDevam.Text) && (TarihKontrolBuyuk(gelen.Tarihi, tarihbaslangic))
                    && (TarihKontrolBuyuk(tarihbitis, gelen.Tarihi))).ToList().GroupBy(gelen => new { gelen.Tarihi, gelen.DepoAdi, gelen.EvrakSiraNo, gelen.EvrakSeriNo })
                .Select(tablo => new VeriModel
                {
                    Tarihi = tablo.Key.Tarihi,
                    DepoAd = tablo.Key.DepoAdi,
                    EvrakSiraNo = tablo.Key.EvrakSiraNo,
                    EvrakSeriNo = tablo.Key.EvrakSeriNo.Split('-')[0],
                })
                .Distinct()
                .OrderBy(x => x.EvrakSiraNo)
                .ToList();

                    SayimaDevamListeYenile.ItemsSource = listedeki;
                }
                catch (Exception err)
                {
                    await DisplayAlert("UYARI", err.Message, "Tamam");
                }
            }
        }

        //Depoyu seçiyoruz
        public static ArrayList urunler = new ArrayList();
        /// <summary>
        /// Depot of the last tapped document. It is static, so it outlives this page instance.
        /// </summary>
        public static string depo_ad = "";

        /// <summary>
        /// The push is not awaited, so the handler returns at once.
        /// </summary>
        private  void BtnDepoDevam_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new Depos());
        }
        /// <summary>
        /// Fetches the lines of the tapped document by its sequence number. Each line is copied
        /// into a new Urunler whose UrunAdi comes from ISIM, and the copy is appended to urunler.
        /// </summary>
        private async void SayimaDevamListeYenile_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var ayar = await App.Database.VerileriGetirAsync();
            VeriModel urun = e.Item as VeriModel;
            depo_ad = urun.DepoAd;
            var evrak_no = urun.EvrakSiraNo.ToString();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");


            string url = "http://mobil.example/api/DoraFonksiyon/UrunGetirID/?evrakno=" + evrak_no + "&veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
            try
            {
                var data = await client.GetStringAsync(url);
                List<Urunler> satirlar = JsonConvert.DeserializeObject<List<Urunler>>(data);
                foreach (Urunler satir in satirlar)
                {
                    var yeniUrun = new Urunler();
                    yeniUrun.UrunAdi = satir.ISIM;
                    yeniUrun.Barkod = satir.Barkod;
                    yeniUrun.Miktar = satir.Miktar;
                    yeniUrun.VtSymId = satir.VtSymId;
                    urunler.Add(yeniUrun);
                    StokSayim.ilkKayitMi = false;
                    // These flags are set inside the loop, so an empty result leaves StokSayim
                    // unchanged while the tab still switches.
                    StokSayim.yeniEvrakSiraNo = Convert.ToInt32(evrak_no);
                }
                // VeritabaniTemizle is not awaited, so the tab switch below does not wait for the
                // save.
                VeritabaniTemizle();
                (this.Parent as TabbedPage).CurrentPage = (this.Parent as TabbedPage).Children[0];
            }
            catch (Exception err)
            {
                await DisplayAlert("UYARI", err.Message, "Tamam");
            }
        }

        /// <summary>
        /// Limits the picker to dates from a fixed minimum up to 200 days ahead and selects today.
        /// It also fills tarihbaslangic with today's date.
        /// </summary>
        private void TarihDevamBaslangic()
        {
            DateTime ekle = DateTime.Now.AddDays(200);


            PckrIlkDevam.MinimumDate = Convert.ToDateTime("2017-01-01");
            PckrIlkDevam.MaximumDate = ekle;


            PckrIlkDevam.Date = DateTime.Now;
            PckrIlkDevam.Format = "dd/MM/yyyy";
            // ToShortDateString follows the device culture. The separator it uses decides which
            // branch builds the string.
            var date_as_string = DateTime.Now.ToShortDateString().Split(' ')[0];
            string bilgi = "";
            if (date_as_string.Contains("/"))
            {
                bilgi = date_as_string.Replace("/", "-");
                var tarih = bilgi.Split('-');
                // With a slash separator, the culture's order is ignored and the invariant
                // dd-MM-yyyy form is used.
                tarihbaslangic = DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
                return;
            }
            else
            {
                bilgi = date_as_string.Replace(".", "-");
                var tarih = bilgi.Split('-');
                // Otherwise the parts are joined in whatever order the culture's short date uses.
                tarihbaslangic = tarih[0] + "-" + tarih[1] + "-" + tarih[2];
                return;
            }

        }
        /// <summary>
        /// Same setup as TarihDevamBaslangic, applied to the end picker and tarihbitis.
        /// </summary>
        private void TarihDevamBitis()
        {
            DateTime ekle = DateTime.Now.AddDays(200);


            PckrSonDevam.MinimumDate = Convert.ToDateTime("2017-01-01");
            PckrSonDevam.MaximumDate = ekle;


            PckrSonDevam.Date = DateTime.Now;
            PckrSonDevam.Format = "dd/MM/yyyy";
            var date_as_string = DateTime.Now.ToShortDateString().Split(' ')[0];
            string bilgi = "";
            if (date_as_string.Contains("/"))
            {
                bilgi = date_as_string.Replace("/", "-");
                var tarih = bilgi.Split('-');
                tarihbitis = DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
                return;
            }
            else
            {
                bilgi = date_as_string.Replace(".", "-");
                var tarih = bilgi.Split('-');
                tarihbitis = tarih[0] + "-" + tarih[1] + "-" + tarih[2];
                return;
            }
        }

        private void PckrSonDevam_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Formatting with the invariant dd.MM.yyyy pattern gives day-month-year whatever the
            // device culture. The dots are then swapped for dashes.
            var tarih = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).Split(' ')[0].Replace(".", "-").Split('-');
            tarihbitis = tarih[0] + "-" + tarih[1] + "-" + tarih[2];
        }

        private void PckrIlkDevam_DateSelected(object sender, DateChangedEventArgs e)
        {
            var tarih = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).Split(' ')[0].Replace(".", "-").Split('-');
            tarihbaslangic = tarih[0] + "-" + tarih[1] + "-" + tarih[2];
        }

        /// <summary>
        /// Loads the settings record matching the first row's ID, blanks its cached customer,
        /// stock, unit, personnel and barcode fields, sets Vergi to zero and saves it.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            var ayar = await App.Database.VerileriGetirAsync();

            Ayar2 ayar2 = await App.Database.IDileGetirAsync(ayar.First().ID);
            ayar2.CariAdi = "";
            ayar2.CariKodu = "";
            ayar2.CariBakiye = "";
            ayar2.CariTelefon = "";

            ayar2.StokAdi = "";
            ayar2.StokKodu = "";
            ayar2.Birim = "";
            ayar2.BirimFiyati = "";
            ayar2.SorM_Adi = "";
            ayar2.SorM_Kodu = "";
            ayar2.Personel_Adi = "";
            ayar2.Personel_Kodu = "";
            ayar2.Barkodu = "";
            ayar2.Vergi = 0;
            await App.Database.KaydetAsync(ayar2);
        }
        /// <summary>
        /// Returns true when dt is on or after dt2. The year (index 2) is compared first, then the
        /// month (index 1), then the day (index 0). For example, day 5 month 3 against day 9 month
        /// 2 of the same year gives equal years, then 3 &gt; 2, so true. A string with fewer than
        /// three parts or a non-numeric part throws.
        /// </summary>
        bool TarihKontrolBuyuk(string dt, string dt2)
        {
            string[] parcala = dt.Split('-', '/', '.');
            string[] parcala2 = dt2.Split('-', '/', '.');
            if (int.Parse(parcala[2]) > int.Parse(parcala2[2]))
            {
                return true;
            }
            else if (int.Parse(parcala[2]) == int.Parse(parcala2[2])) 
            {
                if (int.Parse(parcala[1]) > int.Parse(parcala2[1]))
                {
                    return true;
                }
                else if (int.Parse(parcala[1]) == int.Parse(parcala2[1])) 
                {
                    // Using >= makes equal dates count as true, which keeps both ends of the range
                    // inclusive.
                    if ((int.Parse(parcala[0])) >= int.Parse(parcala2[0]))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }  
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }
    }
}
