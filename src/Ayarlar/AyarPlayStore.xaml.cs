/*
 * Printer-address settings page. Each appearance shows the stored YaziciIP. Saving writes the
 * entry, together with fixed connection values, into the single settings row and then closes the
 * page.
 */
using RenraZo.Modull;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Ayarlar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AyarPlayStore : ContentPage
    {
        public AyarPlayStore()
        {
            InitializeComponent();

            BtnKaydet.Clicked += BtnKaydet_Clicked;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            List<Ayar2> ayarlar = await App.Database.VerileriGetirAsync();
            EntryYaziciIP.Text = ayarlar.First().YaziciIP;
        }

        private async void BtnKaydet_Clicked(object sender, EventArgs e)
        {
            List<Ayar2> ayarlar = await App.Database.VerileriGetirAsync();
            // The row is fetched again by its ID so that its other fields survive the update.
            // KaydetAsync updates rather than inserts because the ID is not zero.
            Ayar2 ayar = await App.Database.IDileGetirAsync(ayarlar.First().ID);

            ayar.YaziciIP = EntryYaziciIP.Text ?? "";

            // The connection values as the login writes them (already encoded).
            ayar.KullanicAdi = "app_local";
            ayar.Sifre = "cabxbychcsdxeqbvbv";
            ayar.VeriTabaniYolu = "cgcdbvbybxcdbvbycbcabvbycece";

            await App.Database.KaydetAsync(ayar);

            // PopModalAsync closes the page, so this page has to have been opened as a modal page.
            await Navigation.PopModalAsync();
        }
    }
}
