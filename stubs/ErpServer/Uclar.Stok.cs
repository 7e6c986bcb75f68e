// Stand-in for the ERP's web API (a server that cannot be had here): stock cards, prices, units, depots,
// stock movement lists, favourites, label print jobs.
using static ErpServer.Bicim;

namespace ErpServer;

public static partial class Uclar
{
    const StringComparison OIC = StringComparison.OrdinalIgnoreCase;
    static readonly object[] Bos = Array.Empty<object>();

    public static Dictionary<string, Func<Istek, IResult>> Hepsi()
    {
        var u = new Dictionary<string, Func<Istek, IResult>>(StringComparer.OrdinalIgnoreCase);
        StokUclari(u); CariUclari(u); EvrakUclari(u);
        return u;
    }

    static Hata Yok(string m) => new(404, m);
    static Hata Red(string m) => new(400, m);
    static string YeniGuid() => Guid.NewGuid().ToString();
    static bool Ayni(string a, string b) => VeriDeposu.Ayni(a, b);
    static Stok StokVar(Istek q, string k) => q.V.Stok(q[k]) ?? throw Yok("Stok bulunamadı: " + q[k]);
    static DateTime TarihVeya(Istek q, string k, DateTime yoksa) => q[k] == "" ? yoksa : q.Tarih(k);

    /// <summary>All stocks when the parameter is empty, else the one stock (by code or barcode), else none.</summary>
    static IEnumerable<Stok> Secilen(Istek q, string k)
    {
        if (q[k] == "") return q.V.Stoklar;
        var s = q.V.Stok(q[k]);
        return s == null ? Array.Empty<Stok>() : new[] { s };
    }

    /// <summary>VeriModel of a stock lookup: numbers as JSON numbers, the VAT as its ERP code.</summary>
    static object StokKarti(VeriDeposu v, Stok s, Barkod b) => new
    {
        STOKKODU = s.Kod, STOKISMI = s.Ad, STOKBARKODNO = b?.Kod ?? s.IlkBarkod, STOKBAKIYE = v.Kalan(s.Kod),
        FIYAT = s.SatisFiyat, STOKPREKANDEVERGI = s.Vergi.ToString(), STOKBIRIM1AD = s.Birimler[0],
    };

    /// <summary>A stock row of the app's local lists (StokVT2): quantities and prices as tr-TR text.</summary>
    static object StokSatiri(VeriDeposu v, Stok s) => new
    {
        StokKodu = s.Kod, StokAdi = s.Ad, Birim = s.Birimler[0], KalanStok = Miktar(v.Kalan(s.Kod)),
        BirimFiyati = Para(s.SatisFiyat), BirimFiyatiAlis = Para(s.AlisFiyat), Barkodu = s.IlkBarkod, BarkodNo = s.IlkBarkod,
        Vergi = s.Vergi, Tarihi = s.Tarih.ToString("yyyy-MM-dd"),
    };

    /// <summary>A stock movement with its direction: Tip 0 in (depot = giriş), 1 out (depot = çıkış), 2 both (a transfer).</summary>
    static object HareketSatiri(VeriDeposu v, StokHareketi h) => new
    {
        Tarih = Gun(h.Tarih), EvrakTip = h.EvrakTip.ToString(), EvrakSeri = h.Seri, EvrakSira = h.Sira,
        StokKodu = h.StokKodu, StokAdi = v.StokAdi(h.StokKodu), CariKodu = h.CariKodu, CariAdi = v.CariAdi(h.CariKodu),
        Tip = h.Yon, dep_adi = h.Yon == 2 ? v.DepoAdi(h.CikisDepo) + " > " + v.DepoAdi(h.GirisDepo) : v.DepoAdi(h.Yon == 0 ? h.GirisDepo : h.CikisDepo),
        Miktar = h.Miktar, Tutar = h.Tutar, BelgeNo = h.BelgeNo,
    };

