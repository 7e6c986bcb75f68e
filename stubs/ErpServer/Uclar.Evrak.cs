// Stand-in for the ERP's web API (a server that cannot be had here): documents: stock movements and their
// numbers and notes, e-dispatch records, orders (received and given, textile colour/size cells), count lines.
using static ErpServer.Bicim;

namespace ErpServer;

public static partial class Uclar
{
    static int BedenNo(int renk, int beden) => (renk - 1) * 40 + beden;
    static int Gun0(string odemePlani) => int.TryParse(new string((odemePlani ?? "").Where(char.IsDigit).ToArray()), out var n) ? n : 0;

    static object SiparisBasligi(VeriDeposu v, IGrouping<(string, int), SiparisSatiri> g)
    {
        var f = g.First();
        return new
        {
            SiparisTarihi = Iso(f.Tarih), EvrakSeri = f.Seri, EvrakSira = f.Sira, FirmaAdi = v.Firma.Adi,
            SiparisTutari = g.Sum(s => s.Miktar * s.BirimFiyat * (1 - s.Iskonto / 100)), MusteriKodu = f.CariKodu, CariAdi = v.CariAdi(f.CariKodu),
            DovizCinsi = 0, DovizKuru = 1, OdemePlani = Gun0(f.OdemePlani), DepoAdi = v.DepoAdi(f.DepoNo), DepoNumarasi = f.DepoNo, FirmaNo = v.Firma.No,
        };
    }

    /// <summary>An order line for the planned pages: BIRIMFIYAT as text with '.' decimals, MIKTAR the open quantity.</summary>
    static object SiparisKalemi(VeriDeposu v, SiparisSatiri s, Hucre h, decimal miktar)
    {
        var st = v.Stok(s.StokKodu);
        return new
        {
            STOKKOD = s.StokKodu, STOKADI = st?.Ad ?? "", BIRIMFIYAT = Nokta(s.BirimFiyat), MIKTAR = miktar, SIPARISGUID = s.Guid, SATIRNO = s.SatirNo,
            Renk = h == null ? "" : v.Renkler.ElementAtOrDefault(h.Renk - 1) ?? "",
            Beden = h == null ? "" : v.Bedenler.ElementAtOrDefault(h.Beden - 1) ?? "",
            BedenBarkod = h == null ? st?.IlkBarkod ?? "" : st?.Barkodlar.FirstOrDefault(b => b.Renk == h.Renk && b.Beden == h.Beden)?.Kod ?? "",
            BedenNumarasi = h == null ? "" : BedenNo(h.Renk, h.Beden).ToString(),
        };
    }

    static Barkod Varyant(Istek q)
    {
        var b = q.V.Bul(q["barkod"]).barkod;
        return b != null && b.Renk > 0 ? b : throw Yok("Renk/beden barkodu değil: " + q["barkod"]);
    }

