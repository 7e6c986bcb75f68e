/*
 * Shows the stored account records in a list, filters them by name as the user types, and lets the
 * user toggle a favorites flag on each record. Tapping a record copies its code, name, phone and
 * balance into the first settings row, then closes the page. The constructor loads the list once
 * and attaches the search handlers. Each filter call reloads the full list from App.Database.
 */
using RenraZo.Modull;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Ortak
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cariler : ContentPage
    {
        public static string cari_bakiye = "";
        public static string cari_kodu = "";
        public static string cari_adi = "";
        public static string cari_telefon = "";

        public static string sayfa_adi = "Cariler";
        public static string gelen_sayfa_adi = "";

        public static string gelen_arama_degeri = "";
        public static ArrayList gelen_veriler = new ArrayList();
        public List<VeriModel> veriler;
        private async void ButtonSkEkle_Clicked(object sender, EventArgs e)
        {

            // The button's CommandParameter carries the record ID as text, and Convert.ToInt32
            // throws if that text is not numeric.
            String cari_id = ((Xamarin.Forms.Button)sender).CommandParameter.ToString();

            CarilerKayit2 deger = await App.Database.IDileCariGetirAsync(Convert.ToInt32(cari_id));
            // sk_kullanilanlar works as a 0/1 flag: 0 becomes 1 and is saved at once, while any
            // other value is reset to 0 only if the user answers yes.
            if (deger.sk_kullanilanlar == 0)
            {

                deger.sk_kullanilanlar = 1;
                await App.Database.KaydetCariAsync(deger);

                await DisplayAlert("UYARI", "Sık kullanılanlara eklendi", "Tamam");
            }
            else
            {

                bool cevap = await DisplayAlert("UYARI", "Sık kullanılanlara daha önce eklediniz!! Çıkarmak İstiyorsunuz", "EVET", "HAYIR");

                if (cevap)
                {
                    deger.sk_kullanilanlar = 0;
                    await App.Database.KaydetCariAsync(deger);

                    await DisplayAlert("UYARI", "Sık kullanılanlardan Çıkarıldı", "Tamam");
                }
            }
        }
        public Cariler(string deger)
        {
            InitializeComponent();
            // This is a static field, so each new page overwrites the value shared by every
            // Cariler instance.
            gelen_arama_degeri = deger;
            // GetVeriler is async void and is not awaited, so InitSearch runs before the list has
            // finished loading.
            GetVeriler();
            InitSearch();
        }

        private async void Liste_bilgi_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            CarilerKayit2 verimodel = e.Item as CarilerKayit2;



            List<Ayar2> degerler = await App.Database.VerileriGetirAsync();
            // Takes the ID of the first settings row and fetches that row again by ID; First
            // throws if there are no settings rows.
            Ayar2 ayar = await App.Database.IDileGetirAsync(degerler.First().ID);

            ayar.CariKodu = verimodel.CARIKODU;
            ayar.CariAdi = verimodel.CARIADI;
            ayar.CariTelefon = verimodel.CARITELEFON;
            ayar.CariBakiye = verimodel.BAKIYE;

            await App.Database.KaydetAsync(ayar);


            gelen_sayfa_adi = "";

            // The page closes only after the selection has been saved.
            await Navigation.PopAsync();
        }
        void InitSearch()
        {
            Sb_search.TextChanged += (s, e) =>
            {
                // Typing and pressing the search button run the same filter, so every keystroke
                // queries the database again.
                FilterItem(Sb_search.Text);
            };
            Sb_search.SearchButtonPressed += (s, e) =>
            {

                FilterItem(Sb_search.Text);
            };
        }
        private async void FilterItem(string filter)
        {

            List<CarilerKayit2> liste = await App.Database.VerileriGetirCariAsync();
            liste_bilgi.ItemsSource = liste;
            liste_bilgi.BeginRefresh();
            if (string.IsNullOrWhiteSpace(filter))
            {
                liste_bilgi.ItemsSource = liste;
            }
            else
            {
                // Matches a case-insensitive substring of the name only; for example, the filter
                // "ah" keeps "Ahmet" but not a record whose code alone contains "ah".
                liste_bilgi.ItemsSource = liste.Where(x => x.CARIADI.ToLower().Contains(filter.ToLower()));
            }
            liste_bilgi.EndRefresh();
        }
        private async void GetVeriler()
        {
            try
            {
                List<CarilerKayit2> cariler = await App.Database.VerileriGetirCariAsync();
                liste_bilgi.ItemsSource = cariler;
                // An empty table leaves the list blank and asks the user to refresh the data from
                // the side menu.
                if (cariler.Count == 0)
                {
                    await DisplayAlert("UYARI", "Lütfen sol menüden verilerinizi güncelleyin!", "TAMAM");
                }

            }
            catch (Exception e)
            {
                // A load failure shows its message in an alert instead of ending the page.
                await DisplayAlert("UYARI", e.Message, "TAMAM");
            }

        }
    }
}
