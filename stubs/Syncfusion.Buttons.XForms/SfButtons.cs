// Stand-in for the Syncfusion.Buttons.XForms controls, which no package registry serves here:
// plain Xamarin.Forms views with only the members that the app uses.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>A button; CornerRadius is a Thickness as in the original.</summary>
    public class SfButton : Button
    {
        public new Thickness CornerRadius
        {
            get => new Thickness(base.CornerRadius);
            set => base.CornerRadius = (int)value.Left;
        }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public bool? IsChecked { get; set; }
    }

    /// <summary>A check box with a caption that raises StateChanged when IsChecked changes.</summary>
    public class SfCheckBox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false,
            propertyChanged: (b, eski, yeni) => ((SfCheckBox)b).StateChanged?.Invoke(b, new StateChangedEventArgs { IsChecked = (bool?)yeni }));

        readonly Label etiket = new Label();

        public SfCheckBox() { Content = etiket; }

        public event EventHandler<StateChangedEventArgs> StateChanged;
        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => etiket.Text; set => etiket.Text = value; }
        public Color TextColor { get => etiket.TextColor; set => etiket.TextColor = value; }
        public Color CheckedColor { get; set; }
    }
}
