/*
 * Loads a retail stock list from a web API, shows it in a searchable list, and on a tap copies the
 * chosen item's fields into static members before popping back. The constructor starts loading
 * without awaiting it, so the list and the veriler field stay empty until the request returns.
 * Filtering reads veriler and tolerates it being null. The static fields keep the last tapped
 * item's values after this page closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RenraZo.Modull;
using RenraZo.Tekstil.AlinanSiparisTekstil;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace RenraZo.Tekstil.Stoktekstil
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PerakendeStoklar : ContentPage
    {

        public static object barkod_kodu=0;
        public static string stok_adi = "";
        public static string stok_kodu = "";
        public static string birim = "";
        public static string gelen_sayfa_adi = "";
        public static string sayfa_ad = "StokPerakende";

        public static string gelen_arama_degeri = "";
        public static string birim_fiyat = "";
        public List<VeriModel> veriler;
        public static int vergii = 0;

        public PerakendeStoklar()
        {
            InitializeComponent();
            // Not awaited, so the page appears before the request finishes.
            Stoklar_Listesi();
            Arama_Yapma();
            BtnCik.Clicked += BtnCik_Clicked;
        }
        private async void BtnCik_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed(); 
        }
        private void Arama_Yapma()
        {
            Stok_search.TextChanged += (s, e) => { FilterItem(Stok_search.Text); };
            Stok_search.SearchButtonPressed += (s, e) => { FilterItem(Stok_search.Text); };
        }
        private void FilterItem(string filter)
        {
            Listeye_gelen_Stok.BeginRefresh();
            // An empty or whitespace filter restores the full list, which is still null if loading
            // has not finished.
            if (string.IsNullOrWhiteSpace(filter))
                Listeye_gelen_Stok.ItemsSource = veriler;
            else
                Listeye_gelen_Stok.ItemsSource = veriler?.Where(x => x.StokAdi != null && x.StokAdi.ToLower().Contains(filter.ToLower()));
            Listeye_gelen_Stok.EndRefresh();
        }
        private async void Stoklar_Listesi()
        {
            var liste = await App.Database.VerileriGetirAsync();
            // Coalesced so the static holds an empty string instead of null.
            gelen_sayfa_adi = TekstilUrunEkle.sayfa_adiii ?? "";
                using (HttpClient istemci = new HttpClient { DefaultRequestHeaders = { { "User-Agent", "Mozilla" } } })
                {
                    try
                    {
                        // Only the first local record supplies the query values, and each value is
                        // URI-escaped with null sent as empty. An empty table makes First throw
                        // inside the try.
                        var sonuc = await istemci.GetStringAsync($"http://mobil.service.example/api/DoraFonksiyon/PerakendeUrunListesi/?stokKodu=&veriTabaniYolu={Uri.EscapeDataString(liste.First().VeriTabaniYolu ?? "")}&databaseAdi=MikroDB_V16_MYSTOK&user={Uri.EscapeDataString(liste.First().KullanicAdi ?? "")}&sifre={Uri.EscapeDataString(liste.First().Sifre ?? "")}");
                        veriler = JsonConvert.DeserializeObject<List<VeriModel>>(sonuc);
                        Listeye_gelen_Stok.ItemsSource = veriler;
                    }
                    catch (Exception ex)
                    {
                        // Network, parsing or missing-record failures only raise an alert, and the
                        // list stays empty.
                        await DisplayAlert("UYARI", ex.Message, "TAMAM");
                    }
                }
        

        }
        public async Task BackButtonPressed()
        {
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                // Pushes the main menu modally instead of popping, so this page stays beneath it
                // on the stack.
                await Navigation.PushModalAsync(new NavigationPage(new RenraZo.AnaMenuu()));
            }
        }
        private async void Listeye_gelen_Stok_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            VeriModel stok = e.Item as VeriModel;
            vergii = stok.Vergi;
            birim_fiyat = stok.BirimFiyati;
            barkod_kodu = stok.BarkodNo;
            stok_adi = stok.StokAdi;
            stok_kodu = stok.StokKodu;
            birim = stok.Birim;
            // Replaces the raw code: 1 gives 0, 2 gives 1, 3 gives 8, 4 gives 18, and any other
            // value, such as 0 or 5, gives 26.
            vergii = stok.Vergi == 1 ? 0 : stok.Vergi == 2 ? 1 : stok.Vergi == 3 ? 8 : stok.Vergi == 4 ? 18 : 26;
            // A missing price or barcode falls back to zero, so these statics are not left null.
            if (birim_fiyat == null)
            {
                birim_fiyat = "0";
            }
            if (barkod_kodu == null)
            {
                barkod_kodu = 0;
            }
            // All statics are set before the pop, so they already hold the tapped item's values
            // when the previous page returns.
            await Navigation.PopAsync();

        }
    }
}
