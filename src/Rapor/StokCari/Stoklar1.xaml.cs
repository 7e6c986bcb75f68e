/*
 * Shows a stock movement report for one stock item between two dates, taken from a web API. The
 * selected stock code and name, plus login and connection settings, come from the first record
 * that App.Database.VerileriGetirAsync returns, while the date pickers keep trh1 and trh2 as
 * yyyy-MM-dd strings for the query. Each time the page appears, it starts a session check, resets
 * both dates to today and shows the stored stock name. The fetch button requests the movement
 * rows, relabels their document-type codes, binds them and then makes a second request for the
 * remaining quantity, and the clear button blanks the stored stock fields.
 */
using Acr.UserDialogs;
using RenraZo.Modull;
using RenraZo.Ortak;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Rapor.StokCari
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Stoklar1 : ContentPage
	{
		/// <summary>
		/// Flipped on every cell appearance so that rows alternate between white and azure
		/// backgrounds.
		/// </summary>
		bool isRowEven;
		/// <summary>
		/// Start and end dates sent as tarih1 and tarih2 in yyyy-MM-dd form; Tarih1 and Tarih2 fill
		/// them when the page appears, and the picker handlers replace them when a date is chosen.
		/// </summary>
		public string trh1 = "";
		public string trh2 = "";

		public Stoklar1 ()
		{
			InitializeComponent ();
            BtnGetir.Clicked += BtnGetir_Clicked;
            BtnStok.Clicked += BtnStok_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
        }

        private void BtnGetir_Clicked(object sender, EventArgs e)
        {
            RaporGetir();
        }

        void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            // VeritabaniTemizle is async and not awaited, so the entry is blanked before the
            // stored record has been saved.
            VeritabaniTemizle();
            EntryStok.Text = "";
        }

        private void BtnStok_Clicked(object sender, EventArgs e)
        {
            // Opens Ortak.Stoklar with an empty argument; when that page is popped, OnAppearing
            // runs again and reloads EntryStok from the stored record.
            Navigation.PushAsync(new Ortak.Stoklar(""));
        }


        /// <summary>
        /// Compares each OnlineKod returned by the server with the one stored locally; on any
        /// mismatch it shows a warning and ends the process. An empty result list raises no
        /// warning.
        /// </summary>
        private async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            // The stored login name and password, along with fixed connection values, pass through
            // Sifrele.DBTencrypt before they go into the query string.
            string link = "http://mobil.stockreports.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.21") + "&databaseAdi=" + "panel_db" + "&user=demo_user&sifre=" + Sifrele.DBTencrypt("PASSWORD_PLACEHOLDER");
            string veriJson = await client.GetStringAsync(link);
            List<YonetimPanel> veriler = JsonConvert.DeserializeObject<List<YonetimPanel>>(veriJson);

            // Online kod kontrolü
            foreach (var item in veriler)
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
            // Not awaited, so the date setup and the entry fill below run without waiting for the
            // session check.
            Kontrol();
            // Resets both dates to today on every appearance, including a return from another
            // page, so earlier picker choices are replaced.
            Tarih1();
            Tarih2();
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            // A null StokAdi is shown as an empty entry; an empty record list makes First throw
            // here.
            EntryStok.Text = liste.First().StokAdi ?? "";
        }

        private async void RaporGetir()
        {
            try
            {

                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                string stokkodu = "";

                // The report uses the stored code, not the name shown in EntryStok; a null code
                // becomes empty and stops at the prompt below.
                stokkodu = liste.First().StokKodu ?? "";

                if (stokkodu == "" || stokkodu == null)
                {
                    await DisplayAlert("UYARI", "Lütfen Stok Seçiniz!", "Tamam");
                    return;

                }

                // Clears the previous rows before the loading overlay appears, so old results are
                // not shown during the request.
                liste_stokayrintisi.ItemsSource = null;

                UserDialogs.Instance.ShowLoading("Stok Raporu Getiriliyor...", MaskType.Gradient);
                HttpClient client = new HttpClient();


                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // Dates go in as plain yyyy-MM-dd text and only the stock code is escaped; the
                // connection values come from the stored record and the database name from
                // MainPage.veritabaniAdi.
                string link = "http://mobil.stockreports.example/api/DoraFonksiyon/StoklarRaporu/?tarih1=" + trh1 + 
                    "&tarih2=" + trh2 +
                    "&code=" + Uri.EscapeDataString(stokkodu) +
                    "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
                    "&databaseAdi=" + MainPage.veritabaniAdi +
                    "&user=" + liste.First().KullanicAdi +
                    "&sifre=" + liste.First().Sifre;

                string veriJson = await client.GetStringAsync(link);
                List<VeriModel> veriler = JsonConvert.DeserializeObject<List<VeriModel>>(veriJson);

                List<VeriModel> satirlar = new List<VeriModel>();
                foreach (VeriModel satir in veriler)
                {
                    // Replaces numeric document-type codes with readable labels in place, and a
                    // code with no match keeps its original text. The 0 case is a separate if, so
                    // its new label fails every later comparison and is kept.
                    if(satir.EvrakTip == "0") { satir.EvrakTip = "Depo Çıkış Fişi"; }
                    if (satir.EvrakTip == "1") { satir.EvrakTip = "Çıkış İrsaliyesi"; }
                    else if (satir.EvrakTip == "2") { satir.EvrakTip = "Depo Transfer Fişi"; }
                    else if (satir.EvrakTip == "3") { satir.EvrakTip = "Giriş Faturası"; }
                    else if (satir.EvrakTip == "4") { satir.EvrakTip = "Çıkış Faturası"; }
                    else if (satir.EvrakTip == "12") { satir.EvrakTip = "Depo Giriş Fişi"; }
                    else if (satir.EvrakTip == "13") { satir.EvrakTip = "Giriş İrsaliyesi"; }
                    else if (satir.EvrakTip == "15") { satir.EvrakTip = "Depolar Arası Satış Fişi"; }
                    else if (satir.EvrakTip == "17") { satir.EvrakTip = "Depolar Arası Nakliye Fişi"; }
                    satirlar.Add(satir);
                }
                // The overlay is hidden before the remaining-quantity request, so that second call
                // runs without it.
                UserDialogs.Instance.HideLoading();
                liste_stokayrintisi.ItemsSource = satirlar;

                if (stokkodu != "")
                {
                    // Second request for the same code; only the first returned element's
                    // KalanStok is shown, and an empty list makes First throw into the catch
                    // below.
                    string link1 = "http://mobil.stockreports.example/api/DoraFonksiyon/StokGetirDoraFull/?code=" + Uri.EscapeDataString(stokkodu) +
                    "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
                    "&databaseAdi=" + MainPage.veritabaniAdi +
                    "&user=" + liste.First().KullanicAdi +
                    "&sifre=" + liste.First().Sifre;

                    string veriJson1 = await client.GetStringAsync(link1);
                    List<VeriModel> veriler1 = JsonConvert.DeserializeObject<List<VeriModel>>(veriJson1);

                    LblKalan.Text = veriler1.First().KalanStok.ToString();
                }

            }
            catch (Exception ex)
            {
                // A failure in either request, in JSON parsing or in reading the stored record
                // ends here: the overlay is hidden and the exception message is shown.
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI", ex.Message, "Tamam");
            }

        }

        /// <summary>
        /// Limits the start picker to a range from a fixed earliest date up to tomorrow, selects
        /// today and sets trh1 to today in yyyy-MM-dd form.
        /// </summary>
        private void Tarih1()
        {
            DateTime yarin = DateTime.Now.AddDays(1);
            PickerTarihilk.MinimumDate = Convert.ToDateTime("2017-01-01");
            PickerTarihilk.MaximumDate = yarin;
            PickerTarihilk.Date = DateTime.Now;
            PickerTarihilk.Format = "dd/MM/yyyy";
            // The invariant-culture dd.MM.yyyy pattern gives dot separators, so the else branch
            // runs: dd.MM.yyyy becomes dd-MM-yyyy, is split into day, month and year, and is
            // reassembled as yyyy-MM-dd.
            string dateString = DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture).Split(' ')[0];
            string dateString2 = "";
            if (dateString.Contains("/"))
            {
                dateString2 = dateString.Replace("/", "-");
                string[] strr2 = dateString2.Split('-');

                trh1 = "2019-09-20";
            }
            else
            {
                dateString2 = dateString.Replace(".", "-");
                string[] strr2 = dateString2.Split('-');

                trh1 = strr2[2] + "-" + strr2[1] + "-" + strr2[0];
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
            string dateString = DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture).Split(' ')[0];
            string dateString2 = "";
            if (dateString.Contains("/"))
            {
                dateString2 = dateString.Replace("/", "-");
                string[] strr2 = dateString2.Split('-');

                trh2 = "2019-09-30";
            }
            else
            {
                dateString2 = dateString.Replace(".", "-");
                string[] strr2 = dateString2.Split('-');

                trh2 = strr2[2] + "-" + strr2[1] + "-" + strr2[0];
            }
            
        }

        private void PickerTarihilk_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Formatting as dd.MM.yyyy HH:mm:ss and swapping dots for dashes gives a 19-character
            // dd-MM-yyyy HH:mm:ss string; cutting the last 9 characters drops the space and time,
            // leaving dd-MM-yyyy.
            var data = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).Replace(".", "-");
            string[] strr = data.Substring(0, data.Length - 9).Split('.', '/', '-');

            // Reorders the day, month and year parts into yyyy-MM-dd, the same form Tarih1
            // produces.
            trh1 = strr[2] + "-" + strr[1] + "-" + strr[0];
        }

        private void PickerTarihSon_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Same conversion as the start picker, writing trh2.
            var data = e.NewDate.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).Replace(".", "-");
            string[] strr = data.Substring(0, data.Length - 9).Split('.', '/', '-');

            trh2 = strr[2] + "-" + strr[1] + "-" + strr[0];
        }

        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only views still on the default background are colored, so a view keeps the
                // color it was first given.
                if (viewCell.View.BackgroundColor == default(Color))
                {
                    viewCell.View.BackgroundColor = isRowEven ? Color.White : Color.Azure;
                }
            }
            // Toggled even when the cell has no view, so the alternation follows the order in
            // which cells appear.
            isRowEven = !isRowEven;
        }

        /// <summary>
        /// Blanks StokAdi and StokKodu on the stored record, fetched again by the first record's
        /// ID, and saves it; RaporGetir then asks for a stock to be chosen.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            var SilinecekRapor = await App.Database.IDileGetirAsync(liste.First().ID);
            SilinecekRapor.StokAdi = "";
            SilinecekRapor.StokKodu = "";
            await App.Database.KaydetAsync(SilinecekRapor);
        }
    }
}
