// Stand-in for Rg.Plugins.Popup, which no package registry serves here: a popup is a page
// kept on its own stack above the current page; pushing and popping send Appearing and
// Disappearing as the platform part of the library does.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions { Center, Top, Bottom, Left, Right }

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public object Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> yigin = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => yigin;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            yigin.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            var sayfa = yigin[yigin.Count - 1];
            yigin.RemoveAt(yigin.Count - 1);
            sayfa.SendDisappearing();
            return Task.CompletedTask;
        }

        // The library's older static form, which PopupCari calls.
        [System.Obsolete]
        public static Task PopAsync() => Instance.PopAsync(true);
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);
    }
}
