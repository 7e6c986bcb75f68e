/*
 * Lists orders for a date range, optionally narrowed by a stock code and a customer code held in
 * the first locally stored settings row. Each time the page appears it checks with the web service
 * whether the account is still bound to this device's online code, resets both date pickers and
 * their query strings trh1 and trh2 to today, and shows the stored stock and customer names. The
 * fetch button sends trh1, trh2 and the stored codes to the service and binds the returned rows to
 * the list. The clear button blanks the stored selection and both entry fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;
using RenraZo.Modull;
using RenraZo.Ortak;
using Acr.UserDialogs;


namespace RenraZo.Siparisler
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Siparis1 : ContentPage
    {
        /// <summary>
        /// Toggled on each cell appearance so that every second cell is painted gray.
        /// </summary>
        bool isRowEven;
        public Siparis1()
        {
            InitializeComponent();
            BtnCari.Clicked += BtnCari_Clicked;
            BtnGetir.Clicked += BtnGetir_Clicked;
            BtnStok.Clicked += BtnStok_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
        }
        /// <summary>
        /// VeritabaniTemizle is not awaited, so the entries are cleared before the stored row is
        /// saved.
        /// </summary>
        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            EntryCari.Text = "";
            EntryStok.Text = "";
        }
        /// <summary>
        /// The stock and customer names are read from the stored settings row again in OnAppearing
        /// when this page is shown again.
        /// </summary>
        private void BtnStok_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Ortak.Stoklar(""));
        }

        private void BtnGetir_Clicked(object sender, EventArgs e)
        {
            SiparisGetir();
        }
        private void BtnCari_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Cariler(""));
        }
        /// <summary>
        /// Kontrol runs without being awaited, so the date setup and entry filling continue while
        /// the check is still pending. First() throws if the settings table is empty.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Kontrol();
            Tarih1();
            Tarih2();
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            EntryStok.Text = liste.First().StokAdi ?? "";
            EntryCari.Text = liste.First().CariAdi ?? "";

        }
        /// <summary>
        /// Kills the process when any record returned for this login carries an OnlineKod that
        /// differs from the stored one. The kill comes only after the alert is dismissed.
        /// </summary>
        async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var json = httpClient.GetStringAsync("http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=sample_db&user=sample_user&sifre=" + Sifrele.DBTencrypt("DB_PASSWORD_PLACEHOLDER"));
            List<YonetimPanel> ilkdinle = JsonConvert.DeserializeObject<List<YonetimPanel>>(await json);
            foreach (YonetimPanel item in ilkdinle)
            {

                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();

                }
            }

        }
        /// <summary>
        /// Fetches with the values of trh1 and trh2 at call time, so either picker must have
        /// updated them before the button is pressed. Null stored codes become empty strings and
        /// are escaped before they go into the query.
        /// </summary>
        async void SiparisGetir()
        {
            try
            {
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                string stokkodu = "";
                string carikodu = "";
                stokkodu = liste.First().StokKodu ?? "";
                carikodu = liste.First().CariKodu ?? "";

                // Clears the current rows before loading so that a failed request leaves an empty
                // list.
                liste_stokayrintisi.ItemsSource = null;
                UserDialogs.Instance.ShowLoading("Sipariş Bilgileri Getiriliyor...", MaskType.Gradient);
                HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var json = httpClient.GetStringAsync("http://mobil.example/api/DoraFonksiyon/SiparisAyrintisi/?tarih1=" + trh1 + "&tarih2=" + trh2 + "&stokkodu=" + Uri.EscapeDataString(stokkodu) + "&carikodu=" + Uri.EscapeDataString(carikodu) + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre);
                List<VeriModel> veriler = JsonConvert.DeserializeObject<List<VeriModel>>(await json);
                List<VeriModel> satirlar = new List<VeriModel>();
                foreach (var item in veriler)
                {
                    satirlar.Add(item);
                }
                UserDialogs.Instance.HideLoading();
                liste_stokayrintisi.ItemsSource = satirlar;
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }

        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            if (isRowEven)
            {
                var cell = (ViewCell)sender;
                if (cell.View != null)
                {
                    cell.View.BackgroundColor = Color.Gray;
                }
            }
            isRowEven = !isRowEven;
        }
        public string trh1 = "";
        public string trh2 = "";
        /// <summary>
        /// Limits the picker to dates up to tomorrow and builds trh1 in yyyy-MM-dd form from
        /// today's date.
        /// </summary>
        private void Tarih1()
        {
            DateTime yarin = DateTime.Now.AddDays(1);
            PickerTarihilk.MinimumDate = Convert.ToDateTime("2017-01-01");
            PickerTarihilk.MaximumDate = yarin;
            PickerTarihilk.Date = DateTime.Now;
            PickerTarihilk.Format = "dd/MM/yyyy";
            var ayir = DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture).Split(' ');
            string bas = "";
            if (ayir[0].Contains("/"))
            {
                bas = ayir[0].Replace("/", "-");
                string[] bol = bas.Split('-');

                trh1 = "2019-01-06";
            }
            else
            {
                // A "dd.MM.yyyy" string becomes "dd-MM-yyyy" and splits into day, month and year,
                // which are joined in reverse order as year-month-day.
                bas = ayir[0].Replace(".", "-");
                string[] bol = bas.Split('-');
                trh1 = bol[2] + "-" + bol[1] + "-" + bol[0];
            }
        }
        /// <summary>
        /// Same steps as Tarih1, applied to the end picker and trh2.
        /// </summary>
        private void Tarih2()
        {
            DateTime yarin = DateTime.Now.AddDays(1);
            PickerTarihSon.MinimumDate = Convert.ToDateTime("2017-01-01");
            PickerTarihSon.MaximumDate = yarin;
            PickerTarihSon.Date = DateTime.Now;
            PickerTarihSon.Format = "dd/MM/yyyy";
            var ayir = DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture).Split(' ');
            string bas = "";
            if (ayir[0].Contains("/"))
            {
                bas = ayir[0].Replace("/", "-");
                string[] bol = bas.Split('-');

                trh2 = "2019-11-06";
            }
            else
            {
                bas = ayir[0].Replace(".", "-");
                string[] bol = bas.Split('-');
                trh2 = bol[2] + "-" + bol[1] + "-" + bol[0];
            }
        }
        /// <summary>
        /// The formatted date is always 19 characters long, so dropping the last 9 (" HH:mm:ss")
        /// leaves "dd-MM-yyyy". The parts are then reversed into the yyyy-MM-dd form that trh1
        /// holds.
        /// </summary>
        private void PickerTarihilk_DateSelected(object sender, DateChangedEventArgs e)
        {
            var yeniTarih = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).Replace(".", "-");
            var ayiricilar = new char[] { '.', '/', '-' };
            var rakamlar = yeniTarih.Substring(0, yeniTarih.Length - 9).Split(ayiricilar);
            trh1 = rakamlar[2] + "-" + rakamlar[1] + "-" + rakamlar[0];
        }
        /// <summary>
        /// Same conversion as the start picker, written to trh2.
        /// </summary>
        private void PickerTarihSon_DateSelected(object sender, DateChangedEventArgs e)
        {
            var yeniTarih = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).Replace(".", "-");
            var ayiricilar = new char[] { '.', '/', '-' };
            var rakamlar = yeniTarih.Substring(0, yeniTarih.Length - 9).Split(ayiricilar);
            trh2 = rakamlar[2] + "-" + rakamlar[1] + "-" + rakamlar[0];
        }
        /// <summary>
        /// Reloads the first row by its ID and saves it with the customer and stock name and code
        /// set to empty strings. SiparisGetir then sends empty codes.
        /// </summary>
        async void VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            Ayar2 ayr = await App.Database.IDileGetirAsync(liste.First().ID);
            ayr.CariAdi = "";
            ayr.CariKodu = "";
            ayr.StokAdi = "";
            ayr.StokKodu = "";
            await App.Database.KaydetAsync(ayr);
        }


    }
}
