/*
 * Works as the purchasing menu: each tap handler first awaits VeritabaniTemizle, which clears the
 * selection fields of the first settings record in the local database, and only then pushes the
 * chosen page. Most target pages also receive sayfa_adi. The reset and the push run in that order
 * because each push waits for the save to finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.SatinAlma
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatinAlmaMenu : ContentPage
    {
        /// <summary>
        /// Bu sayfanın Adı. Açılan sayfalara hangi sayfadan gelindiğini bildirmek için kullanılır
        /// </summary>
        public static string sayfa_adi = "SatinAlmaMenu";


        public SatinAlmaMenu()
        {
            InitializeComponent();
        }

        #region Sayfaya Gitmek Gerekli Değerİ Vermek İçin Sayfa Ayırmak İçin Gerekebilir

        async void TapGestureRecognizer_Tapped_PlanliMalKabul(object sender, EventArgs e)
        {

            // If the reset throws, the push below never runs.
            await VeritabaniTemizle();
            await Navigation.PushAsync(new SatinAlma.PlanliMalKabul.PlanliMalKabul1(sayfa_adi));
        }

       
        async void TapGestureRecognizer_Tapped_Ana_Menu(object sender, EventArgs e)
        {
            await VeritabaniTemizle();
            await Navigation.PushAsync(new AnaMenuu());

        }
        async void TapGestureRecognizer_Tapped_PlansizMalKabul(object sender, EventArgs e)
        {
            await VeritabaniTemizle();
            await Navigation.PushAsync(new SatinAlma.PlansizMalKabul.PlansizMalKabul1(sayfa_adi));

        }
        async void TapGestureRecognizer_Tapped_VerilenSiparis(object sender, EventArgs e)
        {
            await VeritabaniTemizle();
            // Opens a page from the Satis namespace and passes "v" along with this page's name.
            await Navigation.PushAsync(new Satis.AlinanSiparis.SatisCariBilgi("v", sayfa_adi));

        }
        async void TapGestureRecognizer_Tapped_Iade(object sender, EventArgs e)
        {
            await VeritabaniTemizle();
            await Navigation.PushAsync(new SatinAlma.Iade.SatinIade1(sayfa_adi));
            
        }

        #endregion
        async System.Threading.Tasks.Task VeritabaniTemizle()
        {
            List<Modull.Ayar2> liste = await App.Database.VerileriGetirAsync();
            // First throws when the settings table has no rows, so the calling handler stops
            // before navigating.
            Modull.Ayar2 ayar = await App.Database.IDileGetirAsync(liste.First().ID);
            ayar.CariAdi = "";
            ayar.CariKodu = "";
            ayar.CariBakiye = "";
            ayar.CariTelefon = "";
            ayar.StokAdi = "";
            ayar.StokKodu = "";
            ayar.Birim = "";
            ayar.BirimFiyati = "";
            ayar.SorM_Adi = "";
            ayar.SorM_Kodu = "";
            ayar.Personel_Adi = "";
            ayar.Personel_Kodu = "";
            
            ayar.Barkodu = "";
            ayar.Vergi = 0;
            // The warehouse ID is set to 1, while the other fields are emptied or zeroed.
            ayar.depoID = 1;
            ayar.depoAdi = "";
            ayar.Irsaliyemi = "";
            // Saves the changed record so the next page reads the cleared values.
            await App.Database.KaydetAsync(ayar);

        }
    }
}
