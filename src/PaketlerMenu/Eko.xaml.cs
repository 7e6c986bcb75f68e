/*
 * Menu page whose four tap handlers all do the same thing before navigating: they load the stored
 * settings rows, fetch the first row again by its ID, set its sayfa_adi to "EkoMenu", save it,
 * then push a page. The handlers differ only in the page they open.
 */
using RenraZo.Satis.AlinanSiparis;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.PaketlerMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Eko : ContentPage
    {
        public Eko()
        {
            InitializeComponent();
        }
        private async void TapGestureRecognizer_Tapped_AlinanSiparis(object sender, EventArgs e)
        {
        
            // Every row is loaded only to read the first row's ID. If the table is empty, First
            // throws InvalidOperationException and no page is opened.
            var islemYapilan = await App.Database.VerileriGetirAsync();
            var islemYapilanAyarGetir = await App.Database.IDileGetirAsync(islemYapilan.First().ID);
            islemYapilanAyarGetir.sayfa_adi = "EkoMenu";
            // The save is awaited before PushAsync, so the marker is stored before the next page
            // is constructed.
            await App.Database.KaydetAsync(islemYapilanAyarGetir);
            // Passes "a" and "Eko". The price page and Finans.Tahsilat also receive "Eko".
            await Navigation.PushAsync(new SatisCariBilgi("a", "Eko"));




        }
        private async void TapGestureRecognizer_Tapped_FiyatGor(object sender, EventArgs e)
        {
          
            var islemYapilan = await App.Database.VerileriGetirAsync();
            var islemYapilanAyarGetir = await App.Database.IDileGetirAsync(islemYapilan.First().ID);
            islemYapilanAyarGetir.sayfa_adi = "EkoMenu";
            await App.Database.KaydetAsync(islemYapilanAyarGetir);
            await Navigation.PushAsync(new FiyatGor.FiyatGor("Eko")); 


        }
        private async void TapGestureRecognizer_Tapped_Tahsilat(object sender, EventArgs e)
        {


            var islemYapilan = await App.Database.VerileriGetirAsync();
            var islemYapilanAyarGetir = await App.Database.IDileGetirAsync(islemYapilan.First().ID);
            islemYapilanAyarGetir.sayfa_adi = "EkoMenu";
            await App.Database.KaydetAsync(islemYapilanAyarGetir);
            // Finans.AnalizBottom takes no constructor arguments.
            await Navigation.PushAsync(new Finans.AnalizBottom()); 


        }
        private async void TapGestureRecognizer_Tapped_CariAnaliz(object sender, EventArgs e)
        {


            var islemYapilan = await App.Database.VerileriGetirAsync();
            var islemYapilanAyarGetir = await App.Database.IDileGetirAsync(islemYapilan.First().ID);
            islemYapilanAyarGetir.sayfa_adi = "EkoMenu";
            await App.Database.KaydetAsync(islemYapilanAyarGetir);
            // Opens Finans.Tahsilat with "Eko".
            await Navigation.PushAsync(new Finans.Tahsilat("Eko")); 


        }
    }
}
