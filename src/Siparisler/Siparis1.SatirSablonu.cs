/*
 * Builds one row of an order list: a new ViewCell holding a nine-column Grid of small gray labels,
 * each bound to one property of the row's data item. The cell's Appearing event is wired to
 * Cell_OnAppearing before the layout is built, so every cell made here carries the handler. Column
 * positions and widths are fixed in this method, so a new field needs both a column definition and
 * a matching column index.
 */
using Xamarin.Forms;

namespace RenraZo.Siparisler
{
    public partial class Siparis1 : ContentPage
    {
        /// <summary>
        /// Returns a new cell on each call rather than a shared one. The declared type is object,
        /// but the result is always a ViewCell whose View is the grid. The bindings name no source,
        /// so their values come from whatever BindingContext the cell is given.
        /// </summary>
        private object LoadDataTemplate()
        {
            var grid = new Grid();
            var viewCell = new ViewCell();
            // The handler is attached per cell instance, and since each call makes a new ViewCell,
            // no two rows share a subscription.
            viewCell.Appearing += Cell_OnAppearing;

            // The star widths sum to 11. Columns 1 and 2 (CariAdi, StokAdi) take 2/11 each and the
            // other seven take 1/11 each. On a 550-unit-wide row, the two name columns get 100
            // units and every other column gets 50.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var tarihLabel = new Label
            {
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 10,
                Margin = new Thickness(10, 0, 0, 0)
            };
            // The path is resolved against the cell's BindingContext; if the item has no Tarih
            // property, the label shows nothing.
            tarihLabel.SetBinding(Label.TextProperty, new Binding("Tarih"));
            // Column indexes 0 to 8 follow the order of the nine ColumnDefinitions above. To move
            // a field, change these indexes, not the order of the Children.Add calls.
            Grid.SetColumn(tarihLabel, 0);
            grid.Children.Add(tarihLabel);

            var cariAdiLabel = new Label
            {
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 10,
                HorizontalTextAlignment = TextAlignment.Start
            };
            cariAdiLabel.SetBinding(Label.TextProperty, new Binding("CariAdi"));
            Grid.SetColumn(cariAdiLabel, 1);
            grid.Children.Add(cariAdiLabel);

            var stokAdiLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 10,
                TextColor = Color.Gray
            };
            stokAdiLabel.SetBinding(Label.TextProperty, new Binding("StokAdi"));
            Grid.SetColumn(stokAdiLabel, 2);
            grid.Children.Add(stokAdiLabel);

            // From here the numeric columns switch to centered text; the last two, unit price and
            // total, align to the end so their figures line up on the right.
            var evrakSiraLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 10,
                TextColor = Color.Gray
            };
            evrakSiraLabel.SetBinding(Label.TextProperty, new Binding("EvrakSira"));
            Grid.SetColumn(evrakSiraLabel, 3);
            grid.Children.Add(evrakSiraLabel);

            var miktarLabel = new Label
            {
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 10
            };
            miktarLabel.SetBinding(Label.TextProperty, new Binding("Miktar"));
            Grid.SetColumn(miktarLabel, 4);
            grid.Children.Add(miktarLabel);

            var tamamlananMiktarLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                FontSize = 10
            };
            tamamlananMiktarLabel.SetBinding(Label.TextProperty, new Binding("TamamlananMiktar"));
            Grid.SetColumn(tamamlananMiktarLabel, 5);
            grid.Children.Add(tamamlananMiktarLabel);

            var kalanMiktarLabel = new Label
            {
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 10,
                Margin = new Thickness(0, 0, 8, 0)
            };
            // The right margin of 8 keeps this centered value apart from the end-aligned unit
            // price in the next column.
            kalanMiktarLabel.SetBinding(Label.TextProperty, new Binding("KalanMiktar"));
            Grid.SetColumn(kalanMiktarLabel, 6);
            grid.Children.Add(kalanMiktarLabel);

            var birimFiyatiLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                FontSize = 10
            };
            birimFiyatiLabel.SetBinding(Label.TextProperty, new Binding("BirimFiyati"));
            Grid.SetColumn(birimFiyatiLabel, 7);
            grid.Children.Add(birimFiyatiLabel);

            // This uses the same right margin of 8 as the remaining-amount label, so the
            // end-aligned total stays clear of the row's right edge.
            var tutarLabel = new Label
            {
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 10,
                Margin = new Thickness(0, 0, 8, 0)
            };
            tutarLabel.SetBinding(Label.TextProperty, new Binding("Tutar"));
            Grid.SetColumn(tutarLabel, 8);
            grid.Children.Add(tutarLabel);

            // The grid becomes the cell's only content, and all its children are already in place
            // when the cell is returned.
            viewCell.View = grid;
            return viewCell;
        }
    }
}
