using System.Collections;
using RenraZo.UretimDepo.FireCikisi;
using Xamarin.Forms;

namespace RenraZo.UretimDepo.SarfCikisi
{
    /// <summary>
    /// Header of a consumption (sarf) stock-out: the scrap header page with stock movement cins 5;
    /// the lines are entered on Sarf2.
    /// </summary>
    public class Sarf1 : Fire1
    {
        public Sarf1(string ad) : base(ad)
        {
            Title = "Sarf Çıkışı";
            sayfa_Adi = "Sarf1";
            cins = "5";
        }

        protected override Page Satirlar(ArrayList sayfa_bilgileri) => new Sarf2(sayfa_bilgileri, sayfa_Adi);
    }
}
