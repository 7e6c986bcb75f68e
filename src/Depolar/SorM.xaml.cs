/*
 * Loads a list of items from a web API and lets the user pick one into the stored settings record.
 * Gelen_Degerler reads the first stored Ayar2 record for connection values, fetches JSON,
 * deserializes it into SprModell items and binds them to the list view. Tapping an item writes its
 * name and code into that same record, saves it and closes the page.
 */
using RenraZo.Modull;

using Newtonsoft.Json;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Depolar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SorM : ContentPage
    {
        public static string sayfa_adi = "SorM";
        public static string gelen_sayfa_adi = "";
        public static string SorM_adi = "";
        public static string sor_kod = "";

        public SorM()
        {
            InitializeComponent();
            // This is an async void call, so the page shows before the list arrives and fills in
            // when the request finishes.
            Gelen_Degerler();
            BtnCik.Clicked += BtnCik_Clicked;
            BtnTum.Clicked += BtnTum_Clicked;
        }

        public static ArrayList gelen_veriler = new ArrayList();

        private void BtnTum_Clicked(object sender, EventArgs e)
        {
            // Clears the list so it stays empty until the reload binds new results.
            Liste_SorM.ItemsSource = null;
            Gelen_Degerler();
        }

        private void BtnCik_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void Liste_SorM_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SprModell tiklanan = e.Item as SprModell;
            List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
            // First throws if no settings record is stored, so at least one must exist.
            Ayar2 ayarlar = await App.Database.IDileGetirAsync(ayar.First().ID);
            ayarlar.SorM_Adi = tiklanan.som_isim;
            ayarlar.SorM_Kodu = tiklanan.som_kod;
            await App.Database.KaydetAsync(ayarlar);
            await Navigation.PopAsync();
        }

        private static string Kodla(string deger)
        {
            // A null value becomes an empty string, so every query parameter is still sent.
            return Uri.EscapeDataString(deger ?? "");
        }

        private async void Gelen_Degerler()
        {
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                // This is always empty, so the isim parameter is sent with no value.
                string isim = "";
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string url = "http://mobil.example/api/DoraFonksiyon/SmListesi/?isim=" + Kodla(isim) + "&veriTabaniYolu=" + Kodla(ayar.First().VeriTabaniYolu) + "&databaseAdi=" + Kodla(MainPage.veritabaniAdi) + "&user=" + Kodla(ayar.First().KullanicAdi) + "&sifre=" + Kodla(ayar.First().Sifre) + "";
                string content = await client.GetStringAsync(url);
                List<SprModell> listem = JsonConvert.DeserializeObject<List<SprModell>>(content);
                Liste_SorM.ItemsSource = listem;
            }
            catch (Exception ex)
            {
                // Any failure while loading, such as no settings record, an HTTP error or bad
                // JSON, leaves the current list as it was.
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
    }
}
