/*
 * Records a collection receipt for the customer held in the settings row. Odeme reuses the page by
 * overwriting the protected islem, evrakTip and cariTip fields in its constructor, so the same
 * flow posts a payment. The online-code check runs at construction and on every appearance, and
 * each appearance fills the customer fields from the settings row. Saving first asks the service
 * for a document number for the terminal's series, then posts the customer movement with that
 * number and the amount, date and note. Clearing, opening the customer list and going back to the
 * main menu all wipe the per-document fields of the settings row.
 */
using Acr.UserDialogs;
using RenraZo.Modull;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Finans
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tahsilat : ContentPage
    {
        public string sayfa_adi = "Tahsilat";

        // Tahsilat makbuzu (evrak tipi 1) alacaklandırır (CariTip=1); Odeme bunları değiştirir.
        protected string islem = "Tahsilat", evrakTip = "1", cariTip = "1";

        public string gelen_paket_adi = "";

        public Tahsilat(string paket)
        {
            InitializeComponent();

            // Kontrol runs here and again in OnAppearing, so the page's first showing sends the
            // check twice.
            Kontrol();

            gelen_paket_adi = paket;
            PickerTarih.Date = DateTime.Now;

            BtnListele.Clicked += BtnListele_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            BtnKaydet.Clicked += BtnKaydet_Clicked;
            BtnAnamenu.Clicked += BtnAnamenu_Clicked;
        }

        private async void Kontrol()
        {
            List<Ayar2> dbayarlar = await App.Database.VerileriGetirAsync();

            HttpClient hc = new HttpClient();
            hc.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

            //Kullanıcı yetki kontrolü YetkiKisimVeritabani
            string v = "http://panel.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + dbayarlar.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(dbayarlar.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.21") + "&databaseAdi=panel_db&user=panel_user&sifre=" + Sifrele.DBTencrypt("PANEL_DB_PASSWORD");
            var bar2 = await hc.GetStringAsync(v);
            var yonetimpanel = JsonConvert.DeserializeObject<List<YonetimPanel>>(bar2);

            foreach (var ayarlar in yonetimpanel)
            {
                // Any returned row whose code differs from the stored one ends the app. An empty
                // answer lets the page go on.
                if (ayarlar.OnlineKod != dbayarlar.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Kontrol();

            List<Ayar2> dbayarlar = await App.Database.VerileriGetirAsync();

            // A row marked "EkoMenu" clears both the form and the stored customer. Temizle also
            // resets sayfa_adi to "", so the next appearance shows the stored customer.
            if (dbayarlar.First().sayfa_adi == "EkoMenu")
            {
                Temizle();
            }
            else
            {
                EntryCariKodu.Text = dbayarlar.First().CariKodu;
                EntryCariAdi.Text = dbayarlar.First().CariAdi;
                EntryBakiye.Text = dbayarlar.First().CariBakiye;
            }
        }

        private void BtnAnamenu_Clicked(object sender, EventArgs e)
        {
            // Wipes the stored customer and stock choices, then returns to the root page.
            VeritabaniTemizle();
            Navigation.PopToRootAsync();
        }

        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            Temizle();
        }

        private void BtnListele_Clicked(object sender, EventArgs e)
        {
            // The stored choices are wiped first. Whatever the settings row holds when this page
            // reappears then fills the customer fields. Cariler receives the customer code typed
            // in the entry.
            VeritabaniTemizle();
            Navigation.PushAsync(new RenraZo.Ortak.Cariler(EntryCariKodu.Text));
        }

        private async void BtnKaydet_Clicked(object sender, EventArgs e)
        {
            List<Ayar2> dbayarlar = await App.Database.VerileriGetirAsync();

            // The customer is checked in the settings row, not in the entry fields. The amount
            // must only be non-empty here; a non-numeric amount fails later, at parsing.
            if (string.IsNullOrEmpty(dbayarlar.First().CariKodu) || string.IsNullOrEmpty(EntryTutar.Text))
            {
                await DisplayAlert("UYARI", "Lütfen Bilgileri Eksiksiz Giriniz", "TAMAM");
                return;
            }

            try
            {
                UserDialogs.Instance.ShowLoading(islem + " Kaydediliyor...", MaskType.Black);

                // The amount is parsed in the current culture and formatted in Turkish. For
                // example, 1234.5 becomes "1.234,50". It is escaped below so that its separators
                // survive the query.
                string meblag = string.Format(CultureInfo.GetCultureInfo("tr-TR"), "{0:N}", decimal.Parse(EntryTutar.Text));
                string tarih = PickerTarih.Date.ToString("yyyy-MM-dd");
                string seri = dbayarlar.First().TerminalSeri;
                string baglanti = "&veriTabaniYolu=" + dbayarlar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + dbayarlar.First().KullanicAdi + "&sifre=" + dbayarlar.First().Sifre;

                HttpClient hc = new HttpClient();
                hc.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                string evrakNoLink = "http://panel.example/api/DoraFonksiyon/CariHesapSonEvrakNo/?evrakTip=" + evrakTip + "&evraknoSeri=" + seri + baglanti;
                // The answer is a quoted number. The quotes become spaces, which Convert.ToInt32
                // accepts around the digits, and the result is used unchanged as EvrakNoSira.
                int evrakno = Convert.ToInt32((await hc.GetStringAsync(evrakNoLink)).Replace('"', ' '));

                // The customer code, amount and note are escaped, while the series, date and
                // connection values go in as they are. HareketGuid is left empty, and baglanti
                // follows directly after it.
                string kayitLink = "http://panel.example/api/DoraFonksiyon/CariHesapHareketleriKayit/?CariKod=" + Uri.EscapeDataString(dbayarlar.First().CariKodu) + "&Tarih=" + tarih + "&Evraktip=" + evrakTip + "&Meblag=" + Uri.EscapeDataString(meblag) + "&DovizKur=1&Aciklama=" + Uri.EscapeDataString(EntryAciklama.Text ?? "") + "&EvrakNoSeri=" + seri + "&EvrakNoSira=" + evrakno + "&CariCinsi=0&CariTip=" + cariTip + "&BelgeTarihi=" + tarih + "&ChaDCins=0&ChaKarsiDCinsi=0&Cha_Vergi1=0&Cha_Vergi2=0&Cha_Vergi3=0&Cha_Vergi4=0&NormalIade=0&HareketGuid=" + baglanti;
                await hc.GetStringAsync(kayitLink);

                UserDialogs.Instance.HideLoading();
                await DisplayAlert("UYARI", "Kaydedildi!", "TAMAM");
                // After success both the form and the stored customer are cleared, so the next
                // receipt starts blank.
                Temizle();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // Every failure (parsing, the number request or the save request) ends here with
                // the same message, and the form keeps its contents.
                await DisplayAlert("UYARI", "Hatalı Kayıt!", "TAMAM");
            }
        }

        private void Temizle()
        {
            VeritabaniTemizle();

            EntryCariKodu.Text = "";
            EntryCariAdi.Text = "";
            EntryBakiye.Text = "";
            EntryTutar.Text = "";
            EntryAciklama.Text = "";
            PickerTarih.Date = DateTime.Now;
        }

        /// <summary>
        /// Resets the per-document fields of the settings row: customer, stock, unit, price, staff,
        /// barcode, VAT and sayfa_adi. The login and connection fields are kept, and the row is
        /// re-read by ID before the update.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            List<Ayar2> dbayarlar = await App.Database.VerileriGetirAsync();
            Ayar2 dbduzenle = await App.Database.IDileGetirAsync(dbayarlar.First().ID);

            dbduzenle.CariAdi = "";
            dbduzenle.CariKodu = "";
            dbduzenle.CariBakiye = "";
            dbduzenle.CariTelefon = "";
            dbduzenle.StokAdi = "";
            dbduzenle.StokKodu = "";
            dbduzenle.Birim = "";
            dbduzenle.BirimFiyati = "";
            dbduzenle.SorM_Adi = "";
            dbduzenle.SorM_Kodu = "";
            dbduzenle.Personel_Adi = "";
            dbduzenle.Personel_Kodu = "";
            dbduzenle.Barkodu = "";
            dbduzenle.Vergi = 0;
            dbduzenle.sayfa_adi = "";

            await App.Database.KaydetAsync(dbduzenle);
        }
    }
}
