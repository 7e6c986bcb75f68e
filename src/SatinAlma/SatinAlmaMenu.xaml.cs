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

            // Clears leftover selections before the next page opens.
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
            await Navigation.PushAsync(new Satis.AlinanSiparis.SatisCariBilgi("v", sayfa_adi));

        }
        async void TapGestureRecognizer_Tapped_Iade(object sender, EventArgs e)
        {
            await VeritabaniTemizle();
            await Navigation.PushAsync(new SatinAlma.Iade.SatinIade1(sayfa_adi));
            
        }

        #endregion
        /// <summary>
        /// Resets the customer, stock, staff and depot selections on the first stored Ayar2 record
        /// and saves it back. At least one row must exist, because First throws on an empty table.
        /// </summary>
        async System.Threading.Tasks.Task VeritabaniTemizle()
        {
            List<Modull.Ayar2> Bilgi = await App.Database.VerileriGetirAsync();
            Modull.Ayar2 x = await App.Database.IDileGetirAsync(Bilgi.First().ID);
            x.CariAdi = "";
            x.CariKodu = "";
            x.CariBakiye = "";
            x.CariTelefon = "";
            x.StokAdi = "";
            x.StokKodu = "";
            x.Birim = "";
            x.BirimFiyati = "";
            x.SorM_Adi = "";
            x.SorM_Kodu = "";
            x.Personel_Adi = "";
            x.Personel_Kodu = "";
            
            x.Barkodu = "";
            x.Vergi = 0;
            // Depot goes back to ID 1 instead of being blanked like the other fields.
            x.depoID = 1;
            x.depoAdi = "";
            x.Irsaliyemi = "";
            await App.Database.KaydetAsync(x);

        }
    }
}
