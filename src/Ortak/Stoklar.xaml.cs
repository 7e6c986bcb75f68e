/*
 * Shows the locally stored stock list, filters it by name as the user types, and hands a tapped
 * stock back by saving its fields into the first settings row and into static fields before
 * closing the page. The favourite button and the show-all button call the remote API with the
 * stored connection details: the list query fetches the current favourites, and the add/remove
 * call sends the stock code with a true or false flag. The close button reloads the full local
 * list, replacing whatever the favourites call had shown.
 */
using RenraZo.Modull;
using Newtonsoft.Json;
using Rg.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Ortak
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Stoklar : ContentPage
    {
        /// <summary>
        /// Static, so these values belong to the class rather than to one page instance and stay
        /// set after the page is popped.
        /// </summary>
        public static object barkod_kodu =0;
        public static string stok_adi = "StokSecme";
        public static string stok_kodu = "";
        public static string birim = "";
        public static string gelen_sayfa_adi = "";
        public static string sayfa_ad = "";
        public static string gelen_arama_degeri = "";
        public static string birim_fiyat = "";
        public static int vergii = 0;
        public List<VeriModel> veriler;
        List<StokVT2> skkulanilanlar_list = new List<StokVT2>();
        List<StokVT2> skkulanilanlar_liste2 = new List<StokVT2>();
        /// <summary>
        /// The search value is only stored; the list is loaded and the search handlers are wired
        /// before the button handlers.
        /// </summary>
        public Stoklar(string deger)
        {
            InitializeComponent();

            gelen_arama_degeri = deger;
            Stoklar_Listesi();
            Arama_Yapma();

            BtnCik.Clicked += BtnCik_Clicked;
            BtnTumunuGetir.Clicked += BtnTumunuGetir_Clicked;
        }
        /// <summary>
        /// Toggles a stock in the server-side favourites. The whole favourite list is fetched first
        /// so the code can tell add from remove: an empty list or a missing code sends durum=true,
        /// while a code already present asks for confirmation and then sends durum=false.
        /// </summary>
        async void ButtonSkEkle_Clicked(object sender, EventArgs e)
        {
            var buton = (Button)sender;
            // The stock code reaches the handler through the button's CommandParameter, so each
            // row's button must bind it.
            string stk_kodu = buton.CommandParameter.ToString();
            try
            {
                // Only the first settings row is used for the server path, user and password; an
                // empty table makes First throw, and the catch shows that message.
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                var url = "http://mobil.example/api/DoraFonksiyon/SKKulanilanStoklar/?code=1&veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                var response = await client.GetStringAsync(url);

                skkulanilanlar_liste2.Clear();
                skkulanilanlar_liste2 = JsonConvert.DeserializeObject<List<StokVT2>>(response);

                if (skkulanilanlar_liste2.Count == 0)
                {

                    var url2 = "http://mobil.example/api/DoraFonksiyon/SKKulanilanStoklarCikarma/?code=" + stk_kodu + "&durum=true&veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                    await client.GetStringAsync(url2);
                    await DisplayAlert("UYARI", "Sık kullanılanlara eklendi!", "TAMAM");

                }
                else
                {
                    List<string> adlar = new List<string>();

                    // Codes are compared exactly, so "AB1" and "ab1" count as different stocks.
                    foreach (StokVT2 stok in skkulanilanlar_liste2)
                    {
                        adlar.Add(stok.StokKodu);
                    }

                    if (adlar.Contains(stk_kodu))
                    {
                        // Answering HAYIR leaves the favourite unchanged and shows nothing
                        // further.
                        if (await DisplayAlert("UYARI", "Sık kullanılanlara daha önce eklediniz!! Çıkarmak İstiyorsunuz", "EVET", "HAYIR"))
                        {
                            var url3 = "http://mobil.example/api/DoraFonksiyon/SKKulanilanStoklarCikarma/?code=" + stk_kodu + "&durum=false&veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                            await client.GetStringAsync(url3);
                            await DisplayAlert("UYARI", "Sık kullanılanlardan Çıkarıldı", "Tamam");
                        }
                    }
                    else
                    {

                        var url2 = "http://mobil.example/api/DoraFonksiyon/SKKulanilanStoklarCikarma/?code=" + stk_kodu + "&durum=true&veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                        await client.GetStringAsync(url2);
                        await DisplayAlert("UYARI", "Sık kullanılanlara eklendi!", "TAMAM");
                    }
                }
            }
            catch (Exception ex)
            {

                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// Replaces the list contents with the server favourites; the search box still filters the
        /// local table, not this list.
        /// </summary>
        private async void BtnTumunuGetir_Clicked(object sender, EventArgs e)
        {
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                var url = "http://mobil.example/api/DoraFonksiyon/SKKulanilanStoklar/?code=1&veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                var response = await client.GetStringAsync(url);

                skkulanilanlar_list.Clear();
                skkulanilanlar_list = JsonConvert.DeserializeObject<List<StokVT2>>(response);
                // Clearing ItemsSource first makes the list rebind even if the new list has equal
                // contents.
                Listeye_gelen_Stok.ItemsSource = null;

                Listeye_gelen_Stok.ItemsSource = skkulanilanlar_list;
                
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        private void BtnCik_Clicked(object sender, EventArgs e)
        {
            Stoklar_Listesi();
        }
        /// <summary>
        /// Both typing and the search key run the same filter, so each keystroke re-reads the local
        /// stock table.
        /// </summary>
        private void Arama_Yapma()
        {
            Stok_search.TextChanged += (s, e) => FilterItem(Stok_search.Text);
            Stok_search.SearchButtonPressed += (s, e) => FilterItem(Stok_search.Text);
        }

        /// <summary>
        /// An empty or whitespace filter shows every stock; otherwise the match is a
        /// case-insensitive substring of StokAdi, e.g. "vid" matches "Vida M8", and rows with a
        /// null StokAdi are dropped.
        /// </summary>
        private async void FilterItem(string filter)
        {
            List<StokVT2> liste = await App.Database.VerileriGetirStoklarAsync();

                Listeye_gelen_Stok.ItemsSource = liste;
                Listeye_gelen_Stok.BeginRefresh();
                if (string.IsNullOrWhiteSpace(filter))
                {
                    Listeye_gelen_Stok.ItemsSource = liste;
                }
                else
                {
                    Listeye_gelen_Stok.ItemsSource = liste.Where(x => x.StokAdi != null && x.StokAdi.ToLower().Contains(filter.ToLower()));
                }
                Listeye_gelen_Stok.EndRefresh();
        }
        /// <summary>
        /// An empty local table still binds the empty list, after telling the user to refresh data
        /// from the side menu.
        /// </summary>
        private async void Stoklar_Listesi()
        {
            try
            {
                List<StokVT2> liste = await App.Database.VerileriGetirStoklarAsync();

                if (liste.Count==0)
                {
                    await DisplayAlert("UYARI", "Lütfen sol menüden verilerinizi güncelleyin!", "TAMAM");
                }
                Listeye_gelen_Stok.ItemsSource = liste;
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// On EVET the whole navigation stack is popped back to the root page, not just this page.
        /// </summary>
        public async Task BackButtonPressed()
        {
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Copies the tapped stock into the first settings row, turning null text fields into empty
        /// strings, and saves it before closing the page.
        /// </summary>
        async void Listeye_gelen_Stok_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var verimodel = e.Item as StokVT2;

            List<Ayar2> getir = await App.Database.VerileriGetirAsync();
            // The row is read again by ID so the saved object is the stored record rather than the
            // list item.
            Ayar2 guncellenecek = await App.Database.IDileGetirAsync(getir.First().ID);
            guncellenecek.BirimFiyati = verimodel.BirimFiyati == null ? "" : verimodel.BirimFiyati;
            guncellenecek.StokAdi = verimodel.StokAdi == null ? "" : verimodel.StokAdi;
            guncellenecek.StokKodu = verimodel.StokKodu == null ? "" : verimodel.StokKodu;
            guncellenecek.Birim = verimodel.Birim.ToString() == null ? "" : verimodel.Birim.ToString();
            guncellenecek.Vergi = verimodel.Vergi;
            guncellenecek.Barkodu = verimodel.Barkodu == null ? "" : verimodel.Barkodu;
            await App.Database.KaydetAsync(guncellenecek);
            // Maps the stock's Vergi code to vergii: 1 gives 0, 2 gives 1, 3 gives 8, 4 gives 18,
            // and any other value gives 26.
            vergii = verimodel.Vergi == 1 ? 0 : verimodel.Vergi == 2 ? 1 : verimodel.Vergi == 3 ? 8 : verimodel.Vergi == 4 ? 18 : 26;
            if (birim_fiyat == null)
            {
                birim_fiyat = "0";
            }
            // gelen_sayfa_adi is cleared just before the page is popped.
            gelen_sayfa_adi = "";
            await Navigation.PopAsync();
        }
    }
}
