// Stand-in for the phone platform's screen, which is not rebuilt here: instead of drawing the
// pages, it lists their views as text and finds them by x:Name, text or image file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Terminal
{
    public static partial class Platform
    {
        /// <summary>The pages whose views can be addressed: the top popup, then the shown pages, innermost first.</summary>
        static List<Page> Sayfalar()
        {
            var l = Enumerable.Reverse(Zincir()).ToList();
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null) l.Insert(0, popup);
            return l;
        }

        /// <summary>A page's named views: the fields that XamlG generates for x:Name (or that a page built in code declares).</summary>
        static IEnumerable<(string, Element)> Alanlar(Page p)
        {
            for (var t = p.GetType(); t != null && t.Assembly != typeof(Page).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.Name.Contains('<') && f.GetValue(p) is Element e)
                        yield return (f.Name, e);
        }

        /// <summary>The page's views in order (hidden ones left out), with its toolbar items.</summary>
        static IEnumerable<Element> Agac(Page p) =>
            p.ToolbarItems.Cast<Element>().Concat(p is ContentPage c && c.Content != null ? Alt(c.Content) : Enumerable.Empty<Element>());

        static IEnumerable<Element> Alt(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            yield return e;
            if (e is ListView || e is SfCheckBox) yield break;
            foreach (var c in ((IElementController)e).LogicalChildren)
                foreach (var x in Alt(c)) yield return x;
        }

        static object BulYoksa(string ad)
        {
            var sayfalar = Sayfalar();
            foreach (var s in sayfalar)
                foreach (var (n, e) in Alanlar(s))
                    if (n == ad) return e;
            return sayfalar.FirstOrDefault(s => s.GetType().Name == ad)
                ?? sayfalar.SelectMany(Agac).FirstOrDefault(e => Esles(e, ad));
        }

        static object Bul(string ad) => BulYoksa(ad) ?? throw new KomutHatasi("no view named " + ad);

        static T Gorunum<T>(string ad) where T : class => Bul(ad) as T ?? throw new KomutHatasi($"{ad} is not a {typeof(T).Name}");

        /// <summary>A view without a name is found by its text or its image file (with or without the extension).</summary>
        static bool Esles(Element e, string ad)
        {
            var m = e switch
            {
                Button b => b.Text, Label l => l.Text, MenuItem t => t.Text, SfCheckBox c => c.Text,
                Image i => Dosya(i.Source), ImageButton i => Dosya(i.Source), _ => null,
            };
            return m != null && (m.Trim() == ad || Path.GetFileNameWithoutExtension(m) == ad);
        }

        static string Dosya(ImageSource s) => (s as FileImageSource)?.File;

        /// <summary>The rows of a list, each a cell made from the item template with its item as BindingContext.</summary>
        static List<Cell> Satirlar(ListView l) => ((ITemplatedItemsView<Cell>)l).TemplatedItems.ToList();

        /// <summary>A view in row i of a list on the screen, by its x:Name in the item template or its text.</summary>
        static object SatirdakiGorunum(string ad, int i)
        {
            foreach (var l in Sayfalar().SelectMany(Agac).OfType<ListView>())
            {
                var satirlar = Satirlar(l);
                if (i < 0 || i >= satirlar.Count || !(satirlar[i] is ViewCell h) || h.View == null) continue;
                var o = NameScope.GetNameScope(h)?.FindByName(ad) ?? NameScope.GetNameScope(h.View)?.FindByName(ad) ?? Alt(h.View).FirstOrDefault(e => Esles(e, ad));
                if (o != null) return o;
            }
            return null;
        }

        /// <summary>`show`: the current page's views, the flyout menu and the tabs around it, and the dialogs waiting.</summary>
        static void Goster()
        {
            var adlar = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
            foreach (var s in Sayfalar())
                foreach (var (n, e) in Alanlar(s))
                    adlar.TryAdd(e, n);
            var mevcut = Mevcut();
            Sayfa("PAGE ", mevcut, adlar);
            foreach (var s in PopupNavigation.Instance.PopupStack.Count > 0 ? new List<Page>() : Zincir())
            {
                if (s is FlyoutPage f && f.Flyout != null && f.Flyout != mevcut) Sayfa("MENU ", f.Flyout, adlar);
                if (s is MultiPage<Page> m)
                    Yaz($"TABS {m.GetType().Name}: " + string.Join(" ", m.Children.Select((c, i) => $"[{i}] {c.Title}{(c == m.CurrentPage ? " *" : "")}")));
            }
            foreach (var d in diyaloglar)
                Yaz("WAITING " + (d is AlertArguments a ? $"ALERT {a.Title}: {a.Message} [{a.Accept}] [{a.Cancel}]"
                    : "ACTIONSHEET " + ((ActionSheetArguments)d).Title + ": " + string.Join(" ", Dugmeler((ActionSheetArguments)d).Select(b => $"[{b}]"))));
            if (Acr.UserDialogs.UserDialogs.Instance.YuklemeMetni is string y) Yaz("LOADING " + y);
        }

        static void Sayfa(string baslik, Page p, Dictionary<object, string> adlar)
        {
            if (p == null) return;
            Yaz(baslik + Baslik(p));
            foreach (var e in Agac(p))
            {
                bool dokunulur = e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
                adlar.TryGetValue(e, out var ad);
                var deger = Deger(e) ?? (dokunulur ? "" : null);
                if (deger == null || deger.Length == 0 && ad == null && !dokunulur) continue;
                Yaz($"  {(ad == null ? "" : ad + " ")}{e.GetType().Name}: {deger}{(dokunulur ? " (tap)" : "")}");
                if (e is ListView l)
                {
                    var satirlar = Satirlar(l);
                    for (int i = 0; i < satirlar.Count; i++) Yaz($"    [{i}] {SatirMetni(satirlar[i])}");
                }
            }
        }

        /// <summary>What a view shows: its text, value, selection or check state.</summary>
        static string Deger(Element e) => e switch
        {
            InputView i => $"\"{i.Text}\"" + (string.IsNullOrEmpty(i.Text) && !string.IsNullOrEmpty(i.Placeholder) ? $" ({i.Placeholder})" : ""),
            Label l => l.Text ?? l.FormattedText?.ToString() ?? "",
            Button b => $"[{b.Text}]",
            MenuItem m => $"[{m.Text}]",
            Picker p => (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "-")
                + (p.Items.Count > 0 ? "  {" + string.Join(" ", p.Items.Select((x, i) => $"{i}:{x}")) + "}" : ""),
            DatePicker d => d.Date.ToString("yyyy-MM-dd"),
            TimePicker t => t.Time.ToString(@"hh\:mm"),
            SfCheckBox c => (c.IsChecked == true ? "[x] " : "[ ] ") + c.Text,
            CheckBox c => c.IsChecked ? "[x]" : "[ ]",
            Switch s => s.IsToggled ? "[x]" : "[ ]",
            ImageButton i => Dosya(i.Source),
            Image i when i.GestureRecognizers.Count > 0 => Dosya(i.Source),
            ListView l => Satirlar(l).Count + " rows",
            _ => null,
        };

        static string SatirMetni(Cell h) => h switch
        {
            ViewCell v when v.View != null => string.Join(" | ", Alt(v.View).Select(Deger).Where(s => !string.IsNullOrEmpty(s))),
            TextCell t => t.Text + (string.IsNullOrEmpty(t.Detail) ? "" : " | " + t.Detail),
            _ => h.BindingContext?.ToString(),
        };
    }
}
