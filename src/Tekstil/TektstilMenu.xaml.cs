/*
 * Menu page whose tap handlers each push another page onto the navigation stack; both order tiles
 * open the same customer page and differ only in the value they store in the shared static
 * verilen_siparis first.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Tekstil
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TektstilMenu : ContentPage
    {
        public TektstilMenu()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Static, so the value outlives this page and is shared across screens; both order
        /// tiles write it.
        /// </summary>
        public static string verilen_siparis = "";
        private async void TapGestureRecognizer_Tapped_Verilen(object sender, EventArgs e)
        {
            // Set before PushAsync so the value is already in place when the next page is created.
            verilen_siparis = "Verilen";

           
            await Navigation.PushAsync(new AlinanSiparisTekstil.TekstilCari());

        }
        private async void TapGestureRecognizer_Tapped_Ana_Menu(object sender, EventArgs e)
        {


            await Navigation.PushAsync(new AnaMenuu());

        }
        private void TapGestureRecognizer_Tapped_PlanliAlis(object sender, EventArgs e)
        {
        }
        private async void TapGestureRecognizer_Tapped_Alinan_Siparis(object sender, EventArgs e)
        {
            // Reset rather than left alone, since a value set by an earlier Verilen tap would
            // otherwise still be there when this tile opens the same page.
            verilen_siparis = "";


            await Navigation.PushAsync(new AlinanSiparisTekstil.TekstilCari());

        }
        private async void TapGestureRecognizer_Tapped_PlanliSatis(object sender, EventArgs e)
        {



            await Navigation.PushAsync(new PlanliSts.PlanliSts1());

        }
    }
}
