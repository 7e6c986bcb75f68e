/*
 * Depot picker. It downloads the depot list using the connection values in the settings row and
 * filters it by name as the user types. The tapped depot is stored in the settings row before the
 * page pops back. A static flag set before construction decides which pair of settings fields
 * receives the choice. Static fields also carry a first-depot choice to other pages. The list load
 * starts from the constructor without being awaited, so filtering before it completes works on an
 * empty list.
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
    public partial class Depos : ContentPage
    {
        public static string sayfa_adi = "Depos";
        public static string depoId = "";
        public static string depo_adi = "";
        /// <summary>Set by a caller that asks for its second depot (DepoAraSevk1: the depot the goods leave);
        /// the choice then goes to Ayar2.depoID2/depoAdi2 instead of Ayar2.depoID/depoAdi.</summary>
        public static bool ikinci_depo = false;

        public List<VeriModel> veriler = new List<VeriModel>();
        /// <summary>
        /// A per-instance copy of the static flag, taken at construction, so the choice applies
        /// only to this page.
        /// </summary>
        private bool ikinci = false;

        public Depos()
        {
            InitializeComponent();
            ikinci = ikinci_depo;
            // The static flag is reset right away, so the next Depos page opened without setting
            // it fills the first-depot fields.
            ikinci_depo = false;
            Gelen_Degerler();
            Arama_Yapma();
            BtnCik.Clicked += BtnCik_Clicked;
            BtnTum.Clicked += BtnTum_Clicked;
        }

        private void BtnTum_Clicked(object sender, EventArgs e)
        {
            // The list is cleared before the reload. The search text stays, but the reloaded list
            // is shown unfiltered until the text changes again.
            Liste_Depolar.ItemsSource = null;
            Gelen_Degerler();
        }

        private async void BtnCik_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void Arama_Yapma()
        {
            Depo_search.TextChanged += (s, e) => FilterItem(Depo_search.Text);
            Depo_search.SearchButtonPressed += (s, e) => FilterItem(Depo_search.Text);
        }

        private void FilterItem(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                Liste_Depolar.ItemsSource = veriler;
            }
            else
            {
                // Case-insensitive substring match on dep_adi. For example, the filter "ANA"
                // matches "Ana Depo". Depots without a name never match a non-empty filter.
                Liste_Depolar.ItemsSource = veriler.Where(x => x.dep_adi != null && x.dep_adi.ToLower().Contains(filter.ToLower())).ToList();
            }
        }

        private async void Liste_Depolar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            VeriModel tiklanan = e.Item as VeriModel;
            List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
            Ayar2 ayarlar = await App.Database.IDileGetirAsync(ayar.First().ID);
            if (ikinci)
            {
                ayarlar.depoID2 = tiklanan.dep_no;
                ayarlar.depoAdi2 = tiklanan.dep_adi ?? "";
            }
            else
            {
                ayarlar.depoID = tiklanan.dep_no;
                ayarlar.depoAdi = tiklanan.dep_adi ?? "";
                // Only a first-depot pick is also published in the static fields; a second-depot
                // pick leaves them as they were.
                depoId = tiklanan.dep_no.ToString();
                depo_adi = tiklanan.dep_adi ?? "";
            }
            // The row is saved before the pop, so the settings row already holds the choice when
            // this page is gone.
            await App.Database.KaydetAsync(ayarlar);
            await Navigation.PopAsync();
        }

        private async void Gelen_Degerler()
        {
            try
            {
                List<Ayar2> ayar = await App.Database.VerileriGetirAsync();
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string url = "http://mobil.example/api/DoraFonksiyon/DepoListesi/?veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                string content = await client.GetStringAsync(url);
                // A JSON body of null becomes an empty list, so the filter never works on null.
                veriler = JsonConvert.DeserializeObject<List<VeriModel>>(content) ?? new List<VeriModel>();
                Liste_Depolar.ItemsSource = veriler;
            }
            catch (Exception ex)
            {
                // Every failure in the load (network, HTTP status or JSON) is only shown as an
                // alert, and the list keeps its previous contents.
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
    }
}
