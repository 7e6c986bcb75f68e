/*
 * Shows the movements of one stock, either the incoming or the outgoing ones as chosen by the
 * caller, in a list with alternating row colours. Each appearance starts the online-code check and
 * the movement load together, without either waiting for the other. Movements come from the stock
 * report endpoint with empty date bounds and the escaped stock code, and are filtered by Tip on
 * the device.
 */
using Acr.UserDialogs;
using RenraZo.Modull;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.FiyatGor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StokAyrintisi : ContentPage
    {
        /// <summary>
        /// Flips on every cell appearance, so the colours follow the order in which cells appear,
        /// not the row index.
        /// </summary>
        bool isRowEven;
        public string gelen_stok_kodu = "";
        public string gelen_tip = "";

        /// <param name="baslik">"Giriş" or "Çıkış": the page title.</param>
        /// <param name="tip">"0" incoming, "1" outgoing movements.</param>
        public StokAyrintisi(string baslik, string stokKodu, string tip)
        {
            InitializeComponent();
            Title = baslik;
            gelen_stok_kodu = stokKodu;
            gelen_tip = tip;
        }

        private async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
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

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Kontrol();
            HareketleriGetir();
        }

        private async void HareketleriGetir()
        {
            try
            {
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();

                // The list is cleared before loading, so a failed load leaves it empty instead of
                // showing stale rows.
                liste_hareketler.ItemsSource = null;

                UserDialogs.Instance.ShowLoading("Stok Hareketleri Getiriliyor...", MaskType.Gradient);
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string link = "http://mobil.stockreports.example/api/DoraFonksiyon/StoklarRaporu/?tarih1=&tarih2=" +
                    "&code=" + Uri.EscapeDataString(gelen_stok_kodu ?? "") +
                    "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
                    "&databaseAdi=" + MainPage.veritabaniAdi +
                    "&user=" + liste.First().KullanicAdi +
                    "&sifre=" + liste.First().Sifre;

                string veriJson = await client.GetStringAsync(link);
                // The report answers every movement of the stock: a transfer (Tip 2) is both an entry and an exit.
                List<VeriModel> veriler = JsonConvert.DeserializeObject<List<VeriModel>>(veriJson).Where(x => x.Tip.ToString() == gelen_tip || x.Tip == 2).ToList();

                UserDialogs.Instance.HideLoading();
                liste_hareketler.ItemsSource = veriler;
            }
            catch
            {
                // Any failure only hides the loading dialog, and the list stays empty.
                UserDialogs.Instance.HideLoading();
            }
        }

        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only a view without a background colour is coloured, so a view that already has
                // one keeps it if it appears again.
                if (viewCell.View.BackgroundColor == default(Color))
                {
                    viewCell.View.BackgroundColor = isRowEven ? Color.White : Color.Azure;
                }
            }
            // The flag flips even when the cell has no view, so that cell still takes a place in
            // the alternation.
            isRowEven = !isRowEven;
        }
    }
}
