/*
 * Defines a Xamarin.Forms content page whose XAML is compiled at build time; the constructor
 * builds the layout, and the remaining members are event handlers, one taking item-tap arguments.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ELTerminaliTasarim : ContentPage
    {
        public ELTerminaliTasarim()
        {
            // Creates the controls declared in the XAML, so it must run before any code touches
            // named elements.
            InitializeComponent();
        }

        private void Entry_kodu_Completed(object sender, EventArgs e)
        {
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }

        private void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }
    }
}
