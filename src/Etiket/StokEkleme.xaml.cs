/*
 * Builds a list of stock labels (name, code, barcode and number of copies) and sends one print
 * request per copy to an HTTP service. The current stock is kept in static fields (stokkodu,
 * stokadi, barkodu) next to the static list stok_bilgileri, so all of it outlives a single page
 * instance. Each time the page appears, Gelendegerler takes the stock name and code from the first
 * settings record and fetches its barcode. Completing Entry_kodu runs the same lookup on the typed
 * text. Btn_Ekle copies the current fields into the list. Printing, or confirming exit, clears the
 * list and calls VeritabaniTemizle to blank the stock and related fields of the settings record.
 */
using RenraZo.DataBase;
using RenraZo.Modull;
using RenraZo.Ortak;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Etiket
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StokEkleme : ContentPage
    {
        public StokEkleme()
        {
            InitializeComponent();

         
            // Entry_kodu gets focus at the end so a stock code can be typed as soon as the page
            // opens.
            BtnRafEtiket.Clicked +=BtnRafEtiket_Clicked;
            Btn_BarkodYazdir.Clicked+=Btn_BarkodYazdir_Clicked;
            Btn_Cikis.Clicked+=Btn_Cikis_Clicked;
            Btn_Ekle.Clicked+=Btn_Ekle_Clicked;
            Btn_Stok_Sec.Clicked+=Btn_Stok_Sec_Clicked;
            Btn_temizle.Clicked+=Btn_temizle_Clicked;
            Entry_kodu.Focus();
        }
        /// <summary>
        /// The list and the three strings are static, so items added earlier are still listed when
        /// a new StokEkleme is created, until printing, exit or deletion removes them.
        /// </summary>
        public static List<StokVT2> stok_bilgileri = new List<StokVT2>();
        public static string stokkodu = "";
        public static string stokadi = "";
        public static String barkodu = "";
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Gelendegerler();

        }
        /// <summary>
        /// Runs on every appearance and is async void, so nothing awaits it. With an empty settings
        /// list, FirstOrDefault returns null and the resulting exception is swallowed by the outer
        /// catch.
        /// </summary>
        private async void Gelendegerler()
        {

            Liste_stoklar.ItemsSource = stok_bilgileri;
            try
            {
                var ayar = await App.Database.VerileriGetirAsync();
                
                stokadi = ayar.FirstOrDefault().StokAdi == null ? "":ayar.FirstOrDefault().StokAdi;
                stokkodu = ayar.FirstOrDefault().StokKodu == null ? "" : ayar.FirstOrDefault().StokKodu;
                // The entry shows the stock name, but the lookup below sends stokkodu.
                Entry_kodu.Text = stokadi;



                try
                {
                    // With no stored stock name, no request is made and the rebinding at the end
                    // is skipped; the list was already bound at the start of the method.
                    if (Entry_kodu.Text == ""|| Entry_kodu.Text == null)
                    {
                        return;
                    }
                    HttpClient httpClient = new HttpClient();
                    httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    // Only the stock code is URL-escaped; the other settings values are
                    // concatenated as they are.
                    string url = "http://service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Uri.EscapeDataString(stokkodu) + "&veriTabaniYolu=" + ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + ayar.First().KullanicAdi + "&sifre=" + ayar.First().Sifre;
                    var content = await httpClient.GetStringAsync(url);
                    VeriModel veri = Newtonsoft.Json.JsonConvert.DeserializeObject<VeriModel>(content);
                    Entry_Miktar.Text = "";


                    if (veri != null)
                    {
                        // Only the barcode is taken from the reply; name and code stay as read
                        // from the settings record.
                        barkodu = veri.STOKBARKODNO;
                    }
                    else
                    {
                        await DisplayAlert("UYARI!", "Bu ürüne ait barkod bulunmamaktadır.", "TAMAM");
                    }

                }
                catch (Exception ex)
                {
                    // Network, HTTP and JSON errors all show the same no-barcode message as a null
                    // reply.
                    await DisplayAlert("UYARI!", "Bu ürüne ait barkod bulunmamaktadır.", "TAMAM");
                }
                // Setting null first makes the ListView redisplay, because a List<T> raises no
                // change notifications.
                Liste_stoklar.ItemsSource = null;
                Liste_stoklar.ItemsSource = stok_bilgileri;
            }
            catch
            {

            }

        }
        private void Btn_temizle_Clicked(object sender, EventArgs e)
        {

            Entry_kodu.Text = "";
            Entry_Miktar.Text = "";
            stokkodu = "";
            barkodu = "";
            stokadi = "";
            VeritabaniTemizle();
        }

        private void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Ortak.Stoklar(""));
        }

        private async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
          

            // A stock counts as selected only after a lookup has set barkodu.
            if (barkodu == "" || Entry_kodu.Text == "")
            {

                await DisplayAlert("UYARI!", "Bu ürüne ait barkod bulunamadı!", "TAMAM");
                return;
            }
            // Any integer is accepted. "0" or "-2" adds a row whose print loop runs zero times.
            if (!int.TryParse(Entry_Miktar.Text, out int adet))
            {
               
                await DisplayAlert("UYARI!", "Lütfen basılacak barkod adetini giriniz!", "TAMAM");
                return;
            }
            StokVT2 stok = new StokVT2();
          
                stok.Barkodu = barkodu;
                stok.StokAdi = stokadi;
                stok.StokKodu = stokkodu;
                stok.Miktar = adet;

               
                  
                    // Duplicates are allowed: adding the same stock twice gives two rows, each
                    // printed for its own count.
                    stok_bilgileri.Add(stok);

               
              




             Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stok_bilgileri;
            // The current stock is cleared, so the next add needs a new lookup.
            Entry_Miktar.Text = "";
            Entry_kodu.Text = "";
            stokkodu = "";
            stokadi = "";
            barkodu = "";
           
            
        }

        /// <summary>
        /// On confirmation it empties the list and blanks the settings record before going back to
        /// the root page. VeritabaniTemizle is not awaited, so the pop can start before the save
        /// finishes.
        /// </summary>
        public async Task BackButtonPressed()
        {
            var answer = await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR");
            if (answer)
            {
                stok_bilgileri.Clear();
                Liste_stoklar.ItemsSource = null;
                VeritabaniTemizle();
                await this.Navigation.PopToRootAsync();
            }
        }

        private async void Btn_Cikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        /// <summary>
        /// Sends one GET per copy. For rows with Miktar 3 and 2, five requests go out in sequence.
        /// </summary>
        private async void Btn_BarkodYazdir_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Barkodlar Yazdırılıyor...", Acr.UserDialogs.MaskType.Clear);
            var Liste = await App.Database.VerileriGetirAsync();
         
            try
            {
                for (int j = 0; j < stok_bilgileri.Count; j++)
                {
                    for (int k = 0; k < stok_bilgileri[j].Miktar; k++)
                    {
                        Random rnd = new Random();
                        // The ID is random in 1–999, so two labels can get the same ID.
                        int etiketAdi = rnd.Next(1, 1000);
                        HttpClient httpClient = new HttpClient();
                        httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        // The settings field YaziciIP is sent as YaziciYolu, and YaziciAdi is sent
                        // empty.
                        string url = "http://service.example/api/DoraFonksiyon/Etiketyazdirma/?ID="+ etiketAdi +"&StokAdi=" + Uri.EscapeDataString(stok_bilgileri[j].StokAdi ?? "") + "&StokKodu="+ Uri.EscapeDataString(stok_bilgileri[j].StokKodu ?? "") +"&BarkodDegeri=" + Uri.EscapeDataString(stok_bilgileri[j].Barkodu ?? "") + "&YaziciAdi=&YaziciYolu="+ Liste.First().YaziciIP + "&veriTabaniYolu=" + Liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + Liste.First().KullanicAdi + "&sifre=" + Liste.First().Sifre;
                        await httpClient.GetStringAsync(url);

                    }
                }
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                stok_bilgileri.Clear();
                Liste_stoklar.ItemsSource = null;
                Liste_stoklar.ItemsSource = stok_bilgileri;
                VeritabaniTemizle();
            }
            catch 
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI!", "Hata oluştu Yazıcı İp yazıldığından emin olun!", "TAMAM");
            }

        }

        private void BtnRafEtiket_Clicked(object sender, EventArgs e)
        {
          
        }

        private async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only "Sil" removes the row; "Silme" and "Kapat" just close the sheet.
            string action = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme", "Sil");
            if (action == "Sil")
            {
                // The ListView is bound directly to stok_bilgileri, so the item's global index is
                // its index in the list.
                int index = Liste_stoklar.TemplatedItems.GetGlobalIndexOfItem(e.Item);
                stok_bilgileri.RemoveAt(index);
                Liste_stoklar.ItemsSource = null;
                Liste_stoklar.ItemsSource = stok_bilgileri;
                return;
            }
        }

        /// <summary>
        /// Looks up the typed text. On success the entry is replaced by the stock name, and all
        /// three static fields are set from the reply.
        /// </summary>
        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {
          
            try
            {
                var Ayar = await App.Database.VerileriGetirAsync();

                HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string url = "http://service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text ?? "") + "&veriTabaniYolu=" + Ayar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + Ayar.First().KullanicAdi + "&sifre=" + Ayar.First().Sifre;
                var content = await httpClient.GetStringAsync(url);
                VeriModel veri = Newtonsoft.Json.JsonConvert.DeserializeObject<VeriModel>(content);
                Entry_Miktar.Text = "";


                // A null reply changes nothing and shows no message; only exceptions show "Ürün
                // Bulunamadı".
                if (veri != null)
                {
                    Entry_kodu.Text = veri.STOKISMI;
                    stokadi = veri.STOKISMI;
                    barkodu = veri.STOKBARKODNO;
                    stokkodu = veri.STOKKODU;
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", "Ürün Bulunamadı", "TAMAM");
            }
            
        }
        /// <summary>
        /// Resets the on-screen and static stock fields, then blanks the customer, stock, unit,
        /// personnel, barcode and page fields of the first settings record and zeroes Vergi. The
        /// connection fields used to build request URLs are not touched.
        /// </summary>
        private async void VeritabaniTemizle()
        {

            Entry_kodu.Text = "";
            Entry_Miktar.Text = "";
            stokkodu = "";
            barkodu = "";
            stokadi = "";

            var Ayar = await App.Database.VerileriGetirAsync();
            // The record is read again by the ID of the first row, and that object is changed and
            // saved back.
            var AyarSorgula = await App.Database.IDileGetirAsync(Ayar.First().ID);

            AyarSorgula.CariAdi = "";
            AyarSorgula.CariKodu = "";
            AyarSorgula.CariBakiye = "";
            AyarSorgula.CariTelefon = "";

            AyarSorgula.StokAdi = "";
            AyarSorgula.StokKodu = "";
            AyarSorgula.Birim = "";
            AyarSorgula.BirimFiyati = "";

            AyarSorgula.SorM_Adi = "";
            AyarSorgula.SorM_Kodu = "";

            AyarSorgula.Personel_Adi = "";
            AyarSorgula.Personel_Kodu = "";

            AyarSorgula.Barkodu = "";

            AyarSorgula.sayfa_adi = "";

            AyarSorgula.Vergi = 0;
          
            await App.Database.KaydetAsync(AyarSorgula);
        }

        
    }
}
