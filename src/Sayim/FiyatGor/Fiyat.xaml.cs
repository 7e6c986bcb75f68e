/*
 * Looks up a stock item on a remote HTTP API from a barcode or code, fills the form with its
 * barcode, name, balance, code and unit, then asks the API for its unit price and a per-depot
 * stock list. Connection values come from the first record of App.Database.VerileriGetirAsync,
 * which is also shared state between pages: OnAppearing loads a stock selection stored there, and
 * VeritabaniTemizle blanks it. A lookup starts on appearing, from the Sorgula button, from the
 * barcode entry's Completed event or from a camera scan. An empty lookup result offers to open the
 * stock creation page with the entered value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;
using RenraZo.Modull;
using RenraZo.QRServis;
using System.Net.Http;
using Newtonsoft.Json;
using Acr.UserDialogs;
using RenraZo.StokEkleme;
using RenraZo.Ortak;
using RenraZo.FiyatGor;
using System.Linq.Expressions;

namespace RenraZo.Sayim.FiyatGor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Fiyat : ContentPage
    {
        public static string text_arama_degeri = "";
        public string sayfa_adi = "FiyatGor";
        /// <summary>
        /// Holds the constructor argument; BtnListe_Clicked blanks it.
        /// </summary>
        public string gelen_sayfa_adi = "";
        public string barkod_degeri = "";


        public Fiyat(String ad)
        {
            InitializeComponent();
            EntryBarkod.Focus();
            gelen_sayfa_adi = ad;
            BtnCikis.Clicked += BtnCikis_Clicked;
            BtnSorgula.Clicked += BtnSorgula_Clicked;
            BtnListe.Clicked += BtnListe_Clicked;
            BtnTemizleee.Clicked += BtnTemizleee_Clicked;

        }
        /// <summary>
        /// Runs each time the page is shown and needs at least one settings record, since First
        /// throws on an empty list. If sayfa_adi is "EkoMenu" the form is cleared, if StokAdi is
        /// empty nothing is loaded, and otherwise the stored StokKodu is looked up.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            EntryBarkod.Focus();
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();

            if (liste.First().sayfa_adi == "EkoMenu")
            {
                Temizle();
                return;
            }
            if (liste.First().StokAdi == "") { return; }
            Stok_Sorgulama(liste.First().StokKodu);
            // Stok_Sorgulama returns at its first await, so this stored barcode shows first and
            // the API's STOKBARKODNO replaces it when the response arrives.
            EntryBarkod.Text = liste.First().Barkodu;


        }

        /// <summary>
        /// Clears only the entries; the depot list and the stored settings record keep their
        /// values.
        /// </summary>
        private void Temizle()
        {
            EntryBarkod.Text = "";
            EntryadetFiyat.Text = "";
            EntryBarkodTur.Text = "";
            Entrymiktr.Text = "";
            EntryStokAd.Text = "";
            EntryStokKodu.Text = "";
            EntryadetFiyat.Text = "";
            EntryBarkod.Focus();


        }

        /// <summary>
        /// Unlike Temizle, this also blanks the stored selection and empties the depot list.
        /// </summary>
        private void BtnTemizleee_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            EntryBarkod.Text = "";
            EntryadetFiyat.Text = "";
            EntryBarkodTur.Text = "";
            Entrymiktr.Text = "";
            EntryStokAd.Text = "";
            EntryStokKodu.Text = "";
            Liste_stoklar.ItemsSource = null;
            EntryBarkod.Focus();


        }



        /// <summary>
        /// The stored selection is blanked before opening the list page, which gets the current
        /// stock code.
        /// </summary>
        private void BtnListe_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Ortak.Stoklar(EntryStokKodu.Text));
        }

        private async void BtnSorgula_Clicked(object sender, EventArgs e)
        {

            if (string.IsNullOrEmpty(EntryBarkod.Text))
            {
                await DisplayAlert("Uyarı", "Lütfen Barkod Numarası Girin!", "ÇIKIŞ");
                return;
            }



            Stok_Sorgulama(EntryBarkod.Text);

            // Runs while the lookup started above is still waiting for the API, so it shows the
            // stored barcode until the response overwrites the entry.
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            EntryBarkod.Text = liste.First().Barkodu;
        }


        private async void BtnCikis_Clicked(object sender, EventArgs e)
        {

            await BackButtonPressed();

        }
        public async Task BackButtonPressed()
        {
            // The stored selection is blanked only when the user confirms with EVET.
            bool Sonuc = await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR");
            if (Sonuc == true)
            {
                VeritabaniTemizle();
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Percent-escapes a value for a query string; null becomes empty, and "A B&amp;C" becomes
        /// "A%20B%26C".
        /// </summary>
        private static string Kodla(string deger)
        {
            return Uri.EscapeDataString(deger ?? "");
        }

        /// <summary>
        /// async void, so callers continue at its first await and do not see its exceptions. Its
        /// catch block reports them itself.
        /// </summary>
        public async void Stok_Sorgulama(String gelen)
        {
            UserDialogs.Instance.ShowLoading("Stok Bilgisi Getiriliyor...", MaskType.Gradient);
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // gelen goes out as the code parameter, together with the database path, user name
                // and password of the first settings record and MainPage.veritabaniAdi.
                var url = $"http://mobil.stokservis.example/api/DoraFonksiyon/Getir/?code={Kodla(gelen)}&veriTabaniYolu={Kodla(liste.First().VeriTabaniYolu)}&databaseAdi={Kodla(MainPage.veritabaniAdi)}&user={Kodla(liste.First().KullanicAdi)}&sifre={Kodla(liste.First().Sifre)}";
                string data = await client.GetStringAsync(url);
                VeriModel veri = JsonConvert.DeserializeObject<VeriModel>(data);

                // A null result, as when the body is the JSON literal null, counts as not found
                // and leads to the stock creation prompt.
                if (veri != null)
                {
                    EntryBarkod.Text = veri.STOKBARKODNO;
                    EntryStokAd.Text = veri.STOKISMI;
                    Entrymiktr.Text = veri.STOKBAKIYE.ToString();
                    EntryStokKodu.Text = veri.STOKKODU;
                    EntryBarkodTur.Text = veri.STOKBIRIM1AD;


                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    // The price query uses the stock code returned above, not the user's input.
                    var fiyatUrl = "http://mobil.stokservis.example/api/DoraFonksiyon/StokAdetFiyati/?stokKodu=" + Kodla(EntryStokKodu.Text) + "&veriTabaniYolu=" + Kodla(liste.First().VeriTabaniYolu) + "&databaseAdi=" + Kodla(MainPage.veritabaniAdi) + "&user=" + Kodla(liste.First().KullanicAdi) + "&sifre=" + Kodla(liste.First().Sifre);
                    string fiyatData = await client.GetStringAsync(fiyatUrl);
                    // The body is a JSON string. Its quotes become spaces, which decimal.Parse
                    // accepts as surrounding white space.
                    String fiyat = fiyatData.Replace('"', ' ');

                    // Parsed with Turkish separators, so a body of "12,5" gives 12.5. It is shown
                    // in the current culture's N format.
                    EntryadetFiyat.Text = string.Format("{0:N}",decimal.Parse(fiyat, new CultureInfo("tr-TR")));
                    // Not awaited; the loading dialog closes before the depot list arrives.
                    KalanStokGetirmeDepo();
                    UserDialogs.Instance.HideLoading();
                }
                else
                {
                    EntryBarkod.Text = gelen;
                    UserDialogs.Instance.HideLoading();
                    await StokEklemeKisim();
                }
            }
            catch (Exception ex)
            {
                // HTTP, JSON and price-parse failures all land here. The typed value is restored
                // and the exception message is shown.
                EntryBarkod.Text = gelen;
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }

        }
        public async Task StokEklemeKisim()
        {
            // The new-stock page receives whatever EntryBarkod holds, which the not-found branch
            // sets to the searched value.
            bool Sonuc = await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR");
            if (Sonuc == true)
            {
                await Navigation.PushAsync(new StokEkleme.StokEkle1(EntryBarkod.Text));
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                var scanner = DependencyService.Get<IQrScanningService>();
                var result = await scanner.ScanAsync();
                // A null result ends the scan without a lookup.
                if (result != null)
                {
                    Stok_Sorgulama(result);
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }

        }
        /// <summary>
        /// Fills Liste_stoklar with one VeriModel per API row. It reads EntryStokKodu, so it must
        /// run after the lookup has set it. Any error is ignored and the list keeps its previous
        /// contents.
        /// </summary>
        private async void KalanStokGetirmeDepo()
        {
            try
            {
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://mobil.stokservis.example/api/DoraFonksiyon/DepolardakiStok2Yeni/?stokkodu=" + Kodla(EntryStokKodu.Text) + "&veriTabaniYolu=" + Kodla(liste.First().VeriTabaniYolu) + "&databaseAdi=" + Kodla(MainPage.veritabaniAdi) + "&user=" + Kodla(liste.First().KullanicAdi) + "&sifre=" + Kodla(liste.First().Sifre) + "";
                string data = await client.GetStringAsync(url);
                List<VeriModel> veri = JsonConvert.DeserializeObject<List<VeriModel>>(data);
                Liste_stoklar.ItemsSource = veri;
            }
            catch
            {
            }
        }

        private async void TapGestureRecognizer_Tapped_Cikis(object sender, EventArgs e)
        {
            // Needs a loaded stock code. girismi "1" opens the detail page in Çıkış mode.
            if (EntryStokKodu.Text == "" || EntryStokKodu.Text == null) { await DisplayAlert("Uyarı", "Lütfen Stok Seçiniz!", "TAMAM"); return; }
            String girismi = "1";
            String baslik = "Çıkış";
            await Navigation.PushAsync(new StokAyrintisi(baslik, EntryStokKodu.Text, girismi));
        }

        private async void TapGestureRecognizer_Tapped_giris(object sender, EventArgs e)
        {
            // Same check as above; girismi "0" opens the detail page in Giriş mode.
            if (EntryStokKodu.Text == "" || EntryStokKodu.Text == null) { await DisplayAlert("Uyarı", "Lütfen Stok Seçiniz!", "TAMAM"); return; }
            String girismi = "0";
            String baslik = "Giriş";
            await Navigation.PushAsync(new StokAyrintisi(baslik, EntryStokKodu.Text, girismi));
        }

        private async void EntryBarkod_Completed(object sender, EventArgs e)
        {
            try
            {
                // Stok_Sorgulama reports its own errors, so this catch sees only exceptions thrown
                // before that method's first await.
                Stok_Sorgulama(EntryBarkod.Text);
                EntryBarkod.Focus();

            }
            catch (Exception)
            {
                await DisplayAlert("Uyarı", "Ürün Bulunamadı!", "TAMAM");
                EntryBarkod.Focus();
            }
        }

        /// <summary>
        /// Reloads the first settings record by its ID and blanks every selection field, including
        /// sayfa_adi, so the next OnAppearing loads nothing. Connection fields such as path, user
        /// and password are kept.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            Ayar2 ayar2 = await App.Database.IDileGetirAsync(liste.First().ID);

            ayar2.CariAdi = "";
            ayar2.CariKodu = "";
            ayar2.CariBakiye = "";
            ayar2.CariTelefon = "";
            ayar2.StokAdi = "";
            ayar2.StokKodu = "";
            ayar2.Birim = "";
            ayar2.BirimFiyati = "";
            ayar2.SorM_Adi = "";
            ayar2.SorM_Kodu = "";
            ayar2.Personel_Adi = "";
            ayar2.Personel_Kodu = "";
            ayar2.Barkodu = "";
            ayar2.sayfa_adi ="";
            // Vergi is numeric, so it is reset to 0 instead of an empty string.
            ayar2.Vergi = 0;
            await App.Database.KaydetAsync(ayar2);
        }
    }
}
