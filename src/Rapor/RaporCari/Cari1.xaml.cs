/*
 * Lists one customer's documents. The selected customer is read from the settings row, the
 * server's document list for that customer code is fetched and bound to the list, and tapping a
 * row stores its type and number in static fields before PopupCari opens and reads them. Each
 * appearance also runs the session check, which ends the process when the server's online code
 * differs from the stored one. Clearing blanks the stored customer, so the next appearance shows
 * an empty entry.
 */
using Acr.UserDialogs;
using RenraZo.Modull;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Rapor.RaporCari
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cari1 : ContentPage
    {
        /// <summary>
        /// Flips on every appearing cell to alternate the row colours. It is never reset, so a
        /// reloaded list may start on either colour.
        /// </summary>
        bool isRowEven;

        // The tapped document, read by PopupCari (tip and EvrakSira of its server calls).
        public static string tiklanan_EvrakTip = "";
        public static string tiklanan_evrak_no = "";

        public Cari1()
        {
            InitializeComponent();
            BtnGetir.Clicked += BtnGetir_Clicked;
            BtnCari.Clicked += BtnCari_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
        }

        private void BtnGetir_Clicked(object sender, EventArgs e)
        {
            EvraklariGetir();
        }

        void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            EntryCari.Text = "";
            liste_evraklar.ItemsSource = null;
        }

        private void BtnCari_Clicked(object sender, EventArgs e)
        {
            // Opened with an empty argument. OnAppearing runs again when this page returns to the
            // top and reloads CariAdi from the settings row.
            Navigation.PushAsync(new Ortak.Cariler(""));
        }

        /// <summary>
        /// Fetches the user's permission rows and compares each row's OnlineKod with the stored
        /// one. An empty reply passes without action. Callers start it without awaiting, so the
        /// page keeps loading while it runs.
        /// </summary>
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
                // The first mismatching row shows the alert, and after it is dismissed the process
                // is killed at once, so no later row or page code runs.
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
            Kontrol();
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            // The ?? keeps the entry non-null when the stored CariAdi is null.
            EntryCari.Text = liste.First().CariAdi ?? "";
        }

        private async void EvraklariGetir()
        {
            try
            {
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                string carikodu = liste.First().CariKodu ?? "";

                // A null or empty code stops here, before any loading dialog or request.
                if (carikodu == "")
                {
                    await DisplayAlert("UYARI", "Lütfen Cari Seçiniz!", "Tamam");
                    return;
                }

                // Emptying the list first keeps the previous customer's documents from showing
                // while loading or after a failed request.
                liste_evraklar.ItemsSource = null;

                UserDialogs.Instance.ShowLoading("Cari Raporu Getiriliyor...", MaskType.Gradient);
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // Only the customer code is escaped. The connection values are added as stored.
                string link = "http://mobil.example/api/DoraFonksiyon/CariEvrakListesi/?carikodu=" + Uri.EscapeDataString(carikodu) +
                    "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
                    "&databaseAdi=" + MainPage.veritabaniAdi +
                    "&user=" + liste.First().KullanicAdi +
                    "&sifre=" + liste.First().Sifre;

                string veriJson = await client.GetStringAsync(link);
                List<VeriModel> veriler = JsonConvert.DeserializeObject<List<VeriModel>>(veriJson);

                // The loading dialog is hidden on success and in the catch block, so a network or
                // JSON failure leaves the list empty and shows only the exception message.
                UserDialogs.Instance.HideLoading();
                liste_evraklar.ItemsSource = veriler;
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI", ex.Message, "Tamam");
            }
        }

        [Obsolete]
        private async void Liste_evraklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast relies on the list's items being the VeriModel rows bound by
            // EvraklariGetir.
            VeriModel evrak = (VeriModel)e.Item;
            tiklanan_EvrakTip = evrak.EvrakTip;
            tiklanan_evrak_no = evrak.EvrakSira;
            await Navigation.PushPopupAsync(new PopupCari());
        }

        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // A view that already has a non-default colour is left unchanged, yet isRowEven
                // still flips for it.
                if (viewCell.View.BackgroundColor == default(Color))
                {
                    viewCell.View.BackgroundColor = isRowEven ? Color.White : Color.Azure;
                }
            }
            isRowEven = !isRowEven;
        }

        private async void VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            // Only CariAdi and CariKodu are cleared. Every other field of the reloaded row is
            // saved back unchanged.
            var SilinecekRapor = await App.Database.IDileGetirAsync(liste.First().ID);
            SilinecekRapor.CariAdi = "";
            SilinecekRapor.CariKodu = "";
            await App.Database.KaydetAsync(SilinecekRapor);
        }
    }
}
