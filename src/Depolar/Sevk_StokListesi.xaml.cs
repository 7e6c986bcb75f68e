/*
 * Lists the stock lines of the order opened by the calling page; which order is decided by
 * inspecting the navigation stack. A pick stores the stock code, name, formatted unit price and
 * the stock's VAT code in the settings row and in static fields, then pops. The list loads on the
 * first OnAppearing rather than in the constructor, by which time the page has been pushed and the
 * stack can be inspected. The show-all button reloads the list. Filtering works on the downloaded
 * list in memory.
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
    /// Picks a stock among the lines of the open order of the page that opened it: the received order
    /// of PlanliSatis1 (planned sale) or the given order of PlanliMalKabul1 (planned goods receipt).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sevk_StokListesi : ContentPage
    {
        public static string sayfa_adi = "Sevk_StokListesi";
        public static string gelen_arama_degeri = "";
        public static string stok_kodu = "";
        public static string stok_adi = "";

        public List<SprModell> veriler = new List<SprModell>();
        /// <summary>
        /// Guards the load so that returning to this page does not download the list again.
        /// </summary>
        private bool yuklendi = false;

        public Sevk_StokListesi(string deger)
        {
            InitializeComponent();
            gelen_arama_degeri = deger;
            Arama_Yapma();
            BtnCik.Clicked += BtnCik_Clicked;
            BtnTum.Clicked += BtnTum_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!yuklendi)
            {
                yuklendi = true;
                Stoklar_Listesi();
            }
        }

        private void BtnTum_Clicked(object sender, EventArgs e)
        {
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
                // The open order belongs to the page below this one: a planned goods receipt lists a
                // given order (tip 1), a planned sale a received order (tip 0).
                bool malKabul = Navigation.NavigationStack.Any(p => p is SatinAlma.PlanliMalKabul.PlanliMalKabul3);
                string tip = malKabul ? "1" : "0";
                string cins = "0";
                // The series and number come from static fields of the first page of each flow, so
                // they have to be set before this list opens.
                string evrakSeri = malKabul ? SatinAlma.PlanliMalKabul.PlanliMalKabul1.evrakSeri : Satis.PlanliSatis.PlanliSatis1.evrakSeri;
                string evrakNo = malKabul ? SatinAlma.PlanliMalKabul.PlanliMalKabul1.evrakNo : Satis.PlanliSatis.PlanliSatis1.evrakNo;

                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string url = "http://mobil.example/api/DoraFonksiyon/SK_StokListesi/?tip=" + tip + "&cins=" + cins + "&evrakseri=" + evrakSeri + "&evraksira=" + evrakNo + "&veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                string content = await client.GetStringAsync(url);
                // A JSON body of null becomes an empty list. The lines are sorted by STOKKOD, with
                // null codes first.
                veriler = (JsonConvert.DeserializeObject<List<SprModell>>(content) ?? new List<SprModell>()).OrderBy(x => x.STOKKOD).ToList();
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
            // The price is parsed with the invariant culture. An unparsable or missing price
            // becomes 0, which is formatted as "0.00" in the current culture.
            double.TryParse(secilen.BIRIMFIYAT ?? "0", NumberStyles.Any, CultureInfo.InvariantCulture, out fiyat);

            List<Ayar2> getir = await App.Database.VerileriGetirAsync();
            // The row is re-read by ID so that the update keeps every field this handler does not
            // set.
            Ayar2 guncellenecek = await App.Database.IDileGetirAsync(getir.First().ID);
            guncellenecek.StokKodu = secilen.STOKKOD ?? "";
            guncellenecek.StokAdi = secilen.STOKADI ?? "";
            guncellenecek.BirimFiyati = string.Format("{0:N}", fiyat);
            // The stock's VAT code, for the VAT that the line page sums.
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string vergi = await client.GetStringAsync("http://mobil.example/api/DoraFonksiyon/ToptanVergi/?stokKodu=" + secilen.STOKKOD + "&veriTabaniYolu=" + getir.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + getir.First().KullanicAdi + "&sifre=" + getir.First().Sifre);
            // The body is a quoted number such as "\"18\"". Turning the quotes into spaces and
            // trimming leaves "18" for int.Parse.
            guncellenecek.Vergi = int.Parse(vergi.Replace('"', ' ').Trim());
            // The row is saved before the static fields are set and the page pops, so the settings
            // row already holds the stock when this page is gone.
            await App.Database.KaydetAsync(guncellenecek);

            stok_kodu = secilen.STOKKOD ?? "";
            stok_adi = secilen.STOKADI ?? "";
            await Navigation.PopAsync();
        }
    }
}
