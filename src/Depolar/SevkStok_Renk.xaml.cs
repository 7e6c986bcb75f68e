/*
 * Loads the colour-and-size stock lines of the order whose series and number sit in static fields
 * of PlanliSts1, sorted by stock code. The user can filter the lines by name and pick one. The
 * pick goes back only through static fields (code, name and formatted unit price) before the page
 * pops; nothing is written to the settings row. The list loads from the constructor, and again
 * from the show-all button, which also clears the search text.
 */
using RenraZo.Modull;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Depolar
{
    /// <summary>
    /// Picks a textile stock, with its colour and size, among the lines of the received order opened
    /// on PlanliSts1 (textile planned sale).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SevkStok_Renk : ContentPage
    {
        public static string sayfa_adi = "SevkStok_Renk";
        public static string gelen_arama_degeri = "";
        public static string stok_kodu = "";
        public static string stok_adi = "";
        public static string birim_fiyat = "";

        public List<SprModell> veriler = new List<SprModell>();

        public SevkStok_Renk(string deger)
        {
            InitializeComponent();
            gelen_arama_degeri = deger;
            Stoklar_Listesi();
            Arama_Yapma();
            BtnCik.Clicked += BtnCik_Clicked;
            BtnTum.Clicked += BtnTum_Clicked;
        }

        private void BtnTum_Clicked(object sender, EventArgs e)
        {
            // If the box held text, clearing it fires TextChanged, which shows the current list at
            // once. The reload then replaces that list.
            Stok_search.Text = "";
            Stoklar_Listesi();
        }

        private async void BtnCik_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void Arama_Yapma()
        {
            Stok_search.TextChanged += (s, e) => FilterItem(Stok_search.Text);
            Stok_search.SearchButtonPressed += (s, e) => FilterItem(Stok_search.Text);
        }

        private void FilterItem(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                Listeye_gelen_Stok.ItemsSource = veriler;
            }
            else
            {
                Listeye_gelen_Stok.ItemsSource = veriler.Where(x => x.STOKADI != null && x.STOKADI.ToLower().Contains(filter.ToLower())).ToList();
            }
        }

        private async void Stoklar_Listesi()
        {
            try
            {
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                // tip and cins are fixed at "0". The order series and number are read from
                // PlanliSts1's static fields, so they must be set before this page opens.
                string tip = "0";
                string cins = "0";
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string url = "http://service.example/api/PritevioFonksiyon/SK_StokListesiRenkBeden/?tip=" + tip + "&cins=" + cins + "&evrakseri=" + Tekstil.PlanliSts.PlanliSts1.evrakSeri + "&evraksira=" + Tekstil.PlanliSts.PlanliSts1.evrakNo + "&veriTabaniYolu=" +
                    liste.First().VeriTabaniYolu + "&databaseAdi=" + "MikroDB_V16_MYSTOK" + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
                string response = await client.GetStringAsync(url);
                // A JSON body of null becomes an empty list. The lines are ordered by STOKKOD, and
                // null codes sort first.
                veriler = (JsonConvert.DeserializeObject<List<SprModell>>(response) ?? new List<SprModell>()).OrderBy(x => x.STOKKOD).ToList();
                Listeye_gelen_Stok.ItemsSource = veriler;
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }

        async void Listeye_gelen_Stok_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SprModell secilen = e.Item as SprModell;
            double fiyat = 0;
            // The price is parsed with the invariant culture, so "12.5" reads as 12.5. An
            // unparsable value leaves fiyat at 0, because TryParse writes 0 on failure.
            double.TryParse(secilen.BIRIMFIYAT ?? "0", NumberStyles.Any, CultureInfo.InvariantCulture, out fiyat);

            stok_kodu = secilen.STOKKOD ?? "";
            stok_adi = secilen.STOKADI ?? "";
            // {0:N} formats in the current culture with two decimals. For example, 1234.5 gives
            // "1,234.50" in an English culture and "1.234,50" in a Turkish one.
            birim_fiyat = string.Format("{0:N}", fiyat);
            await Navigation.PopAsync();
        }
    }
}