    static void StokUclari(Dictionary<string, Func<Istek, IResult>> u)
    {
        // Lookups by stock code or barcode: a JSON object, or null when not found.
        u["Getir"] = q => { var (s, b) = q.V.Bul(q["code"]); return Json(s == null ? null : StokKarti(q.V, s, b)); };
        u["StokListesiBarkodluDnz"] = q => { var (s, b) = q.V.Bul(q["code"]); return Json(s == null || s.Barkodlar.Count == 0 ? null : StokKarti(q.V, s, b)); };
        u["StokAdetFiyati"] = q => Json(Para(StokVar(q, "stokKodu").SatisFiyat));
        u["ToptanVergi"] = q => Duz(StokVar(q, "stokKodu").Vergi);
        u["DepolardakiStok2Yeni"] = q =>
        {
            var s = q.V.Stok(q["stokkodu"]);
            return Json(s == null ? Bos : q.V.Depolar.Select(d => new { dep_no = d.No, dep_adi = d.Adi, miktar = q.V.Kalan(s.Kod, d.No) }));
        };
        u["StokListesiBirimTipdnz"] = q =>
        {
            var s = q.V.Stok(q["code"]);
            return Json(s == null ? Bos : new object[] { new {
                STOKKODU = s.Kod, STOKBIRIM1AD = s.Birimler[0], STOKBIRIM2AD = s.Birimler[1], STOKBIRIM3AD = s.Birimler[2], STOKBIRIM4AD = s.Birimler[3],
                STOKBIRIM2KATSAYI = s.Katsayilar[1], STOKBIRIM3KATSAYI = s.Katsayilar[2], STOKBIRIM4KATSAYI = s.Katsayilar[3] } });
        };
        // Sale price of one base unit, whichever unit is asked (the line pages multiply it by the quantity already
        // converted to base units), as a tr-TR JSON string; "0,00" when there is no such stock.
        u["BirimFiyatidnz"] = q => Json(Para(q.V.Stok(q["code"])?.SatisFiyat ?? 0));
        u["DoraSayimStokListesi"] = q =>
        {
            var s = q.V.Stok(q["code"]);
            return Json(s == null ? null : new { STOKKOD = s.Kod, ISIM = s.Ad, BIRIMAD = s.Birimler[0], BIRIM1 = s.Katsayilar[0], BIRIM2 = s.Katsayilar[1], BIRIM3 = s.Katsayilar[2], BIRIM4 = s.Katsayilar[3] });
        };
        u["BarBirim"] = q => Json((q.V.Bul(q["code"]).barkod?.Birim ?? 1).ToString());

        u["StokGetirDoraFullBirimFiyatiAlis"] = q => Json(Secilen(q, "code").Select(s => StokSatiri(q.V, s)));
        u["StokGetirDoraFull"] = q => Json(Secilen(q, "code").Select(s => StokSatiri(q.V, s)));
        u["PerakendeUrunListesi"] = q => Json(Secilen(q, "stokKodu").Select(s => StokSatiri(q.V, s)));
        u["DepoListesi"] = q => Json(q.V.Depolar.Select(d => new { dep_no = d.No, dep_adi = d.Adi }));

        u["StokEklemePro"] = q =>
        {
            string kod = q["StokKodu"], ad = q["StokAdi"], barkod = q["Barkodu"];
            if (kod == "" || ad == "") throw Red("Stok kodu ve adı gerekli");
            if (q.V.Stok(kod) != null || barkod != "" && q.V.Stok(barkod) != null) throw new Hata(409, "Bu stok daha önce eklenmiş");
            var s = new Stok { Kod = kod, Ad = ad, Vergi = Math.Clamp(q.Tam("Vergi", 1), 1, 4), SatisFiyat = q.Sayi("fiyat"), Tarih = DateTime.Today };
            if (q["birimAdi"] != "") s.Birimler[0] = q["birimAdi"];
            if (barkod != "") s.Barkodlar.Add(new Barkod { Kod = barkod });
            q.V.Stoklar.Add(s);
            return Duz(s.Kod);
        };

        u["SKKulanilanStoklar"] = q => Json(q.V.Favoriler.Select(q.V.Stok).Where(s => s != null).Select(s => StokSatiri(q.V, s)));
        u["SKKulanilanStoklarCikarma"] = q =>
        {
            var s = StokVar(q, "code");
            if (!bool.TryParse(q["durum"], out var ekle)) throw Red("durum true ya da false olmalı");
            q.V.Favoriler.RemoveAll(k => k == s.Kod);
            if (ekle) q.V.Favoriler.Add(s.Kod);
            return Json(ekle);
        };

        u["StoklarRaporu"] = q =>
        {
            DateTime t1 = TarihVeya(q, "tarih1", DateTime.MinValue), t2 = TarihVeya(q, "tarih2", DateTime.MaxValue);
            var s = q["code"] == "" ? null : StokVar(q, "code");
            return Json(q.V.StokHareketleri.Where(h => (s == null || h.StokKodu == s.Kod) && h.Tarih.Date >= t1 && h.Tarih.Date <= t2)
                .OrderBy(h => h.Tarih).ThenBy(h => h.No).Select(h => HareketSatiri(q.V, h)));
        };
        // A label goes to a printer (a device): the job is recorded with the printer's address.
        u["Etiketyazdirma"] = q =>
        {
            if (q["YaziciYolu"] == "") throw Red("Yazıcı adresi (YaziciYolu) boş");
            if (q["BarkodDegeri"] == "") throw Red("Barkod değeri boş");
            var e = new EtiketIsi
            {
                Guid = YeniGuid(), No = q.V.Sonraki(), ID = q["ID"], StokKodu = q["StokKodu"], StokAdi = q["StokAdi"], Barkod = q["BarkodDegeri"],
                YaziciAdi = q["YaziciAdi"], YaziciYolu = q["YaziciYolu"], Zaman = DateTime.Now,
            };
            q.V.EtiketIsleri.Add(e);
            return Duz(e.Guid);
        };
    }
}
