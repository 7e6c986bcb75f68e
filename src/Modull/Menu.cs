using Xamarin.Forms;

namespace RenraZo.Modull
{
    /// <summary>An entry of the side menu.</summary>
    public class Menu
    {
        public Page Page { get; set; }
        public string MenuTitle { get; set; }
        public string Icon { get; set; }
    }
}
