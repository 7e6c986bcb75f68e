// Stand-in for Acr.UserDialogs, which no package registry serves here: the loading dialog
// only records whether it is shown and with which text.
namespace Acr.UserDialogs
{
    public enum MaskType { Black, Gradient, Clear, None }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public string YuklemeMetni { get; private set; }

        public void ShowLoading(string title = null, MaskType? maskType = null) => YuklemeMetni = title ?? "";

        public void HideLoading() => YuklemeMetni = null;
    }
}
