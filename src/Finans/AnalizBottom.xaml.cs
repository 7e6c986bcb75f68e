/*
 * Tab page with a single tab: a CariAnaliz page given the string "AnalizBottom".
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Finans
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnalizBottom : TabbedPage
    {
        public AnalizBottom()
        {
            InitializeComponent();
            Children.Add(new CariAnaliz("AnalizBottom"));
        }
    }
}
