// Stand-in for the ERP's web API (a server that cannot be had here): customers and suppliers, their account
// movements, balances and documents, salespeople, regions, groups, responsibility centres, the user check.
using static ErpServer.Bicim;

namespace ErpServer;

public static partial class Uclar
{
    /// <summary>Stock lines of a document picked from a customer's documents (CariEvrakListesi's EvrakTip and EvrakSira;
    /// no series is sent, so the latest such document). For an account movement: the invoice lines linked to it.</summary>
    static List<StokHareketi> EvrakSatirlari(VeriDeposu v, int tip, int sira, out decimal? toplam)
    {
        var c = v.CariHareketleri.Where(h => h.EvrakTip == tip && h.Sira == sira).MaxBy(h => h.No);
        toplam = c?.Tutar;
        if (c == null)
        {
            var son = v.StokHareketleri.Where(h => h.EvrakTip == tip && h.Sira == sira).MaxBy(h => h.No);
            return v.StokHareketleri.Where(h => son != null && h.EvrakTip == tip && h.Sira == sira && Ayni(h.Seri, son.Seri)).ToList();
        }
        var l = v.StokHareketleri.Where(h => h.FatUuid == c.Guid).ToList();
        return l.Count > 0 ? l : v.StokHareketleri.Where(h => (h.EvrakTip == 3 || h.EvrakTip == 4) && Ayni(h.Seri, c.Seri) && h.Sira == c.Sira).ToList();
    }

