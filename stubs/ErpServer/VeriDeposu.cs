// Stand-in for the ERP's web API (a server that cannot be had here): the in-memory ERP data, loaded from
// seed.json, and what is computed from it (depot balances, customer balances, open orders, next numbers).
using System.Text.Json;

namespace ErpServer;

public class Firma { public int No; public string Adi = ""; }
public class Depo { public int No; public string Adi = ""; }
public class KodAd { public string Kod = "", Adi = ""; }
public class Personel { public string Kod = "", Adi = "", Soyadi = ""; }
public class Kullanici { public string KullaniciAdi = "", OnlineKod; public List<string> Yetkiler = new(); }

/// <summary>A barcode of a stock: its unit (1-4) and, for textile variants, colour and size numbers (1-based).</summary>
public class Barkod { public string Kod = ""; public int Birim = 1, Renk, Beden; }

/// <summary>Stock card. Units 2-4 have negative factors in the ERP's convention: -12 = 12 base units.</summary>
public class Stok
{
    public string Kod = "", Ad = "";
    public string[] Birimler = { "ADET", "", "", "" };
    public decimal[] Katsayilar = { 1, 0, 0, 0 };
    public int Vergi = 1; // VAT code: 1=0 %, 2=1 %, 3=8 %, 4=18 %
    public decimal SatisFiyat, AlisFiyat;
    public DateTime Tarih;
    public List<Barkod> Barkodlar = new();
    public string IlkBarkod => Barkodlar.FirstOrDefault(b => b.Renk == 0)?.Kod ?? Barkodlar.FirstOrDefault()?.Kod ?? "";
}

public class Cari
{
    public string Kod = "", Unvan = "", Telefon = "", VergiDairesi = "", VergiNo = "", BolgeKodu = "", GrupKodu = "",
        TemsilciKodu = "", SatisFiyatKodu = "";
    public int HareketTipi, BaglantiTipi; // 0 = alıcı (customer), 1 = satıcı (supplier)
    public decimal KrediLimiti;
    public DateTime Tarih;
}

public class Hucre { public int Renk, Beden; public decimal Miktar; }

/// <summary>An order line (SIPARISLER). Tip 0 = alınan (received, sales), 1 = verilen (given, purchase).</summary>
public class SiparisSatiri
{
    public string Guid = "", GrupGuid = "", Seri = "", CariKodu = "", StokKodu = "", Plasiyer = "", SorumlulukMerkezi = "",
        OdemePlani = "0", BirimAdi = "";
    public int Tip, Sira, SatirNo, DepoNo = 1, No;
    public DateTime Tarih;
    public decimal Miktar, Teslim, BirimFiyat, VergiOrani, Iskonto;
    public List<Hucre> Hucreler = new();
    public decimal Kalan => Miktar - Teslim;
}

/// <summary>A stock movement (STOK_HAREKETLERI). Tip 0 = giriş, 1 = çıkış, 2 = depolar arası transfer.</summary>
public class StokHareketi
{
    public string Guid = "", Seri = "", StokKodu = "", CariKodu = "", BelgeNo = "", FatUuid = "", SiparisGuid = "",
        Plasiyer = "", SorumlulukMerkezi = "", OdemePlani = "";
    public int No, EvrakTip, Tip, Cins, Sira, GirisDepo, CikisDepo;
    public bool Iade;
    public DateTime Tarih;
    public decimal Miktar, Tutar, Iskonto;

    /// <summary>Direction: 0 in, 1 out, 2 transfer. A return invoice (evrak tip 3/4 with iade) goes the other way.</summary>
    public int Yon => Tip == 2 ? 2 : Iade && (EvrakTip == 3 || EvrakTip == 4) ? 1 - Tip : Tip;

    /// <summary>Change of the stock in a depot (0 = all depots).</summary>
    public decimal Etki(int depo)
    {
        decimal m = 0;
        if (Yon != 1 && (depo == 0 || GirisDepo == depo)) m += Miktar;
        if (Yon != 0 && (depo == 0 || CikisDepo == depo)) m -= Miktar;
        return m;
    }
}

/// <summary>A customer account movement (CARI_HESAP_HAREKETLERI). Tip 0 = borç, 1 = alacak; Cinsi 0 nakit, 1 çek, 2 senet, 6 fatura.</summary>
public class CariHareketi
{
    public string Guid = "", CariKodu = "", Seri = "", Aciklama = "", Plasiyer = "", SorumlulukMerkezi = "";
    public int No, EvrakTip, Sira, Cinsi, Tip;
    public bool Iade;
    public DateTime Tarih;
    public decimal Meblag;
    public decimal[] Vergi = new decimal[4];
    public decimal Tutar => Meblag + Vergi.Sum();
    public bool Borc => (Tip == 0) != Iade;
}

public class SayimSatiri
{
    public string Guid = "", DepoAdi = "", Seri = "", StokKodu = "", Barkod = "", UrunAdi = "";
    public int No, DepoNo, Sira, Birim = 1;
    public DateTime Tarih;
    public decimal Miktar;
}

public class EvrakAciklamasi { public int EvrakTip, Sira; public string Seri = "", Acik1 = "", Acik2 = "", Acik3 = ""; }
public class EIrsaliye { public string Guid = "", Seri = ""; public int EvrakTip, Sira; public DateTime Zaman; }
public class EtiketIsi
{
    public string Guid = "", ID = "", StokKodu = "", StokAdi = "", Barkod = "", YaziciAdi = "", YaziciYolu = "";
    public int No;
    public DateTime Zaman;
}

