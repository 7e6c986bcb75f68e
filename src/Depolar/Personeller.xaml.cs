/*
 * Staff picker. It downloads the staff list using the connection values in the settings row and
 * filters it by full name as the user types. The tapped person's name and representative code are
 * stored in the settings row, and the name is also stored in a static field, before the page pops.
 * The load starts from the constructor without being awaited and is repeated by the show-all
 * button.
 */
using RenraZo.Modull;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Depolar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Personeller : ContentPage
    {
        public static string sayfa_adi = "Personeller";
        public static string personel_adi = "";

        public List<Urunler> veriler = new List<Urunler>();

        public Personeller()
        {
            InitializeComponent();
            Gelen_Degerler();
            Arama_Yapma();
            BtnCik.Clicked += BtnCik_Clicked;
            BtnTum.Clicked += BtnTum_Clicked;
        }

        private void BtnTum_Clicked(object sender, EventArgs e)
        {
            Liste_Personeller.ItemsSource = null;
            Gelen_Degerler();
        }

        private async void BtnCik_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void Arama_Yapma()
        {
            Personel_search.TextChanged += (s, e) => FilterItem(Personel_search.Text);
            Personel_search.SearchButtonPressed += (s, e) => FilterItem(Personel_search.Text);
        }

        private void FilterItem(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                Liste_Personeller.ItemsSource = veriler;
            }
            else
            {
                // The match runs against first name and surname joined by a space, so a filter can
                // span both. For example, "x y" matches first name "X" and surname "Y". A missing
                // part counts as an empty string.
                Liste_Personeller.ItemsSource = veriler.Where(x => ((x.PersonelAdi ?? "") + " " + (x.PersonelSoyadi ?? "")).ToLower().Contains(filter.ToLower())).ToList();
            }
        }

        private async void Liste_Personeller_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Urunler tiklanan = e.Item as Urunler;
            // Trim drops the joining space when a part is missing. A surname alone gives just the
            // surname, and neither part gives an empty string.
            string ad = ((tiklanan.PersonelAdi ?? "") + " " + (tiklanan.PersonelSoyadi ?? "")).Trim();
            List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
            Ayar2 ayarlar = await App.Database.IDileGetirAsync(ayar.First().ID);
            // The row is re-read by ID and updated in place. A missing representative code is
            // stored as an empty string.
            ayarlar.Personel_Adi = ad;
            ayarlar.Personel_Kodu = tiklanan.TemsilciKodu ?? "";
            await App.Database.KaydetAsync(ayarlar);
            personel_adi = ad;
            await Navigation.PopAsync();
        }

        private async void Gelen_Degerler()
        {
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string url = "http://mobil.example/api/DoraFonksiyon/CariPersoneller/?veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                string content = await client.GetStringAsync(url);
                // A JSON body of null becomes an empty list, so filtering never meets null.
                veriler = JsonConvert.DeserializeObject<List<Urunler>>(content) ?? new List<Urunler>();
                Liste_Personeller.ItemsSource = veriler;
            }
            catch (Exception ex)
            {
                // Any failure in the load only raises an alert, and the previous list stays.
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
    }
}