    static void CariUclari(Dictionary<string, Func<Istek, IResult>> u)
    {
        // Session check: the user's permission rows with the session code stored for the user.
        u["YetkiKisimVeritabani2"] = q => Json(q.V.Kullanicilar.Where(k => Ayni(k.KullaniciAdi, q["kul_adi"]))
            .SelectMany(k => (k.Yetkiler.Count == 0 ? new List<string> { "" } : k.Yetkiler)
                .Select(y => new { k.KullaniciAdi, Modul = y, k.OnlineKod })));

        u["CariListele"] = q =>
        {
            var d = q["deger"];
            return Json(q.V.Cariler.Where(c => d == "" || c.Kod.Contains(d, OIC) || c.Unvan.Contains(d, OIC)).Select(c => new
            {
                CARIKODU = c.Kod, CARIADI = c.Unvan, CARITELEFON = c.Telefon, BAKIYE = Para(q.V.Bakiye(c.Kod)), CARISATISFIYATKODU = c.SatisFiyatKodu,
            }));
        };
        u["CariAnalizGetir"] = q =>
        {
            var v = q.V;
            var c = v.Cari(q["deger"]);
            if (c == null) return Json(null);
            decimal bakiye = v.Bakiye(c.Kod);
            decimal siparis = v.Siparisler.Where(s => Ayni(s.CariKodu, c.Kod) && s.Kalan > 0).Sum(s => s.Kalan * s.BirimFiyat * (1 - s.Iskonto / 100));
            decimal irsaliye = v.StokHareketleri.Where(h => Ayni(h.CariKodu, c.Kod) && (h.EvrakTip == 1 || h.EvrakTip == 13) && h.FatUuid == "")
                .Sum(h => h.Iade ? -h.Tutar : h.Tutar);
            var ch = v.CariHareketleri.Where(h => Ayni(h.CariKodu, c.Kod)).ToList();
            decimal Portfoy(int cins) => ch.Where(h => h.Cinsi == cins).Sum(h => h.Borc ? -h.Tutar : h.Tutar);
            return Json(new
            {
                BakiyeTutari = Para(bakiye), BekleyenSiparisTutari = Para(siparis), FaturalanmamisIrsaliyeTutari = Para(irsaliye),
                KrediLimitiTutari = Para(c.KrediLimiti), KalanLimitTutari = Para(c.KrediLimiti - bakiye - siparis - irsaliye),
                CekTutari = Para(Portfoy(1)), SenetTutari = Para(Portfoy(2)),
            });
        };
        u["CariHesapEkleme"] = q =>
        {
            string kod = q["cari_kod"], ad = q["cariAdi"];
            if (kod == "" || ad == "") throw Red("Cari kodu ve adı gerekli");
            if (q.V.Cari(kod) != null) throw new Hata(409, "Bu cari kodu zaten var: " + kod);
            q.V.Cariler.Add(new Cari
            {
                Kod = kod, Unvan = ad, Telefon = q["cep_tel"], VergiDairesi = q["vergi_daire_adi"], VergiNo = q["vergi_daire_no"],
                BolgeKodu = q["bolge_kodu"], GrupKodu = q["grup_kodu"], TemsilciKodu = q["temsilci_kodu"],
                HareketTipi = q.Tam("cari_hareket_tipi"), BaglantiTipi = q.Tam("cari_baglanti_tipi"), Tarih = DateTime.Today,
            });
            return Duz(kod);
        };

        u["CariPersoneller"] = q => Json(q.V.Personeller.Select(p => new { PersonelAdi = p.Adi, PersonelSoyadi = p.Soyadi, TemsilciKodu = p.Kod }));
        u["CariGruplar"] = q => Json(q.V.Gruplar.Select(g => new { GrupKodu = g.Kod, GrupAdi = g.Adi }));
        u["CariBolgeler"] = q => Json(q.V.Bolgeler.Select(b => new { BolgeKodu = b.Kod, BolgeAdi = b.Adi }));
        u["SmListesi"] = q =>
        {
            var i = q["isim"];
            return Json(q.V.SorumlulukMerkezleri.Where(m => i == "" || m.Adi.Contains(i, OIC) || m.Kod.Contains(i, OIC)).Select(m => new { som_kod = m.Kod, som_isim = m.Adi }));
        };

        u["CariHesapSonEvrakNo"] = q => Duz(q.V.SonrakiNo(q["evraknoSeri"]));
        // "1" or "0" as a JSON string, like StokHareketleriYapilirmi.
        u["CariHesapHareketleriYapilirMi"] = q => Json((q.V.CariEvrakVar(q["evraknoSeri"], q.Tam("evrakNosira")) ? 1 : 0).ToString());
        // Posts a customer movement (invoice, collection, payment) and answers its GUID, bare.
        u["CariHesapHareketleriKayit"] = q =>
        {
            var v = q.V;
            var c = v.Cari(q["CariKod"]) ?? throw Red("Cari bulunamadı: " + q["CariKod"]);
            var h = new CariHareketi
            {
                Guid = YeniGuid(), No = v.Sonraki(), CariKodu = c.Kod, Tarih = q.Tarih("Tarih"), EvrakTip = q.Tam("Evraktip"),
                Seri = q["EvrakNoSeri"], Sira = q.Tam("EvrakNoSira"), Cinsi = q.Tam("CariCinsi"), Tip = q.Tam("CariTip"),
                Iade = q["NormalIade"] == "1", Meblag = q.Sayi("Meblag"), Aciklama = q["Aciklama"], Plasiyer = q["plasiyer_kodu"],
                SorumlulukMerkezi = q["SorumlulukMerkezi"],
                Vergi = new[] { q.Sayi("Cha_Vergi1"), q.Sayi("Cha_Vergi2"), q.Sayi("Cha_Vergi3"), q.Sayi("Cha_Vergi4") },
            };
            if (h.Tip != 0 && h.Tip != 1) throw Red("CariTip 0 (borç) ya da 1 (alacak) olmalı");
            if (h.Sira <= 0) h.Sira = v.SonrakiNo(h.Seri);
            v.CariHareketleri.Add(h);
            return Duz(h.Guid);
        };

        // The customer's documents (account movements), oldest first.
        u["CariEvrakListesi"] = q => Json(q.V.CariHareketleri.Where(h => Ayni(h.CariKodu, q["carikodu"])).OrderBy(h => h.Tarih).ThenBy(h => h.No)
            .Select(h => new
            {
                Tarih = Gun(h.Tarih), EvrakTip = h.EvrakTip.ToString(), EvrakSeri = h.Seri, EvrakSira = h.Sira, Tutar = h.Tutar,
                Borc = h.Borc ? h.Tutar : 0, Alacak = h.Borc ? 0 : h.Tutar, Cinsi = h.Cinsi, Aciklama = h.Aciklama,
            }));
        u["CarilerRaporuPopup2Yeni"] = q => Json(EvrakSatirlari(q.V, q.Tam("tip"), q.Tam("EvrakSira"), out _).OrderBy(h => h.No).Select(h => new
        {
            StokKodu = h.StokKodu, StokAdi = q.V.StokAdi(h.StokKodu), Miktar = h.Miktar,
            BirimFiyati = Para(h.Miktar == 0 ? 0 : Math.Round(h.Tutar / h.Miktar, 2)), Tutar = h.Tutar,
        }));
        u["CarilerRaporuPopupToplam"] = q =>
        {
            var l = EvrakSatirlari(q.V, q.Tam("tip"), q.Tam("EvrakSira"), out var toplam);
            return Json(Para(toplam ?? l.Sum(h => h.Tutar)));
        };
    }
}
