// The test harness: per test, a phone (the Terminal platform stand-in) with a new local store in a
// temporary folder, talking through HttpClient.DefaultProxy to a new ERP server stand-in started
// in-process on 127.0.0.1 with an ephemeral port.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using RenraZo.Modull;
using Terminal;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms' state (Application.Current, the dependency and messaging services) is global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenraZo.Tests
{
    public sealed class Oturum : IDisposable
    {
        public readonly WebApplication Sunucu;
        public readonly string Klasor;
        /// <summary>What the start printed (the first pages).</summary>
        public readonly string Acilis;

        public Oturum()
        {
            Klasor = Directory.CreateTempSubdirectory("renrazo-test-").FullName;
            // App keeps the store under LocalApplicationData, which is $XDG_DATA_HOME on Linux, and caches its connection.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Klasor);
            typeof(App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Sunucu = ErpServer.Sunucu.Baslat();
            HttpClient.DefaultProxy = new WebProxy(ErpServer.Sunucu.Adres(Sunucu));
            HttpIzi.Temizle();
            Platform.Baslat();
            Acilis = Platform.Oku();
        }

        /// <summary>Runs the commands in turn and gives all they printed.</summary>
        public string Komut(params string[] satirlar) => string.Concat(satirlar.Select(Platform.Komut));

        /// <summary>Stops the server, then runs the commands: what they printed.</summary>
        public string SunucuKapali(params string[] satirlar)
        {
            Sunucu.StopAsync().GetAwaiter().GetResult();
            return Komut(satirlar);
        }

        public Page Sayfa => Platform.MevcutSayfa;

        public T Gorunum<T>(string ad) where T : class => (T)Platform.Gorunum(ad);

        /// <summary>The stored settings row, read back through the app's store.</summary>
        public Ayar2 Ayar => App.Database.VerileriGetirAsync().Result.First();

        /// <summary>First run: saves the settings page, which returns to the login with DEMO filled in.</summary>
        public string Kur() => Komut("click BtnKaydet");

        /// <summary>Saves the settings and logs in as DEMO: the side menu with the home page.</summary>
        public string Giris() => Kur() + Komut("click BtnGiris");

        public void Dispose()
        {
            Sunucu.StopAsync().GetAwaiter().GetResult();
            SQLite.SQLiteAsyncConnection.ResetPool();
            try { Directory.Delete(Klasor, true); } catch (IOException) { }
        }
    }

    /// <summary>The app's HTTP requests with the server's answer, as "200 http://host/api/…", seen through
    /// the HttpClient's diagnostic events.</summary>
    public sealed class HttpIzi : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static readonly List<string> istekler = new List<string>();
        static readonly IDisposable abonelik = DiagnosticListener.AllListeners.Subscribe(new HttpIzi());

        public static List<string> Istekler { get { lock (istekler) return istekler.ToList(); } }

        public static void Temizle() { lock (istekler) istekler.Clear(); }

        public void OnNext(DiagnosticListener l)
        {
            if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key != "System.Net.Http.Response") return;
            // A request that got no answer (the server stopped) has no response.
            if (!(e.Value.GetType().GetProperty("Response").GetValue(e.Value) is HttpResponseMessage cevap)) return;
            lock (istekler) istekler.Add($"{(int)cevap.StatusCode} {cevap.RequestMessage.RequestUri}");
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
