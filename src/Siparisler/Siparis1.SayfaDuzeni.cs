/*
 * Builds the order-detail page in code: a background image, customer and stock search fields, a
 * date range with buttons, a scrolling nine-column table and a remaining-quantity total.
 */
using System.Linq;

using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Core;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace RenraZo.Siparisler
{
    public partial class Siparis1 : ContentPage
    {
        private Image BgImage;
        private SfButton BtnCari, BtnStok, BtnTemizle, BtnGetir;
        private Entry EntryCari, EntryStok;
        private DatePicker PickerTarihilk, PickerTarihSon;
        private SfBorder border4, border9;
        private ListView liste_stokayrintisi;
        private Label LblKalan;

        /// <summary>
        /// Resolves the outer stack's margin by calling the platform-and-orientation markup
        /// extension's ProvideValue directly.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Sipariş Ayrıntısı";

            var arkaPlan = new AbsoluteLayout();
            var anaGrid = new Grid();
            var disYigin = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = Device.RuntimePlatform == Device.UWP ? 350 : -1
            };
            var icYigin = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 2,
                VerticalOptions = LayoutOptions.Start
            };
            var formGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = new GridLength(4, GridUnitType.Star) },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 50 }
                }
            };

            BgImage = new Image
            {
                Source = ImageSource.FromFile("genelarkaplan.jpg"),
                Aspect = Aspect.Fill
            };
            AbsoluteLayout.SetLayoutBounds(BgImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(BgImage, AbsoluteLayoutFlags.All);
            arkaPlan.Children.Add(BgImage);

            var kenarBosluk = new OnPlatformOrientationThickness
            {
                PhonePortrait = new Thickness(20, 10, 20, 0),
                PhoneLandscape = new Thickness(150, 0),
                TabletPortrait = new Thickness(50, 10, 50, 0),
                TabletLandscape = new Thickness(50, 10, 50, 0),
                Desktop = new Thickness(30)
            };
            var kenarBoslukSaglayici = new XamlServiceProvider();
            kenarBoslukSaglayici.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { disYigin, anaGrid, arkaPlan, this }, View.MarginProperty, null));
            disYigin.Margin = (Thickness)((IMarkupExtension)kenarBosluk).ProvideValue(kenarBoslukSaglayici);

            // Cari arama satırı
            var cariGrid = new Grid();
            Grid.SetRow(cariGrid, 0);
            BtnCari = new SfButton
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor = Color.White,
                Text = "?",
                CornerRadius = new Thickness(8),
                BackgroundColor = Color.FromHex("#0396D4"),
                WidthRequest = 50,
                HeightRequest = 50,
                BorderWidth = 3,
                BorderColor = Color.White
            };
            EntryCari = new Entry
            {
                Placeholder = "Cari Adı",
                FontSize = 15,
                TextColor = Color.Gray
            };
            var cariGiris = new SfTextInputLayout
            {
                TrailingViewPosition = ViewPosition.Inside,
                Padding = new Thickness(0, -5, 0, 0),
                FocusedColor = Color.White,
                UnfocusedColor = Color.White,
                ContainerType = ContainerType.Filled,
                OutlineCornerRadius = 7,
                ContainerBackgroundColor = Color.White,
                TrailingView = BtnCari,
                InputView = EntryCari
            };
            cariGrid.Children.Add(cariGiris);
            formGrid.Children.Add(cariGrid);

            // Stok arama satırı
            var stokGrid = new Grid();
            Grid.SetRow(stokGrid, 1);
            BtnStok = new SfButton
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor = Color.White,
                Text = "?",
                CornerRadius = new Thickness(8),
                BackgroundColor = Color.FromHex("#0396D4"),
                WidthRequest = 50,
                HeightRequest = 50,
                BorderWidth = 3,
                BorderColor = Color.White
            };
            EntryStok = new Entry
            {
                Placeholder = "Stok Adı",
                FontSize = 15,
                TextColor = Color.Gray
            };
            var stokGiris = new SfTextInputLayout
            {
                TrailingViewPosition = ViewPosition.Inside,
                Padding = new Thickness(0, -5, 0, 0),
                FocusedColor = Color.White,
                UnfocusedColor = Color.White,
                ContainerType = ContainerType.Filled,
                OutlineCornerRadius = 7,
                ContainerBackgroundColor = Color.White,
                TrailingView = BtnStok,
                InputView = EntryStok
            };
            stokGrid.Children.Add(stokGiris);
            formGrid.Children.Add(stokGrid);

            // Tarih aralığı ve butonlar
            var tarihGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(tarihGrid, 2);

            PickerTarihilk = new DatePicker
            {
                BackgroundColor = Color.White,
                FontSize = 15,
                TextColor = Color.Gray
            };
            PickerTarihilk.DateSelected += PickerTarihilk_DateSelected;
            var tarihIlkGiris = new SfTextInputLayout
            {
                Padding = new Thickness(0, -5, 0, 0),
                FocusedColor = Color.White,
                UnfocusedColor = Color.White,
                ContainerType = ContainerType.Filled,
                OutlineCornerRadius = 7,
                ContainerBackgroundColor = Color.White,
                InputView = PickerTarihilk
            };
            Grid.SetColumn(tarihIlkGiris, 0);
            tarihGrid.Children.Add(tarihIlkGiris);

            PickerTarihSon = new DatePicker
            {
                BackgroundColor = Color.White,
                FontSize = 15,
                TextColor = Color.Gray
            };
            PickerTarihSon.DateSelected += PickerTarihSon_DateSelected;
            var tarihSonGiris = new SfTextInputLayout
            {
                Padding = new Thickness(0, -5, 0, 0),
                FocusedColor = Color.White,
                UnfocusedColor = Color.White,
                ContainerType = ContainerType.Filled,
                OutlineCornerRadius = 7,
                ContainerBackgroundColor = Color.White,
                InputView = PickerTarihSon
            };
            Grid.SetColumn(tarihSonGiris, 1);
            tarihGrid.Children.Add(tarihSonGiris);

            BtnTemizle = new SfButton
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor = Color.White,
                Text = "Temizle",
                CornerRadius = new Thickness(8),
                BackgroundColor = Color.FromHex("#E56574"),
                Margin = new Thickness(0, 5, 0, 0)
            };
            Grid.SetColumn(BtnTemizle, 2);
            tarihGrid.Children.Add(BtnTemizle);

            BtnGetir = new SfButton
            {
                Margin = new Thickness(0, 5, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor = Color.White,
                Text = "Getir",
                CornerRadius = new Thickness(8),
                BackgroundColor = Color.FromHex("#1BBC9B")
            };
            Grid.SetColumn(BtnGetir, 3);
            tarihGrid.Children.Add(BtnGetir);
            formGrid.Children.Add(tarihGrid);

            // Stok ayrıntısı tablosu
            var listeGrid = new Grid();
            Grid.SetRow(listeGrid, 3);
            var listeKaydirma = new ScrollView { Orientation = ScrollOrientation.Horizontal };
            var tabloGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(11, GridUnitType.Star) }
                }
            };

            border4 = new SfBorder
            {
                CornerRadius = new Thickness(9),
                BorderColor = Color.FromHex("#DDDDDD"),
                BackgroundColor = Color.White,
                BorderWidth = 1
            };
            Grid.SetRow(border4, 0);

            var baslikGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var tarihBaslik = new Label
            {
                Text = "Tarih",
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 15,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetColumn(tarihBaslik, 0);
            baslikGrid.Children.Add(tarihBaslik);

            var cariBaslik = new Label
            {
                Text = "Cari Adı",
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(cariBaslik, 1);
            baslikGrid.Children.Add(cariBaslik);

            var stokBaslik = new Label
            {
                Text = "Stok Adı",
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                TextColor = Color.Gray
            };
            Grid.SetColumn(stokBaslik, 2);
            baslikGrid.Children.Add(stokBaslik);

            var evrakBaslik = new Label
            {
                Text = "Evrak Sıra",
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                TextColor = Color.Gray
            };
            Grid.SetColumn(evrakBaslik, 3);
            baslikGrid.Children.Add(evrakBaslik);

            var planBaslik = new Label
            {
                Text = "Plan.Miktar",
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 15
            };
            Grid.SetColumn(planBaslik, 4);
            baslikGrid.Children.Add(planBaslik);

            var teslimBaslik = new Label
            {
                Text = "Teslim Miktarı",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                FontSize = 15
            };
            Grid.SetColumn(teslimBaslik, 5);
            baslikGrid.Children.Add(teslimBaslik);

            var kalanSutunBaslik = new Label
            {
                Text = "Kalan Miktar",
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                Margin = new Thickness(0, 0, 8, 0)
            };
            Grid.SetColumn(kalanSutunBaslik, 6);
            baslikGrid.Children.Add(kalanSutunBaslik);

            var fiyatBaslik = new Label
            {
                Text = "Birim Fiyatı",
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                FontSize = 15
            };
            Grid.SetColumn(fiyatBaslik, 7);
            baslikGrid.Children.Add(fiyatBaslik);

            var tutarBaslik = new Label
            {
                Text = "Tutar",
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                Margin = new Thickness(0, 0, 8, 0)
            };
            Grid.SetColumn(tutarBaslik, 8);
            baslikGrid.Children.Add(tutarBaslik);

            border4.Content = baslikGrid;
            tabloGrid.Children.Add(border4);

            border9 = new SfBorder
            {
                CornerRadius = new Thickness(9),
                BorderColor = Color.FromHex("#DDDDDD"),
                BackgroundColor = Color.White,
                BorderWidth = 1
            };
            Grid.SetRow(border9, 1);

            liste_stokayrintisi = new ListView
            {
                SeparatorColor = Color.Black,
                BackgroundColor = Color.White
            };
            liste_stokayrintisi.ItemTemplate = new DataTemplate(LoadDataTemplate);
            border9.Content = liste_stokayrintisi;
            tabloGrid.Children.Add(border9);

            listeKaydirma.Content = tabloGrid;
            listeGrid.Children.Add(listeKaydirma);
            formGrid.Children.Add(listeGrid);

            // Kalan miktar özeti
            var kalanGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#E56574"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(kalanGrid, 4);

            var kalanBaslik = new Label
            {
                Text = "Kalan Miktar :",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetColumn(kalanBaslik, 0);
            kalanGrid.Children.Add(kalanBaslik);

            LblKalan = new Label
            {
                Text = "0",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid.SetColumn(LblKalan, 1);
            kalanGrid.Children.Add(LblKalan);
            formGrid.Children.Add(kalanGrid);

            icYigin.Children.Add(formGrid);
            disYigin.Children.Add(icYigin);
            anaGrid.Children.Add(disYigin);
            arkaPlan.Children.Add(anaGrid);

            Content = arkaPlan;
        }

    }
}
