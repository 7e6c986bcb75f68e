/*
 * Collects a barcode, stock code, stock name, unit, tax choice and price, and sends them as
 * query-string parameters to a web API that adds a stock item. The constructor stores the code
 * passed in and wires the three buttons. Each time the page appears it prefills the barcode and
 * stock code entries, sets picker defaults and starts a session check. That check ends the process
 * if the server reports a different online code than the one stored locally. The picker handlers
 * keep the unit and tax selections in fields that the save handler reads when it builds the
 * request.
 */
using Rg.Plugins.Popup.Extensions;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.StokEkleme
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StokEkle1 : ContentPage
    {
        /// <summary>
        /// Copied into both the barcode and stock code entries on every appearance, so edits made
        /// there are replaced if the page appears again.
        /// </summary>
        public string UretilecekBarkod = "";
        public string brim_adi = "";
        public string gelen_birim_degeri = "";
        public string vergiSecim = "";

        public StokEkle1(string gelenKod)
        {
            InitializeComponent();

            UretilecekBarkod = gelenKod;

            BtnCikis.Clicked += BtnCikis_Clicked;

            BtnTemizle.Clicked += BtnTemizle_Clicked;

            BtnKaydet.Clicked += BtnKaydet_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Kontrol is async void and is not awaited, so the entries and pickers below are set
            // while the remote check is still running.
            Kontrol();
            EntryBarkodu.Text = UretilecekBarkod;
            EntryStokKodu.Text = UretilecekBarkod;


            // These defaults reach vergiSecim and brim_adi only through the pickers'
            // selection-changed handlers; until those run, both fields stay empty.
            PckrVergi.SelectedIndex = 3;
            PckrBirim.SelectedIndex = 0;
        }

        private async void Kontrol()
        {
            var liste = await App.Database.VerileriGetirAsync();
            HttpClient hc = new HttpClient();
            hc.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

            string eskiYonetimUrl = "http://service.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=DATABASE_NAME_PLACEHOLDER&user=DATABASE_USER_PLACEHOLDER&sifre=" + Sifrele.DBTencrypt("DATABASE_PASSWORD_PLACEHOLDER");
            var gelenYonetim = await hc.GetStringAsync(eskiYonetimUrl);
            var degerYonetim = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Modull.YonetimPanel>>(gelenYonetim);
            foreach (var item in degerYonetim)
            {
                // Every returned row is compared with the first local record, so a single
                // mismatching row is enough to show the alert and kill the process.
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        private async void BtnKaydet_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(EntryBarkodu.Text) || string.IsNullOrEmpty(EntryStokAdi.Text) || string.IsNullOrEmpty(EntryStokKodu.Text))
                {
                    await DisplayAlert("UYARI", "Lütfen Bilgileri Eksiksiz Giriniz", "TAMAM");
                    return;
                }

                // Maps the tax picker text to a type code: "Yok" gives 1, "1" gives 2, "8" gives
                // 3, "18" gives 4, and anything else, including an empty selection, falls back to
                // 1.
                var VergiTip = (vergiSecim == "Yok" ? "1" : (vergiSecim == "1" ? "2" : (vergiSecim == "8" ? "3" : (vergiSecim == "18" ? "4" : "1"))));

                var DbBilgi = await App.Database.VerileriGetirAsync();
                HttpClient hc = new HttpClient();
                hc.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // A comma in the price becomes a dot, so "12,5" is sent as "12.5", and an empty
                // price entry is sent as an empty value.
                string stokEklemeUrl = "http://service.example/api/DoraFonksiyon/StokEklemePro/?StokAdi=" + Uri.EscapeDataString(EntryStokAdi.Text) + "&StokKodu=" + Uri.EscapeDataString(EntryStokKodu.Text) + "&Barkodu=" + Uri.EscapeDataString(EntryBarkodu.Text) + "&birimAdi=" + brim_adi + "&Vergi=" + VergiTip + "&fiyat=" + (EntryFiyat.Text ?? "").Replace(',', '.') + "&veriTabaniYolu=" + DbBilgi.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + DbBilgi.First().KullanicAdi + "&sifre=" + DbBilgi.First().Sifre + "";
                await hc.GetStringAsync(stokEklemeUrl);

                await DisplayAlert("UYARI", "Stok Eklendi", "TAMAM");
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
                // Any exception, including a network or parsing failure, shows this
                // duplicate-stock message.
                await DisplayAlert("UYARI", "Bu stok daha önce eklenmiş", "TAMAM");
            }
        }

        /// <summary>
        /// Only the three text entries are cleared; the price entry and both picker selections keep
        /// their values.
        /// </summary>
        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            EntryBarkodu.Text = "";
            EntryStokAdi.Text = "";
            EntryStokKodu.Text = "";
        }

        private async void BtnCikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        public async Task BackButtonPressed()
        {
            bool answer = await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR");
            if (!answer)
            {
                return;
            }
            else
            {
                // Pops back to the root page, not just the previous one.
                await Navigation.PopToRootAsync();
            }
        }

        private void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
        {
            var index = PckrBirim.SelectedIndex;
            if (index > -1)
            {
                // gelen_birim_degeri is also written by the tax picker handler, so it holds
                // whichever picker changed last.
                gelen_birim_degeri = PckrBirim.Items[index];
                brim_adi = PckrBirim.Items[index];

            }
        }

        private void PckrVegi_SelectedIndexChanged(object sender, EventArgs e)
        {
            var index = PckrVergi.SelectedIndex;
            if (index > -1)
            {
                gelen_birim_degeri = PckrVergi.Items[index];
                vergiSecim = PckrVergi.Items[index];
            }
        }
    }
}