/// <summary>The ERP's data. Every endpoint reads and writes it under lock(this).</summary>
public class VeriDeposu
{
    public Firma Firma = new();
    public List<Depo> Depolar = new();
    public List<Stok> Stoklar = new();
    public List<Cari> Cariler = new();
    public List<Personel> Personeller = new();
    public List<KodAd> Bolgeler = new(), Gruplar = new(), SorumlulukMerkezleri = new();
    public List<string> Renkler = new(), Bedenler = new(), Favoriler = new();
    public List<Kullanici> Kullanicilar = new();
    public List<SiparisSatiri> Siparisler = new();
    public List<StokHareketi> StokHareketleri = new();
    public List<CariHareketi> CariHareketleri = new();
    public List<SayimSatiri> SayimSatirlari = new();
    public List<EvrakAciklamasi> EvrakAciklamalari = new();
    public List<EIrsaliye> EIrsaliyeler = new();
    public List<EtiketIsi> EtiketIsleri = new();
    public int SonNo;

    static readonly JsonSerializerOptions Okuma = new() { IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };

    public static VeriDeposu Yukle(string yol)
    {
        var v = JsonSerializer.Deserialize<VeriDeposu>(File.ReadAllText(yol), Okuma);
        foreach (var s in v.Siparisler) { Yeni(ref s.Guid); if (s.GrupGuid == "") s.GrupGuid = v.Siparisler.FirstOrDefault(x => x.Tip == s.Tip && x.Seri == s.Seri && x.Sira == s.Sira && x.GrupGuid != "")?.GrupGuid ?? System.Guid.NewGuid().ToString(); s.No = ++v.SonNo; }
        foreach (var h in v.StokHareketleri) { Yeni(ref h.Guid); h.No = ++v.SonNo; }
        foreach (var h in v.CariHareketleri) { Yeni(ref h.Guid); h.No = ++v.SonNo; }
        foreach (var s in v.SayimSatirlari) { Yeni(ref s.Guid); s.No = ++v.SonNo; }
        return v;
    }
    static void Yeni(ref string g) { if (string.IsNullOrEmpty(g)) g = System.Guid.NewGuid().ToString(); }

    public int Sonraki() => ++SonNo;

    public static bool Ayni(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>A stock by stock code or by any of its barcodes (unit and colour/size barcodes too).</summary>
    public (Stok stok, Barkod barkod) Bul(string kod)
    {
        kod = (kod ?? "").Trim();
        if (kod == "") return (null, null);
        var s = Stoklar.FirstOrDefault(x => Ayni(x.Kod, kod));
        if (s != null) return (s, null);
        foreach (var x in Stoklar)
            foreach (var b in x.Barkodlar)
                if (b.Kod == kod) return (x, b);
        return (null, null);
    }
    public Stok Stok(string kod) => Bul(kod).stok;
    public Cari Cari(string kod) => string.IsNullOrWhiteSpace(kod) ? null : Cariler.FirstOrDefault(c => Ayni(c.Kod, kod));
    public Depo Depo(int no) => Depolar.FirstOrDefault(d => d.No == no);
    public string DepoAdi(int no) => Depo(no)?.Adi ?? "";
    public string CariAdi(string kod) => Cari(kod)?.Unvan ?? "";
    public string StokAdi(string kod) => Stok(kod)?.Ad ?? "";

    public decimal Kalan(string stok, int depo = 0) => StokHareketleri.Where(h => h.StokKodu == stok).Sum(h => h.Etki(depo));
    public decimal Bakiye(string cari) => CariHareketleri.Where(h => Ayni(h.CariKodu, cari)).Sum(h => h.Borc ? h.Tutar : -h.Tutar);

    /// <summary>Next document number of a series: max number of its stock and customer movements + 1.</summary>
    public int SonrakiNo(string seri) =>
        StokHareketleri.Where(h => Ayni(h.Seri, seri)).Select(h => h.Sira)
            .Concat(CariHareketleri.Where(h => Ayni(h.Seri, seri)).Select(h => h.Sira)).DefaultIfEmpty(0).Max() + 1;

    /// <summary>Number of the document last written in a series (stock, customer or order), 0 if none.</summary>
    public int SonYazilanNo(string seri) =>
        StokHareketleri.Where(h => Ayni(h.Seri, seri)).Select(h => (h.No, h.Sira))
            .Concat(CariHareketleri.Where(h => Ayni(h.Seri, seri)).Select(h => (h.No, h.Sira)))
            .Concat(Siparisler.Where(h => Ayni(h.Seri, seri)).Select(h => (h.No, h.Sira)))
            .OrderByDescending(x => x.No).Select(x => x.Sira).FirstOrDefault();

    public bool StokEvrakVar(string seri, int sira) => StokHareketleri.Any(h => Ayni(h.Seri, seri) && h.Sira == sira);
    public bool CariEvrakVar(string seri, int sira) => CariHareketleri.Any(h => Ayni(h.Seri, seri) && h.Sira == sira);

    /// <summary>Open orders of a type, one group per document (seri, sıra), oldest first.</summary>
    public List<IGrouping<(string, int), SiparisSatiri>> AcikSiparisler(int tip) =>
        Siparisler.Where(s => s.Tip == tip).GroupBy(s => (s.Seri, s.Sira)).Where(g => g.Any(s => s.Kalan > 0))
            .OrderBy(g => g.Min(s => s.Tarih)).ThenBy(g => g.Key.Item1).ThenBy(g => g.Key.Item2).ToList();

    public List<SiparisSatiri> SiparisSatirlari(int tip, string seri, int sira) =>
        Siparisler.Where(s => s.Tip == tip && Ayni(s.Seri, seri) && s.Sira == sira).OrderBy(s => s.SatirNo).ToList();
}
