/*
 * Refreshes the locally stored account and stock tables from a web service. Each of two tap
 * handlers starts one download. It reads the connection settings from the first stored settings
 * row, requests JSON over HTTP, maps the rows into local records and replaces the stored table.
 * OnAppearing builds the date string that account records are stamped with, so it runs before
 * either tap can. Any exception shows an alert and hides the loading overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using RenraZo.MasterPage;
using RenraZo.Modull;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;

namespace RenraZo.VerileriGuncelle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VeriGucelle : ContentPage
    {
        /// <summary>
        /// Rows from the last account download, kept after cariekle finishes.
        /// </summary>
        public List<VeriModel> veriler;

        /// <summary>
        /// Rows from the last stock download, before duplicate stock codes are removed.
        /// </summary>
        public List<VeriModel> stklr;

        /// <summary>
        /// Date stamp written to each account record, set by Tarih in year-month-day order.
        /// </summary>
        public string suanki_tarih = "";

        public VeriGucelle()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sets suanki_tarih each time the page appears, so the stamp follows the current day.
            Tarih();
        }

        public async void cariekle()
        {

            try
            {
                // First() throws when no settings row is stored, and the catch block then shows
                // the alert.
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                var yenimi = await App.Database.VerileriGetirCariAsync();

                UserDialogs.Instance.ShowLoading("Cariler Güncelleniyor...", MaskType.Black);

                Uri adres = null;

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // The path, user name and password are escaped; the database name is appended
                // unescaped.
                adres = new Uri("http://mobil-api.example/api/DoraFonksiyon/CariListele/?deger=&veriTabaniYolu=" + Uri.EscapeDataString(liste.First().VeriTabaniYolu ?? "") + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + Uri.EscapeDataString(liste.First().KullanicAdi ?? "") + "&sifre=" + Uri.EscapeDataString(liste.First().Sifre ?? "") + "");
                
                string json = await client.GetStringAsync(adres);
                veriler = JsonConvert.DeserializeObject<List<VeriModel>>(json);
                // Old account rows are deleted only when some exist, and only after the download
                // and parse succeed, so a failed request leaves them in place.
                if (yenimi.Count != 0)
                {
                    await App.Database.SilCariAsync();
                }

                foreach (var item in veriler)
                {
                    CarilerKayit2 carii = new CarilerKayit2();
                    carii.CARIADI = item.CARIADI ?? "";
                    carii.CARIKODU = item.CARIKODU ?? "";
                    carii.CARITELEFON = item.CARITELEFON ?? "";
                    carii.BAKIYE = item.BAKIYE ?? "";
                    carii.CARISATISFIYATKODU = item.CARISATISFIYATKODU ?? "";
                    // Every record from one refresh gets the same date and a usage counter reset
                    // to 0.
                    carii.Tarih = suanki_tarih;
                    carii.sk_kullanilanlar = 0;
                    await App.Database.KaydetCariAsync(carii);
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception e)
            {
                await this.DisplayAlert("UYARI", "Servera ulaşamadı lütfen kontrol edin!", "TAMAM");
                UserDialogs.Instance.HideLoading();
            }

        }

        void Tarih()
        {
            // Takes the first whitespace-separated token of the culture's short date, which drops
            // any time part.
            var tarih = DateTime.Now.ToShortDateString().Split()[0];
            string yenitarih = "";

            if (tarih.Contains("/"))
            {
                yenitarih = tarih.Replace("/", "-");
                var sonBol = yenitarih.Split('-');

                // The slash form is replaced by an invariant format, for example 5 March 2024
                // gives "2024-03-5", with no zero padding on the day.
                suanki_tarih = DateTime.Now.ToString("yyyy-MM-d", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                yenitarih = tarih.Replace(".", "-");
                var sonBol = yenitarih.Split('-');

                // Assumes day.month.year order, so "25.03.2024" becomes "2024-03-25".
                suanki_tarih = sonBol[2] + "-" + sonBol[1] + "-" + sonBol[0];
            }
        }

        private void TapGestureRecognizer_Tapped_CariRapor(object sender, EventArgs e)
        {
            // Not awaited, so the tap returns at once and errors are handled inside cariekle.
            cariekle();
        }

        private void TapGestureRecognizer_Tapped_StokRapor(object sender, EventArgs e)
        {
            stokekle();
        }

        private async void stokekle()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Stoklar Günceleniyor...", MaskType.Black);

                Uri adres = null;

                HttpClient client = new HttpClient();


                // As in cariekle, a missing settings row throws and ends in the alert.
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();

                adres = new Uri("http://mobil-api.example/api/DoraFonksiyon/StokGetirDoraFullBirimFiyatiAlis/?code=&veriTabaniYolu=" + Uri.EscapeDataString(liste.First().VeriTabaniYolu ?? "") + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + Uri.EscapeDataString(liste.First().KullanicAdi ?? "") + "&sifre=" + Uri.EscapeDataString(liste.First().Sifre ?? "") + "");
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                
                string json = await client.GetStringAsync(adres);
                stklr = JsonConvert.DeserializeObject<List<VeriModel>>(json);


                List<StokVT2> yenistok = new List<StokVT2>();

                // The newest row of each stock is kept; the list goes back into date order before it is stored.
                var enyenistk = stklr.OrderBy(x => x.Tarihi).Reverse().ToList();

                
                foreach (var item in enyenistk)
                {
                    // Since the list runs newest first, the first row seen for a stock code wins
                    // and later rows with that code are skipped.
                    if (!yenistok.Select(x => x.StokKodu).Contains(item.StokKodu))
                    {
                        StokVT2 stoklar = new StokVT2();
                        stoklar.StokAdi = item.StokAdi ?? "";
                        stoklar.StokKodu = item.StokKodu ?? "";
                        stoklar.Birim = item.Birim ?? "";
                        stoklar.Vergi = item.Vergi;
                        stoklar.KalanStok = item.KalanStok ?? "";
                        stoklar.BirimFiyati = item.BirimFiyati ?? "";
                        stoklar.Barkodu = item.Barkodu ?? "";
                        stoklar.sk_kullanilanlar = 0;
                        stoklar.BirimFiyatiAlis = item.BirimFiyatiAlis;
                        
                        
                        yenistok.Add(stoklar);
                    }

                }
                // Restores oldest-first order among the kept rows.
                yenistok.Reverse();
                // Unlike the account refresh, the stock table is always cleared, and all new rows
                // are then saved in one call.
                await App.Database.SilStoklarAsync();
                await App.Database.KaydetStoklarAsync2(yenistok);

                UserDialogs.Instance.HideLoading();
                // Only a successful stock refresh opens the main master-detail page as a modal.
                await Navigation.PushModalAsync(new MasterDetail());

            }
            catch (Exception e)
            {
                // The same message is shown whether the request, the parse or a database call
                // failed.
                await this.DisplayAlert("UYARI", "Servera ulaşamadı lütfen kontrol edin!", "TAMAM");
                UserDialogs.Instance.HideLoading();
            }

        }
    }
}
