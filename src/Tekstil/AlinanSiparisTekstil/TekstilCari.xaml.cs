/*
 * Builds the customer step of a textile order: its buttons push picker pages and a forward page,
 * and OnAppearing fills the entries when the page shows again. Cariler's and SorM's choices come
 * from the first record of App.Database, and Personeller's from its static field. The exit button
 * asks for confirmation and then opens AnaMenuu modally.
 */
using RenraZo.Depolar;
using RenraZo.Modull;
using RenraZo.Ortak;
using RenraZo.Tekstil.AlinanSiparisTekstil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Tekstil.AlinanSiparisTekstil
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TekstilCari : ContentPage
    {
        public List<VeriModel> veriler;
        public static string sayfa_adi = "TekstilCari";
        public static string Text_degeri_cari_arama = "";
        public static string gelen_sayfa_adi = "";

        public static string plasiyer_kodu = "";
        

        ArrayList liste = new ArrayList();

        public TekstilCari()
        {
            InitializeComponent();

            BtnSec.Clicked += BtnSec_Clicked;
            Btn_ileri.Clicked += Btn_ileri_Clicked;
            Btn_Cikis.Clicked += Btn_Cikis_Clicked;

            BtnPlasiyer.Clicked += BtnPlasiyer_Clicked;
            BtnSrm.Clicked += BtnSrm_Clicked;
        }

        /// <summary>
        /// OnAppearing runs again when a pushed picker page is popped, so the selections made on
        /// Cariler, SorM and Personeller are read back here (Cariler's and SorM's from Ayar2,
        /// Personeller's from its static field).
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // First() throws when the database holds no record; the empty catch below swallows
                // that and any other error, so the entries keep whatever text they had.
                var ayar = (await App.Database.VerileriGetirAsync()).First();
                EntrySrm.Text = ayar.SorM_Adi ?? "";
                Entry_adi.Text = ayar.CariAdi;
                Entry_bakiye.Text = ayar.CariBakiye;
                Entry_telefon.Text = ayar.CariTelefon;
                EntryPlasiyer.Text = Personeller.personel_adi ?? "";
                // plasiyer_kodu gets the same personel_adi value shown in EntryPlasiyer, and an
                // empty string when it is null.
                plasiyer_kodu = Personeller.personel_adi ?? "";
            }
            catch
            {

            }
        }

        private void BtnSrm_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SorM());
        }

        private void BtnPlasiyer_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Personeller());
           
        }

        private async void Btn_Cikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        private  void Btn_ileri_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TekstilUrunEkle());
        }

        private void BtnSec_Clicked(object sender, EventArgs e)
        {
            // Whatever is typed in Entry_kodu is handed to Cariler, which may be null if the entry
            // was never edited.
            this.Navigation.PushAsync(new Cariler(Entry_kodu.Text));
        }

        public async Task BackButtonPressed()
        {
            // DisplayAlert returns true only for the accept button, "EVET".
            bool action = await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR");
            if (action)
            {
                // A modal NavigationPage is pushed over the current stack rather than popping it,
                // so the pages beneath stay on the navigation stack.
                await Navigation.PushModalAsync(new NavigationPage(new AnaMenuu()));
            }
        }

    }
}
