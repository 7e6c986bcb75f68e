/*
 * Login page backed by the locally stored Ayar2 settings rows in App.Database, of which only the
 * first row is read or updated. When the page appears, that row's Sifre decides whether to open
 * the AyarPlayStore page modally or to prefill DEMO/DEMO. The login button accepts only DEMO/DEMO,
 * ignoring case, then writes credentials and fixed settings into that first row and opens
 * MasterDetail. Login stores the same Sifre value that OnAppearing compares against, so later
 * appearances skip the settings page. The checkbox handler separately saves or blanks the entered
 * credentials in the same row.
 */
using RenraZo.Ayarlar;
using RenraZo.MasterPage;
using RenraZo.Modull;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using System.Net.Http.Headers;

namespace RenraZo
{
    public partial class MainPage : ContentPage
    {


        public static string veritabaniAdi = "MikroDB_V16_DBTDEMO";

        public static string pkt="";
        public List<VeriModel> veriler;
        public List<VeriModel> stklr;
        public List<string> veriler2;
        public int sayi;
       public string suanki_tarih = "";
        public MainPage()
        {
            InitializeComponent();

            BtnGiris.Clicked += BtnGiris_Clicked;
            CheckSifre.StateChanged += CheckSifre_StateChanged;

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // First() needs at least one stored row; with an empty table it throws, and nothing in
            // this method catches it.
            List<Ayar2> ayar = await App.Database.VerileriGetirAsync();

            if (ayar.First().Sifre != "cabxbychcsdxeqbvbv")
            {
                await Navigation.PushModalAsync(new AyarPlayStore());
            }
            else
            {

                EntryName.Text = "DEMO";
                EntrySifre.Text = "DEMO";

            }

        }

        private void RandomSayi()
        {
            Random rndsayi = new Random();

            // Next's upper bound is exclusive, so sayi is a five-digit value from 10000 to 89999.
            sayi = rndsayi.Next(10000, 90000);
        }

        private async void BtnGiris_Clicked(object sender, EventArgs e)
        {
            try
            {

                UserDialogs.Instance.ShowLoading("Giriş Yapılıyor...", MaskType.Black);

                List<Ayar2> ayarview = await App.Database.VerileriGetirAsync();

                // A null EntryName.Text throws here and ends in the catch as the "Hatalı Giris!"
                // alert, while a null password is treated as an empty string instead.
                var uname = EntryName.Text.ToUpper();
                var psw = (EntrySifre.Text ?? "").ToUpper();

                // Upper-casing makes the check case-insensitive, so "demo" or "Demo" also pass,
                // while the login fields stored below keep the text exactly as typed.
                if (uname == "DEMO" && psw == "DEMO")
                {
                    // Reloads the first row by its ID so the save updates that existing row; an
                    // empty table makes First() throw and reach the catch.
                    Ayar2 ayarKaydi = await App.Database.IDileGetirAsync(ayarview.First().ID);
                    ayarKaydi.login_kul_adi = EntryName.Text;
                    ayarKaydi.login_sifre = EntrySifre.Text;
                    ayarKaydi.TerminalSeri = "DBTW9";
                    // This Ayar2 is filled but never saved; only ayarKaydi is passed to KaydetAsync.
                    Ayar2 ayar = new Ayar2();
                    ayar.DepoNo = "1";
                    ayar.SorumlulukMerkezi = "";
                    ayar.Online = "12323";
                    ayar.SatinAlma = "true";
                    ayar.Satis = "true";
                    ayar.Tekstil = "true";
                    ayar.UretimDepo = "true";
                    ayar.StokBilgisi = "true";
                    ayar.Sayim = "true";
                    ayar.Finans = "true";
                    ayar.Etiket = "true";
                    ayarKaydi.KullanicAdi = "app_local";

                    // This is the value OnAppearing compares against, so after this save the
                    // settings page is no longer pushed when the page appears.
                    ayarKaydi.Sifre = "cabxbychcsdxeqbvbv";
                    ayarKaydi.VeriTabaniYolu = "cgcdbvbybxcdbvbycbcabvbycece";

                    await App.Database.KaydetAsync(ayarKaydi);

                    await Navigation.PushModalAsync(new MasterDetail());
                }
                else
                {
                    await DisplayAlert("UYARI", "Lütfen Bilgileri Doğru Giriniz!", "TAMAM");
                }
                // Reached after the alert is dismissed or after MasterDetail has been pushed, so
                // the loading overlay closes on both branches.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {

                await DisplayAlert("UYARI", "Hatalı Giris!", "TAMAM");
                UserDialogs.Instance.HideLoading();
            }


        }



        /// <summary>
        /// Runs on every check or uncheck of CheckSifre once the page is loaded. Checked copies the
        /// current entry texts into the stored row; unchecked blanks them. With no stored row, a new
        /// Ayar2 is saved instead of updated.
        /// </summary>
        private async void CheckSifre_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {

            var ayarview2 = await App.Database.VerileriGetirAsync();

            if (CheckSifre.IsChecked == true)
            {
                if (ayarview2.Count == 0)
                {
                    Ayar2 ayar2 = new Ayar2();

                    ayar2.login_kul_adi = EntryName.Text;
                    ayar2.login_sifre = EntrySifre.Text;

                    await App.Database.KaydetAsync(ayar2);
                }
                else
                {
                    Ayar2 ayarKaydi = await App.Database.IDileGetirAsync(ayarview2.First().ID);
                    ayarKaydi.login_kul_adi = EntryName.Text;
                    ayarKaydi.login_sifre = EntrySifre.Text;
                    await App.Database.KaydetAsync(ayarKaydi);
                }



            }
            else
            {

                if (ayarview2.Count == 0)
                {
                    Ayar2 ayar2 = new Ayar2();

                    ayar2.login_kul_adi = "";
                    ayar2.login_sifre = "";

                    await App.Database.KaydetAsync(ayar2);
                }
                else
                {
                    Ayar2 ayarKaydi = await App.Database.IDileGetirAsync(ayarview2.First().ID);
                    ayarKaydi.login_kul_adi = "";
                    ayarKaydi.login_sifre = "";
                    await App.Database.KaydetAsync(ayarKaydi);
                }

            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Opens the same settings page that OnAppearing shows when the stored Sifre does not
            // match.
            await Navigation.PushModalAsync(new AyarPlayStore());
        }
    }
}
