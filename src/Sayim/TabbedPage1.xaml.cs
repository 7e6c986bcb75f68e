/*
 * Builds a tabbed page with StokSayim, SayimaDevam and Fiyat tabs, shown in the order they are
 * added, and keeps the constructor's ad argument in gelen_sayfa_ad.
 */
using RenraZo.Sayim.FiyatGor;
using RenraZo.Sayim.Sayim;
using RenraZo.Sayim.SayimaDevam;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Sayim
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TabbedPage1 : TabbedPage
	{
        public string sayfa_adi = "TappedPage";
        /// <summary>
        /// Stays empty until the constructor assigns ad, which happens after all three tabs are
        /// added.
        /// </summary>
        public string gelen_sayfa_ad = "";
        public TabbedPage1(string ad)
		{
			InitializeComponent();
            Children.Add(new StokSayim());
            Children.Add(new SayimaDevam.SayimaDevam());
            Children.Add(new Fiyat("EkoMenu"));
            gelen_sayfa_ad = ad;
        }

	}
}
