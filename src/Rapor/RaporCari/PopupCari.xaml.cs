/*
 * Shows a popup with the lines and a total for the document clicked in a report. Each time the
 * page appears, it reads the saved settings from the local database and makes two web API calls.
 * Both calls send the clicked document's type and number plus the stored connection values. The
 * first reply fills liste_popup and the second fills LblKalan. Any failure shows an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using RenraZo.Modull;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace RenraZo.Rapor.RaporCari
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCari : Rg.Plugins.Popup.Pages.PopupPage
    {
        [Obsolete]
        public PopupCari ()
		{
			InitializeComponent();
            BtnKapat.Clicked += BtnKapat_Clicked;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so reopening the popup reloads both lists.
            GelenVeriler();
        }

        [Obsolete]
        private async void BtnKapat_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync();
        }

        private static string Kodla(object deger)
        {
            // Null becomes an empty parameter instead of an exception. Escaping stops characters
            // such as & or spaces from splitting the query string.
            return Uri.EscapeDataString(Convert.ToString(deger) ?? "");
        }

        private async void GelenVeriler()
        {
            try
            {
                // First() throws if no settings are saved; the catch below turns that into an
                // alert.
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                {
                    HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    string path = "http://mobil.example/api/DoraFonksiyon/CarilerRaporuPopup2Yeni/?tip=" + Kodla(Cari1.tiklanan_EvrakTip) + "&EvrakSira=" + Kodla(Cari1.tiklanan_evrak_no) + "&veriTabaniYolu=" + Kodla(liste.First().VeriTabaniYolu) + "&databaseAdi=" + Kodla(MainPage.veritabaniAdi) + "&user=" + Kodla(liste.First().KullanicAdi) + "&sifre=" + Kodla(liste.First().Sifre);
                    string veriJson = await client.GetStringAsync(path);
                    var veriler = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VeriModel>>(veriJson);
                    // If this request fails, the total request is never made.
                    liste_popup.ItemsSource = veriler;
                    #region Toplam
                    string path2 = "http://mobil.example/api/DoraFonksiyon/CarilerRaporuPopupToplam/?tip=" + Kodla(Cari1.tiklanan_EvrakTip) + "&EvrakSira=" + Kodla(Cari1.tiklanan_evrak_no) + "&veriTabaniYolu=" + Kodla(liste.First().VeriTabaniYolu) + "&databaseAdi=" + Kodla(MainPage.veritabaniAdi) + "&user=" + Kodla(liste.First().KullanicAdi) + "&sifre=" + Kodla(liste.First().Sifre);
                    string toplamJson = await client.GetStringAsync(path2);
                    // The reply is a JSON string literal, so "\"150\"" becomes 150 without quotes.
                    var toplam = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(toplamJson);
                    LblKalan.Text = toplam;
                    #endregion
                }
            }
            catch (Exception e)
            {
                await DisplayAlert("UYARI", e.Message, "TAMAM");
            }
        }
	}
}
