// Stand-in for the ERP's web API (a server that cannot be had here): hosting, routing of
// api/DoraFonksiyon/NAME and api/PritevioFonksiyon/NAME (path only, any host, with or without a trailing slash),
// reading the query and writing answers in the shapes the app parses.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace ErpServer;

public static class Sunucu
{
    /// <summary>Builds a server with a fresh store loaded from the seed (default: seed.json next to this assembly) and starts it.</summary>
    public static WebApplication Baslat(string url = "http://127.0.0.1:0", string seedYolu = null)
    {
        var veri = VeriDeposu.Yukle(seedYolu ?? Path.Combine(Klasor(), "seed.json"));
        var b = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = Klasor() });
        b.Logging.ClearProviders();
        b.WebHost.UseUrls(url);
        b.Services.AddSingleton(veri);
        var app = b.Build();
        var uclar = Uclar.Hepsi();
        app.MapGet("/api/{grup}/{ad}", (string grup, string ad, HttpRequest r) => Cevapla(grup, ad, r, veri, uclar));
        app.MapFallback((HttpRequest r) => Results.Text("Bulunamadı: " + r.Path, statusCode: 404));
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>The address the server actually listens on, e.g. http://127.0.0.1:41235.</summary>
    public static string Adres(WebApplication app) =>
        app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

    /// <summary>The server's store (for tests: what a job wrote).</summary>
    public static VeriDeposu Veri(WebApplication app) => app.Services.GetRequiredService<VeriDeposu>();

    static string Klasor()
    {
        var d = Path.GetDirectoryName(typeof(Sunucu).Assembly.Location);
        return string.IsNullOrEmpty(d) ? AppContext.BaseDirectory : d;
    }

    static IResult Cevapla(string grup, string ad, HttpRequest r, VeriDeposu v, Dictionary<string, Func<Istek, IResult>> uclar)
    {
        if (!(grup.Equals("DoraFonksiyon", StringComparison.OrdinalIgnoreCase) || grup.Equals("PritevioFonksiyon", StringComparison.OrdinalIgnoreCase))
            || !uclar.TryGetValue(ad, out var h))
            return Results.Text("Bilinmeyen fonksiyon: " + grup + "/" + ad, statusCode: 404);
        try { lock (v) return h(new Istek(r.Query, v)); }
        catch (Hata e) { return Results.Text(e.Message, statusCode: e.Kod); }
        catch (FormatException e) { return Results.Text(e.Message, statusCode: 400); }
        catch (Exception e) { return Results.Text(e.GetType().Name + ": " + e.Message, statusCode: 500); }
    }
}

/// <summary>A refusal: the app sees a non-2xx answer, as from the real API.</summary>
public class Hata : Exception
{
    public int Kod;
    public Hata(int kod, string mesaj) : base(mesaj) { Kod = kod; }
}

/// <summary>One call: the query (keys as sent, case-insensitive, values trimmed, first value of a repeated key) and the store.</summary>
public class Istek
{
    readonly Dictionary<string, string> q = new(StringComparer.OrdinalIgnoreCase);
    public readonly VeriDeposu V;
    public Istek(IQueryCollection c, VeriDeposu v)
    {
        V = v;
        foreach (var kv in c)
        {
            var k = kv.Key;
            if (k != "" && !q.ContainsKey(k)) q[k] = (kv.Value.FirstOrDefault() ?? "").Trim();
        }
    }
    public string this[string k] => q.TryGetValue(k, out var s) ? s : "";
    /// <summary>A value that the app may pass on as raw answer text, JSON quotes included.</summary>
    public string Yalin(string k) => this[k].Trim('"', ' ', '\\');
    public decimal Sayi(string k) => Bicim.Sayi(this[k]);
    public int Tam(string k, int yoksa = 0) => int.TryParse(Yalin(k), out var n) ? n : yoksa;
    public DateTime Tarih(string k) => Bicim.Tarih(this[k]);
}

/// <summary>Numbers and dates as the Turkish device writes and reads them.</summary>
public static class Bicim
{
    public static readonly NumberFormatInfo TR = TrBicim();
    static NumberFormatInfo TrBicim()
    {
        var f = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
        f.NumberDecimalSeparator = ","; f.NumberGroupSeparator = ".";
        return f;
    }
    static readonly JsonSerializerOptions Yazma = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>"1.234,56" / "2,5" (tr-TR), or "12.5" (a '.' decimal, e.g. after Replace(',', '.')).</summary>
    public static decimal Sayi(string s)
    {
        s = (s ?? "").Replace("\"", "").Replace(" ", "");
        if (s == "") return 0;
        if (s.Contains(',')) s = s.Replace(".", "").Replace(',', '.');
        else if (s.Count(c => c == '.') > 1) { int i = s.LastIndexOf('.'); s = s[..i].Replace(".", "") + s[i..]; }
        if (!decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) throw new FormatException("Sayı değil: " + s);
        return d;
    }

    static readonly string[] Tarihler = { "yyyy-MM-dd", "yyyy-M-d", "dd.MM.yyyy", "d.M.yyyy", "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy", "yyyy.MM.dd", "yyyyMMdd", "M/d/yyyy" };
    public static DateTime Tarih(string s)
    {
        s = (s ?? "").Trim().Trim('"');
        if (s == "") return DateTime.Today;
        var g = s.Split('T', ' ')[0];
        if (DateTime.TryParseExact(g, Tarihler, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t)) return t;
        throw new FormatException("Tarih değil: " + s);
    }

    public static string Para(decimal d) => d.ToString("N2", TR);
    public static string Miktar(decimal d) => d.ToString("0.###", TR);
    public static string Nokta(decimal d) => d.ToString("0.00##", CultureInfo.InvariantCulture);
    public static string Gun(DateTime t) => t.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
    public static string Iso(DateTime t) => t.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

    /// <summary>JSON (an array, an object, a quoted string, or null), property names as written.</summary>
    public static IResult Json(object o) => Results.Text(JsonSerializer.Serialize(o, Yazma), "application/json; charset=utf-8");
    /// <summary>A bare value: a number or a GUID without quotes.</summary>
    public static IResult Duz(object o) => Results.Text(Convert.ToString(o, CultureInfo.InvariantCulture), "text/plain; charset=utf-8");
}
