// Stand-in for the phone platform (Xamarin.Forms on Android) and its camera scanner, which are not
// rebuilt here: no renderer draws anything. It sets Xamarin.Forms up, starts the app as the phone
// would, keeps the page stack and sends Appearing/Disappearing as a platform does, answers the
// dialogs, and drives the views by text commands, pumping the main loop until the app is idle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RenraZo;
using RenraZo.QRServis;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Terminal
{
    public static partial class Platform
    {
        /// <summary>How long one command may keep the app busy before the loop gives up waiting.</summary>
        public static TimeSpan ZamanAsimi = TimeSpan.FromSeconds(30);
        public static AnaDongu Dongu { get; private set; } = new AnaDongu();
        public static Kamera Kamera { get; } = new Kamera();
        public static App Uygulama { get; private set; }
        /// <summary>The exceptions that would have crashed the app on the phone.</summary>
        public static List<Exception> Cokmeler { get; } = new List<Exception>();
        public static bool CikisIstendi;
        /// <summary>The page that commands address (for tests).</summary>
        public static Page MevcutSayfa => Mevcut();
        /// <summary>A view of the pages on the screen by x:Name, text or image file, else null (for tests).</summary>
        public static object Gorunum(string ad) => BulYoksa(ad);

        /// <summary>Where an alert's output goes as soon as it is shown (the console), or null: then Oku gives it.</summary>
        public static Action<string> Aninda;

        // The phone's tr-TR formats numbers ({0:N}) with two decimals; .NET's data here gives three.
        static readonly CultureInfo tr = new CultureInfo("tr-TR") { NumberFormat = { NumberDecimalDigits = 2 } };
        /// <summary>The phone's language and region: tr-TR at each start; a test may set another (a device with slashed dates).</summary>
        public static CultureInfo Kultur = tr;
        static readonly object abone = new object();
        static readonly StringBuilder cikti = new StringBuilder();
        static readonly List<object> diyaloglar = new List<object>();
        static readonly List<Page> modallar = new List<Page>();
        static readonly List<Page> gosterilen = new List<Page>();
        static Page sonSayfa;
        static int takilan;
        static bool kuruldu;

        /// <summary>Sets Xamarin.Forms up as the platform does at the start of the process (once).</summary>
        public static void Kur()
        {
            if (kuruldu) return;
            kuruldu = true;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = tr;
            Device.PlatformServices = new Servisler();
            Device.Info = new Cihaz();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Kaynaklar>();
            DependencyService.RegisterSingleton<IQrScanningService>(Kamera);
            MessagingCenter.Subscribe<Page, AlertArguments>(abone, Page.AlertSignalName, (_, a) => Uyari(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(abone, Page.ActionSheetSignalName, (_, a) => Secenekler(a));
        }

        /// <summary>Starts a new App as the phone does (the previous one, its loop and its dialogs are dropped).</summary>
        public static App Baslat()
        {
            Kur();
            Dongu = new AnaDongu();
            modallar.Clear(); gosterilen.Clear(); diyaloglar.Clear(); Cokmeler.Clear();
            Kamera.Sifirla();
            sonSayfa = null; takilan = 0; CikisIstendi = false; Uygulama = null; Kultur = tr;
            Calistir(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync();
                var app = new App();
                app.NavigationProxy.Inner = new Gezinti();
                Uygulama = app;
                app.SendStart();
            });
            return Uygulama;
        }

        /// <summary>Runs one command line, pumps the main loop until the app is idle, and gives what it printed.</summary>
        public static string Komut(string satir)
        {
            satir = satir.Trim();
            int bosluk = satir.IndexOf(' ');
            string ad = (bosluk < 0 ? satir : satir.Substring(0, bosluk)).ToLowerInvariant();
            string arg = bosluk < 0 ? "" : satir.Substring(bosluk + 1).Trim();
            if (ad.Length > 0) Calistir(() => Yurut(ad, arg));
            return Oku();
        }

        /// <summary>Gives and clears what was printed since the last call.</summary>
        public static string Oku()
        {
            var s = cikti.ToString();
            cikti.Clear();
            return s;
        }

        public static void Yaz(string satir) => cikti.AppendLine(satir);

        static void Yurut(string ad, string arg)
        {
            switch (ad)
            {
                case "show": Goster(); break;
                case "type": { var (n, metin) = Ayir(arg); Gorunum<InputView>(n).Text = metin; break; }
                case "enter":
                    switch (Bul(arg))
                    {
                        case Entry e: e.SendCompleted(); break;
                        case Editor e: e.SendCompleted(); break;
                        case SearchBar s: s.OnSearchButtonPressed(); break;
                        default: throw new KomutHatasi(arg + " is not an Entry, Editor or SearchBar");
                    }
                    break;
                case "click": Tikla(arg); break;
                case "pick": { var (n, i) = SayiAyir(arg) ?? throw new KomutHatasi("pick NAME N"); Sec(Bul(n), i); break; }
                case "check":
                    switch (Bul(arg))
                    {
                        case SfCheckBox c: c.IsChecked = c.IsChecked != true; break;
                        case CheckBox c: c.IsChecked = !c.IsChecked; break;
                        case Switch s: s.IsToggled = !s.IsToggled; break;
                        default: throw new KomutHatasi(arg + " is not a check box or switch");
                    }
                    break;
                case "date":
                    {
                        var (n, t) = Ayir(arg);
                        if (!DateTime.TryParseExact(t, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var tarih))
                            throw new KomutHatasi("date NAME yyyy-MM-dd");
                        Gorunum<DatePicker>(n).Date = tarih;
                        break;
                    }
                case "scan": Kamera.Oku(arg); break;
                case "answer": Cevapla(arg); break;
                case "back": Geri(); break;
                case "quit": CikisIstendi = true; break;
                default: throw new KomutHatasi("commands: show, type NAME TEXT, enter NAME, click NAME [ROW], pick NAME N, check NAME, date NAME yyyy-MM-dd, scan CODE, answer TEXT, back, quit");
            }
        }

        /// <summary>Runs the action on the main loop as the main thread, then pumps until idle.</summary>
        static void Calistir(Action is_)
        {
            var eski = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Dongu);
            Dongu.Iplik = Environment.CurrentManagedThreadId;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = Kultur;
            try
            {
                Guvenli(is_);
                Pompala();
            }
            finally { SynchronizationContext.SetSynchronizationContext(eski); }
        }

        static void Guvenli(Action is_)
        {
            try { is_(); Esitle(); }
            catch (KomutHatasi h) { Yaz("ERROR " + h.Message); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Cokmeler.Add(e);
                Yaz("CRASH " + e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>Runs what the loop holds until it is empty and no handler still runs, except one waiting
        /// for the user (an alert, an action sheet, the camera). A handler that never ends is given up after ZamanAsimi.</summary>
        static void Pompala()
        {
            var son = DateTime.UtcNow + ZamanAsimi;
            while (true)
            {
                if (Dongu.Islem < takilan) takilan = Dongu.Islem;
                if (!Dongu.Kuyruk.TryTake(out var is_))
                {
                    if (Dongu.Islem <= takilan || diyaloglar.Count > 0 || Kamera.Bekliyor) return;
                    var kalan = son - DateTime.UtcNow;
                    if (kalan <= TimeSpan.Zero || !Dongu.Kuyruk.TryTake(out is_, kalan))
                    {
                        Yaz($"TIMEOUT {Dongu.Islem - takilan} handler(s) still running");
                        takilan = Dongu.Islem;
                        return;
                    }
                }
                Guvenli(is_);
            }
        }

        /// <summary>The pages on the screen: the top modal page (else the main page) and, through each
        /// container, its shown page (a flyout page shows its flyout and its detail).</summary>
        static List<Page> Zincir()
        {
            var l = new List<Page>();
            for (Page p = modallar.Count > 0 ? modallar[modallar.Count - 1] : Uygulama?.MainPage; p != null;)
            {
                l.Add(p);
                if (p is FlyoutPage f)
                {
                    if (f.Flyout != null) l.Add(f.Flyout);
                    p = f.Detail;
                }
                else p = (p as IPageContainer<Page>)?.CurrentPage;
            }
            return l;
        }

        /// <summary>The page that commands address: the top popup, else the innermost shown page.</summary>
        static Page Mevcut() => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Zincir().LastOrDefault();

        /// <summary>Sends Disappearing to the pages that left the screen and Appearing to those that came,
        /// as the renderers do when they are detached and attached.</summary>
        static void Esitle()
        {
            for (int tur = 0; tur < 100; tur++)
            {
                var yeni = Zincir();
                var giden = gosterilen.LastOrDefault(p => !yeni.Contains(p));
                if (giden != null) { gosterilen.Remove(giden); giden.SendDisappearing(); continue; }
                var gelen = yeni.FirstOrDefault(p => !gosterilen.Contains(p));
                if (gelen == null) break;
                gosterilen.Add(gelen);
                gelen.IsPlatformEnabled = true;
                gelen.SendAppearing();
            }
            var mevcut = Mevcut();
            if (mevcut == null || mevcut == sonSayfa) return;
            mevcut.IsPlatformEnabled = true;
            sonSayfa = mevcut;
            Yaz("PAGE " + Baslik(mevcut));
        }

        static string Baslik(Page p) => string.IsNullOrEmpty(p.Title) ? p.GetType().Name : $"{p.Title} ({p.GetType().Name})";

        static void Uyari(AlertArguments a)
        {
            var dugmeler = new[] { a.Accept, a.Cancel }.Where(d => d != null).ToList();
            Yaz($"ALERT {a.Title}: {a.Message} " + string.Join(" ", dugmeler.Select(d => $"[{d}]")));
            // Written out at once: the app may end the process right after it (the single-device check).
            Aninda?.Invoke(Oku());
            if (dugmeler.Count > 1) diyaloglar.Add(a);
            else Dongu.Post(_ => a.SetResult(a.Accept != null), null);
        }

        static void Secenekler(ActionSheetArguments a)
        {
            Yaz($"ACTIONSHEET {a.Title}: " + string.Join(" ", Dugmeler(a).Select(d => $"[{d}]")));
            diyaloglar.Add(a);
        }

        static IEnumerable<string> Dugmeler(ActionSheetArguments a) =>
            (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(d => d != null);

        /// <summary>Presses the button of that text on the last dialog shown.</summary>
        static void Cevapla(string metin)
        {
            if (diyaloglar.Count == 0) throw new KomutHatasi("no alert or action sheet is waiting");
            var d = diyaloglar[diyaloglar.Count - 1];
            bool Esit(string b) => b != null && string.Compare(b.Trim(), metin, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase) == 0;
            if (d is AlertArguments a)
            {
                if (!Esit(a.Accept) && !Esit(a.Cancel)) throw new KomutHatasi($"buttons: [{a.Accept}] [{a.Cancel}]");
                diyaloglar.Remove(d);
                a.SetResult(Esit(a.Accept));
            }
            else
            {
                var s = (ActionSheetArguments)d;
                var dugme = Dugmeler(s).FirstOrDefault(Esit) ?? throw new KomutHatasi("buttons: " + string.Join(" ", Dugmeler(s).Select(b => $"[{b}]")));
                diyaloglar.Remove(d);
                s.SetResult(dugme);
            }
        }

        /// <summary>The hardware back button: closes the top popup, else asks the pages (a navigation page
        /// pops), else closes the top modal page.</summary>
        static void Geri()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) { PopupNavigation.Instance.PopAsync(); return; }
            var ust = modallar.Count > 0 ? modallar[modallar.Count - 1] : Uygulama.MainPage;
            if (ust.SendBackButtonPressed()) return;
            if (modallar.Count > 0) Uygulama.NavigationProxy.PopModalAsync();
            else Yaz("BACK the app goes to the background");
        }

        static void Tikla(string arg)
        {
            var o = BulYoksa(arg) ?? (SayiAyir(arg) is var (n, i) ? SatirdakiGorunum(n, i) : null) ?? throw new KomutHatasi("no view named " + arg);
            switch (o)
            {
                case Button b: b.SendClicked(); return;
                case ImageButton b: b.SendClicked(); return;
                case IMenuItemController m: m.Activate(); return;
            }
            for (var e = o as Element; e != null; e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer t)
                {
                    t.SendTapped(v);
                    return;
                }
            throw new KomutHatasi(arg + " cannot be clicked");
        }

        /// <summary>Picks the item of a picker, the row of a list (selects and taps it), the tab of a tabbed page.</summary>
        static void Sec(object o, int i)
        {
            switch (o)
            {
                case Picker p:
                    Aralik(i, p.Items.Count);
                    p.SelectedIndex = i;
                    break;
                case ListView l:
                    var satirlar = Satirlar(l);
                    Aralik(i, satirlar.Count);
                    l.NotifyRowTapped(i, satirlar[i]);
                    break;
                case MultiPage<Page> m:
                    Aralik(i, m.Children.Count);
                    m.CurrentPage = m.Children[i];
                    break;
                default: throw new KomutHatasi("pick works on a Picker, a ListView or a TabbedPage");
            }
        }

        static void Aralik(int i, int n)
        {
            if (i < 0 || i >= n) throw new KomutHatasi($"{i} is out of 0..{n - 1}");
        }

        static (string, string) Ayir(string arg)
        {
            int b = arg.IndexOf(' ');
            return b < 0 ? (arg, "") : (arg.Substring(0, b), arg.Substring(b + 1));
        }

        /// <summary>"NAME N" → (NAME, N), else null.</summary>
        static (string, int)? SayiAyir(string arg)
        {
            int b = arg.LastIndexOf(' ');
            return b > 0 && int.TryParse(arg.Substring(b + 1), out var i) ? (arg.Substring(0, b).Trim(), i) : ((string, int)?)null;
        }

        sealed class KomutHatasi : Exception
        {
            public KomutHatasi(string m) : base(m) { }
        }

        /// <summary>The platform's navigation below the app: the modal stack over the main page.</summary>
        sealed class Gezinti : INavigation
        {
            static Exception Kuresel() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            public IReadOnlyList<Page> ModalStack => modallar;
            public IReadOnlyList<Page> NavigationStack => new List<Page>();
            public Task PushModalAsync(Page page) => PushModalAsync(page, true);
            public Task PushModalAsync(Page page, bool animated) { modallar.Add(page); return Task.CompletedTask; }
            public Task<Page> PopModalAsync() => PopModalAsync(true);
            public Task<Page> PopModalAsync(bool animated)
            {
                if (modallar.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
                var p = modallar[modallar.Count - 1];
                modallar.RemoveAt(modallar.Count - 1);
                return Task.FromResult(p);
            }
            public Task PushAsync(Page page) => throw Kuresel();
            public Task PushAsync(Page page, bool animated) => throw Kuresel();
            public Task<Page> PopAsync() => throw Kuresel();
            public Task<Page> PopAsync(bool animated) => throw Kuresel();
            public Task PopToRootAsync() => throw Kuresel();
            public Task PopToRootAsync(bool animated) => throw Kuresel();
            public void InsertPageBefore(Page page, Page before) => throw Kuresel();
            public void RemovePage(Page page) => throw Kuresel();
        }
    }
}
