/*
 * Builds the app's main drawer-style screen, with a side list of ten sections and a detail area
 * that shows the chosen section. The constructor fills the list once and starts the detail area on
 * a home page inside a navigation bar. Choosing a list entry closes the drawer and puts that
 * entry's page in the detail area, wrapped in a new navigation stack.
 */
using RenraZo.FiyatGor;
using RenraZo.Modull;
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Menu = RenraZo.Modull.Menu;

namespace RenraZo.MasterPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetail : MasterDetailPage
    {
        public MasterDetail()
        {
            // This must run before Menu_Olustur, because ListMenu is created by the XAML loading
            // and would be null before it.
            InitializeComponent();
            Menu_Olustur();
           
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The menu is built once, in the constructor: this page appears again whenever a modal page
            // over it closes, and a rebuild there would drop the section that was open.
        }

        private void Menu_Olustur()
        {
            var menu = new List<Menu>
                   {
                       new Menu
                           {
                               // Every section page is constructed here, when the list is built,
                               // so all ten constructors run as this screen is created; each Menu
                               // entry keeps its one instance, and that same object is shown every
                               // time the entry is picked.
                               Page = new AnaMenuu(),
                               MenuTitle = "Anasayfa",
                               Icon = "anamenu.png"

                           },
                       new Menu
                           {
                               Page = new Satis.SatisMenu(),
                               MenuTitle = "Satış",
                               Icon = "satis.png"

                           },
                           new Menu
                           {
                               Page = new SatinAlma.SatinAlmaMenu(),
                               MenuTitle = "Satın Alma",
                               Icon = "satinalma.png"

                           },
                           new Menu
                           {
                               Page = new Finans.FinansMenu(),
                               MenuTitle = "Finans",
                               Icon = "finans.png"

                           },
                           new Menu
                           {
                               Page = new RenraZo.FiyatGor.FiyatGor("MasterPage"),
                               MenuTitle = "Stok Bilgisi",
                               Icon = "stokbilgisison.png"

                           },
                           new Menu
                           {
                               Page = new UretimDepo.UretimDepoMenu(),
                               MenuTitle = "Üretim Depo",
                               Icon = "finans.png"

                           },
                           new Menu
                           {
                               Page = new VerileriGuncelle.VeriGucelle(),
                               MenuTitle = "Verileri Güncelle",
                               Icon = "veriguncelle.png"

                           },
                           new Menu
                           {
                               Page = new Rapor.RaporMenu(),
                               MenuTitle = "Rapor",
                               Icon = "rapor.png"

                           },
                           new Menu
                           {
                               Page = new RenraZo.StokEkleme.StokEkle1(""),
                               MenuTitle = "Stok Ekle",
                               Icon = "stokekleme.png"

                           },
                             new Menu
                           {
                               Page = new RenraZo.CariEkle.Cariekle1(),
                               MenuTitle = "Cari Ekle",
                               Icon = "carie_ekle.png"

                           }
                          
                   };

            // Binds the ten entries to the side list; ListMenu_ItemSelected receives them back
            // through the selection.
            ListMenu.ItemsSource = menu;
            // The start page is a separate AnaMenuu instance from the one held by the "Anasayfa"
            // entry. Only this first navigation bar gets the blue background and white text; the
            // bars built on selection keep the defaults.
            Detail = new NavigationPage(new AnaMenuu())
            {
                BarBackgroundColor = Color.FromRgb(3, 150, 212),
                BarTextColor = Color.White
            };



        }

        private void ListMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and the cast gives null for any
            // other type, so both cases are ignored.
            var item = e.SelectedItem as Modull.Menu;
            if (item != null)
            {
                // Closes the drawer so the newly chosen page is visible.
                IsPresented = false;
                // Replacing Detail discards the previous navigation stack, so pages pushed inside
                // the old section are not kept.
                Detail = new NavigationPage(item.Page);
            }
        }
    }
}
