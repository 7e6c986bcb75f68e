// Stand-in for the phone platform (Xamarin.Forms on Android) and its camera scanner, which are not
// rebuilt here: the services that a platform gives Xamarin.Forms, the single main-thread loop, and
// the camera that returns the codes given by the `scan` command.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RenraZo.QRServis;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Terminal
{
    /// <summary>The main thread's loop: everything posted to it runs on the thread that pumps it.
    /// It counts the async void handlers still running, to tell when the app is idle.</summary>
    public sealed class AnaDongu : SynchronizationContext
    {
        public readonly BlockingCollection<Action> Kuyruk = new BlockingCollection<Action>();
        public int Iplik, Islem;

        public override void Post(SendOrPostCallback d, object state) => Kuyruk.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == Iplik) { d(state); return; }
            using var bitti = new ManualResetEventSlim();
            Post(_ => { try { d(state); } finally { bitti.Set(); } }, null);
            bitti.Wait();
        }

        public override void OperationStarted() => Interlocked.Increment(ref Islem);
        public override void OperationCompleted() => Interlocked.Decrement(ref Islem);
        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>What the Android platform gives Xamarin.Forms through Device.PlatformServices.</summary>
    sealed class Servisler : IPlatformServices
    {
        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != Platform.Dongu.Iplik;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Platform.Dongu.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var dongu = Platform.Dongu;
            Timer zamanlayici = null;
            zamanlayici = new Timer(_ => dongu.Post(__ => { if (!callback()) zamanlayici.Dispose(); }, null), null, interval, interval);
        }

        public Ticker CreateTicker() => new Tik();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new Depo();
        public void OpenUriAction(Uri uri) => Platform.Yaz("URI " + uri);
        public void QuitApplication() => Platform.CikisIstendi = true;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        // Android's sizes in dp for the named sizes of a text.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Header => 96, NamedSize.Caption => 12, _ => 14,
        };

        /// <summary>The animation clock: ticks on the main loop while an animation runs.</summary>
        sealed class Tik : Ticker
        {
            Timer zamanlayici;
            protected override void EnableTimer()
            {
                var dongu = Platform.Dongu;
                zamanlayici = new Timer(_ => dongu.Post(__ => SendSignals(16), null), null, 16, 16);
            }
            protected override void DisableTimer() => zamanlayici?.Dispose();
        }

        /// <summary>The app's private file store, in the local application data folder.</summary>
        sealed class Depo : IIsolatedStorageFile
        {
            static string Yol(string yol) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RenraZo.store", yol);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Yol(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Yol(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Yol(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Yol(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Yol(path)));
                return Task.FromResult<Stream>(new FileStream(Yol(path), mode, access, share));
            }
        }
    }

    /// <summary>A phone's screen: 1080x1920 pixels at 2.625 pixels per dp.</summary>
    sealed class Cihaz : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);
        public override double ScalingFactor => 2.625;
    }

    /// <summary>The platform's system styles; the app uses none of them.</summary>
    sealed class Kaynaklar : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The camera scanner: ScanAsync gives the next code of a `scan` command, or waits for one.</summary>
    public sealed class Kamera : IQrScanningService
    {
        readonly Queue<string> kodlar = new Queue<string>();
        TaskCompletionSource<string> bekleyen;

        public bool Bekliyor => bekleyen != null;

        public Task<string> ScanAsync()
        {
            if (kodlar.Count > 0) return Task.FromResult(kodlar.Dequeue());
            Platform.Yaz("CAMERA waiting for a code (scan CODE)");
            bekleyen = new TaskCompletionSource<string>();
            return bekleyen.Task;
        }

        public void Oku(string kod)
        {
            var b = bekleyen;
            bekleyen = null;
            if (b != null) b.SetResult(kod); else kodlar.Enqueue(kod);
        }

        public void Sifirla() { kodlar.Clear(); bekleyen = null; }
    }
}
