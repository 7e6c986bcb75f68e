// Stand-in for the Syncfusion.Core.XForms controls, which no package registry serves here:
// plain Xamarin.Forms views with only the members that the app sets.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ViewPosition { Inside, Outside }
    public enum ContainerType { Filled, Outlined, None }

    /// <summary>Holds an input view with optional views before and after it.</summary>
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        readonly StackLayout yigin = new StackLayout { Orientation = StackOrientation.Horizontal };
        View leadingView, inputView, trailingView;

        public SfTextInputLayout() { Content = yigin; }

        public View LeadingView { get => leadingView; set { leadingView = value; Diz(); } }
        public View InputView { get => inputView; set { inputView = value; Diz(); } }
        public View TrailingView { get => trailingView; set { trailingView = value; Diz(); } }
        public ViewPosition LeadingViewPosition { get; set; }
        public ViewPosition TrailingViewPosition { get; set; }
        /// <summary>
        /// These are only stored and nothing here reads them, so the focus colours, container
        /// outline and password toggle have no effect, unlike in Syncfusion's control.
        /// </summary>
        public Color FocusedColor { get; set; }
        public Color UnfocusedColor { get; set; }
        public Color ContainerBackgroundColor { get; set; }
        public ContainerType ContainerType { get; set; }
        public double OutlineCornerRadius { get; set; }
        public double UnfocusedStrokeWidth { get; set; }
        public bool EnablePasswordVisibilityToggle { get; set; }

        void Diz()
        {
            yigin.Children.Clear();
            foreach (var v in new[] { leadingView, inputView, trailingView })
                if (v != null) yigin.Children.Add(v);
        }
    }
}

namespace Syncfusion.XForms.Border
{
    /// <summary>A content holder with a border.</summary>
    public class SfBorder : ContentView
    {
        /// <summary>
        /// These are only stored, so no border or rounded corners are drawn, unlike Syncfusion's
        /// SfBorder.
        /// </summary>
        public Thickness CornerRadius { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
    }
}

namespace Syncfusion.XForms.Core
{
    /// <summary>A thickness per idiom and orientation; as a markup extension it gives the phone portrait value.</summary>
    public class OnPlatformOrientationThickness : IMarkupExtension<Thickness>
    {
        public Thickness PhonePortrait { get; set; }
        public Thickness PhoneLandscape { get; set; }
        public Thickness TabletPortrait { get; set; }
        public Thickness TabletLandscape { get; set; }
        public Thickness Desktop { get; set; }

        public Thickness ProvideValue(IServiceProvider serviceProvider)
        {
            if (Device.Idiom == TargetIdiom.Desktop) return Desktop;
            return Device.Idiom == TargetIdiom.Tablet ? TabletPortrait : PhonePortrait;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        public static implicit operator Thickness(OnPlatformOrientationThickness deger) => deger.ProvideValue(null);
    }
}