    static void EvrakUclari(Dictionary<string, Func<Istek, IResult>> u)
    {
        // ---- stock movements ----
        u["StokHareketleriSonEvrakNo"] = q => Duz(q.V.SonrakiNo(q["evraknoSeri"]));
        // "1" or "0" as a JSON string, quotes included, as the callers' Replace('"', ' ') reads it.
        u["StokHareketleriYapilirmi"] = q => Json((q.V.StokEvrakVar(q["evraknoSeri"], q.Tam("evrakNosira")) ? 1 : 0).ToString());
        // One movement line: Tip 0 into GirisDepoId, 1 out of CikisDepoId, 2 from CikisDepoId to GirisDepoId
        // (DepoNo when those are not depots). SiparisGuid adds the quantity to that order line's delivered quantity.
        u["StokHareketKaydet"] = q =>
        {
            var v = q.V;
            var s = v.Stok(q["StokKod"]) ?? throw Red("Stok bulunamadı: " + q["StokKod"]);
            int tip = q.Tam("Tip", -1);
            if (tip < 0 || tip > 2) throw Red("Tip 0 (giriş), 1 (çıkış) ya da 2 (transfer) olmalı");
            if (q["CariKodu"] != "" && v.Cari(q["CariKodu"]) == null) throw Red("Cari bulunamadı: " + q["CariKodu"]);
            var h = new StokHareketi
            {
                Guid = YeniGuid(), Tarih = q.Tarih("Tarih"), EvrakTip = q.Tam("Evraktip"), Tip = tip, Cins = q.Tam("Cins"),
                Iade = q["NormalIade"] == "1", Seri = q["EvrakNoSeri"], Sira = q.Tam("EvrakNoSira"), StokKodu = s.Kod,
                CariKodu = v.Cari(q["CariKodu"])?.Kod ?? "", BelgeNo = q["BelgeNo"], Miktar = q.Sayi("Miktar"), Tutar = q.Sayi("Tutar"),
                Iskonto = q.Sayi("Iskonto"), FatUuid = q.Yalin("fat_uuid"), SiparisGuid = q.Yalin("SiparisGuid"),
                Plasiyer = q["PlasiyerKodu"], SorumlulukMerkezi = q["SrmMerkezi"], OdemePlani = q["OdemeOP"],
            };
            if (h.Miktar <= 0) throw Red("Miktar sıfırdan büyük olmalı");
            int Dp(string k) => v.Depo(q.Tam(k)) != null ? q.Tam(k) : 0;
            h.GirisDepo = Dp("GirisDepoId") is int g && g > 0 ? g : Dp("DepoNo");
            h.CikisDepo = Dp("CikisDepoId") is int c && c > 0 ? c : Dp("DepoNo");
            if (h.Yon != 1 && h.GirisDepo == 0 || h.Yon != 0 && h.CikisDepo == 0) throw Red("Depo bulunamadı");
            var sip = h.SiparisGuid == "" ? null : v.Siparisler.FirstOrDefault(x => x.Guid == h.SiparisGuid) ?? throw Red("Sipariş satırı bulunamadı: " + h.SiparisGuid);
            if (h.Sira <= 0) h.Sira = v.SonrakiNo(h.Seri);
            h.No = v.Sonraki();
            if (sip != null) sip.Teslim += h.Miktar;
            v.StokHareketleri.Add(h);
            return Duz(h.Guid);
        };
        u["EIrsaliyeDetayEkle"] = q =>
        {
            var e = new EIrsaliye { Guid = YeniGuid(), EvrakTip = q.Tam("evrakTip"), Seri = q["evrakNoSeri"], Sira = q.Tam("evrakNoSira"), Zaman = DateTime.Now };
            if (e.Sira <= 0) throw Red("evrakNoSira gerekli");
            q.V.EIrsaliyeler.Add(e);
            return Duz(e.Guid);
        };
        u["EvrakAciklamaEvrakNo"] = q => Duz(q.V.SonYazilanNo(q["evrakseri"]));
        u["EvrakAciklamaEklemePro"] = q =>
        {
            int tip = q.Tam("evraktip"), sira = q.Tam("evraksira");
            string seri = q["evrakseri"];
            if (sira <= 0) throw Red("evraksira gerekli");
            var a = q.V.EvrakAciklamalari.FirstOrDefault(x => x.EvrakTip == tip && Ayni(x.Seri, seri) && x.Sira == sira);
            if (a == null) q.V.EvrakAciklamalari.Add(a = new EvrakAciklamasi { EvrakTip = tip, Seri = seri, Sira = sira });
            a.Acik1 = q["acik1"]; a.Acik2 = q["acik2"]; a.Acik3 = q["acik3"];
            return Duz(sira);
        };

        // ---- orders ----
        u["AlinanSiparisListesiSayisi"] = q => Duz(q.V.AcikSiparisler(0).Count);
        u["VerilenSiparisListesiSayisi"] = q => Duz(q.V.AcikSiparisler(1).Count);
        u["AlinanSiparisListesiGetir"] = q => Json(q.V.AcikSiparisler(0).Skip(Math.Max(0, q.Tam("yenisira"))).Take(10).Select(g => SiparisBasligi(q.V, g)));
        u["VerilenSiparisListesiGetir"] = q => Json(q.V.AcikSiparisler(1).Skip(Math.Max(0, q.Tam("yenisira"))).Take(10).Select(g => SiparisBasligi(q.V, g)));
        u["SK_StokListesi"] = q => Json(q.V.SiparisSatirlari(q.Tam("tip"), q["evrakseri"], q.Tam("evraksira")).Where(s => s.Kalan > 0)
            .Select(s => SiparisKalemi(q.V, s, null, s.Kalan)));
        // Order lines per colour/size cell; the delivered quantity is taken from the cells in order.
        u["SK_StokListesiRenkBeden"] = q =>
        {
            var l = new List<object>();
            foreach (var s in q.V.SiparisSatirlari(q.Tam("tip"), q["evrakseri"], q.Tam("evraksira")))
            {
                if (s.Hucreler.Count == 0) { if (s.Kalan > 0) l.Add(SiparisKalemi(q.V, s, null, s.Kalan)); continue; }
                decimal teslim = s.Teslim;
                foreach (var h in s.Hucreler)
                {
                    var d = Math.Min(h.Miktar, teslim);
                    teslim -= d;
                    if (h.Miktar > d) l.Add(SiparisKalemi(q.V, s, h, h.Miktar - d));
                }
            }
            return Json(l);
        };
        u["SiparisAyrintisi"] = q =>
        {
            var v = q.V;
            DateTime t1 = TarihVeya(q, "tarih1", DateTime.MinValue), t2 = TarihVeya(q, "tarih2", DateTime.MaxValue);
            string sk = q["stokkodu"], ck = q["carikodu"];
            var st = sk == "" ? null : v.Stok(sk);
            return Json(v.Siparisler.Where(s => s.Tarih.Date >= t1 && s.Tarih.Date <= t2 && (sk == "" || st != null && s.StokKodu == st.Kod) && (ck == "" || Ayni(s.CariKodu, ck)))
                .OrderBy(s => s.Tarih).ThenBy(s => s.Seri).ThenBy(s => s.Sira).ThenBy(s => s.SatirNo).Select(s => new
                {
                    Tarih = Gun(s.Tarih), CariKodu = s.CariKodu, CariAdi = v.CariAdi(s.CariKodu), StokKodu = s.StokKodu, StokAdi = v.StokAdi(s.StokKodu),
                    EvrakSeri = s.Seri, EvrakSira = s.Sira, Miktar = s.Miktar, TamamlananMiktar = s.Teslim, KalanMiktar = s.Kalan,
                    BirimFiyati = Para(s.BirimFiyat), Tutar = s.Miktar * s.BirimFiyat, SiparisTipi = s.Tip == 0 ? "a" : "v",
                }));
        };
        u["sonEvrakNo"] = q =>
        {
            int tip = q["siparisTipi"].Equals("v", OIC) ? 1 : 0;
            return Duz(q.V.Siparisler.Where(s => s.Tip == tip && Ayni(s.Seri, q["evrakNo"])).Select(s => s.Sira).DefaultIfEmpty(0).Max());
        };
        // One order line; answers the order's GUID (bare), which the app sends back as SiparisGuid for the next line.
        u["UrunListEkle"] = q =>
        {
            var v = q.V;
            var st = v.Stok(q["StokKodu"]) ?? throw Red("Stok bulunamadı: " + q["StokKodu"]);
            var c = v.Cari(q["MusteriKod"]) ?? throw Red("Cari bulunamadı: " + q["MusteriKod"]);
            int tip = q["SiparisTipi"].Equals("v", OIC) ? 1 : 0, sira = q.Tam("EvrakSira");
            string seri = q["EvrakSeri"], grup = q.Yalin("SiparisGuid");
            if (sira <= 0) sira = v.Siparisler.Where(s => s.Tip == tip && Ayni(s.Seri, seri)).Select(s => s.Sira).DefaultIfEmpty(0).Max() + 1;
            var ayni = v.SiparisSatirlari(tip, seri, sira);
            if (grup == "") grup = ayni.FirstOrDefault()?.GrupGuid ?? YeniGuid();
            var s = new SiparisSatiri
            {
                Guid = YeniGuid(), GrupGuid = grup, Tip = tip, Seri = seri, Sira = sira, SatirNo = q.Tam("SatirNo", ayni.Count), Tarih = q.Tarih("Tarih"),
                CariKodu = c.Kod, StokKodu = st.Kod, Miktar = q.Sayi("Miktar"), BirimFiyat = q.Sayi("BirimFiyat"), VergiOrani = q.Sayi("VergiOrani"),
                Iskonto = q.Sayi("Iskonto"), DepoNo = q.Tam("DepoNumarasi", 1), Plasiyer = q["PlasiyerKodu"], SorumlulukMerkezi = q["SorumlulukMerkezi"],
                OdemePlani = q["Odemeplani"] == "" ? "0" : q["Odemeplani"], BirimAdi = q["BirimAdi"],
            };
            if (s.Miktar <= 0) throw Red("Miktar sıfırdan büyük olmalı");
            s.No = v.Sonraki();
            v.Siparisler.Add(s);
            return Duz(grup);
        };

        // ---- textile colours and sizes ----
        u["RenkIsimleri"] = q => Json(q.V.Renkler.Select(a => new { Adi = a }));
        u["BedenIsimleri"] = q => Json(q.V.Bedenler.Select(a => new { Adi = a }));
        // The numbers as JSON strings, quotes included, as the callers' Replace('"', ' ') reads them.
        u["BarkodRenkNoGetir"] = q => Json(Varyant(q).Renk.ToString());
        u["BarkodBedenNoGetir"] = q => Json(Varyant(q).Beden.ToString());
        u["BedenNoGetir"] = q => Json(BedenNo(q.Tam("renk"), q.Tam("beden")).ToString());

        // ---- counting ----
        u["SonEvrakNoGetir"] = q => Duz(q.V.SayimSatirlari.Select(s => s.Sira).DefaultIfEmpty(0).Max());
        u["UrunEkle"] = q =>
        {
            var v = q.V;
            var st = v.Stok(q["Barkod"]) ?? throw Red("Stok bulunamadı: " + q["Barkod"]);
            var d = v.Depo(q.Tam("ID")) ?? v.Depolar.FirstOrDefault(x => Ayni(x.Adi, q["DepoAdi"])) ?? throw Red("Depo bulunamadı");
            var s = new SayimSatiri
            {
                Guid = YeniGuid(), Tarih = q.Tarih("Tarih"), DepoNo = d.No, DepoAdi = d.Adi, Seri = q["EvrakSeriNo"], Sira = q.Tam("EvrakSiraNo"),
                StokKodu = st.Kod, Barkod = q["Barkod"], Miktar = q.Sayi("Miktar"), Birim = q.Tam("Birim", 1), UrunAdi = q["UrunAdi"] == "" ? st.Ad : q["UrunAdi"],
            };
            if (s.Sira <= 0) throw Red("EvrakSiraNo gerekli");
            s.No = v.Sonraki();
            v.SayimSatirlari.Add(s);
            return Duz(s.Guid);
        };
        u["SayimSatirSil"] = q => { var g = q.Yalin("guid"); return Duz(q.V.SayimSatirlari.RemoveAll(s => s.Guid == g)); };
        u["UrunListesi"] = q => Json(q.V.SayimSatirlari.OrderBy(s => s.No).Select(s => new
        {
            Tarihi = Iso(s.Tarih), DepoAdi = s.DepoAdi, EvrakSiraNo = s.Sira, EvrakSeriNo = s.Seri, ISIM = s.UrunAdi, Barkod = s.Barkod, Miktar = s.Miktar, VtSymId = s.Guid,
        }));
        u["UrunGetirID"] = q => Json(q.V.SayimSatirlari.Where(s => s.Sira == q.Tam("evrakno")).OrderBy(s => s.No).Select(s => new
        {
            ISIM = s.UrunAdi, Barkod = s.Barkod, Miktar = s.Miktar, Birim = q.V.Stok(s.StokKodu)?.Birimler[0] ?? "", VtSymId = s.Guid,
        }));
    }
}
