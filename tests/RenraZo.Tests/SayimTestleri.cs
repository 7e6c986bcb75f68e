// Stock counting: count entry, continue a count, price lookup (AnaMenuu → Sayım → TabbedPage1).
using System;
using System.Linq;
using ErpServer;
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    public class SayimTestleri
    {
        static VeriDeposu Sayim(Oturum o)
        {
            o.Giris();
            o.Komut("click ImgSayim");
            return Sunucu.Veri(o.Sunucu);
        }

        [Fact]
        public void StokSayimSatirlariSayimNumarasinaYazilirDokunulanSatirSilinir()
        {
            using var o = new Oturum();
            var v = Sayim(o);

            // A depot field left empty (not the placeholder text) is missing input too.
            Assert.Contains("ALERT UYARI: Depo Seçiniz [OK]", o.Komut("type EntryMiktar 2", "click BtnEkle"));
            o.Komut("click Btndepo", "pick Liste_Depolar 0", "date PckrStokSay 2026-12-12",
                "type EntryBarkod ST003", "enter EntryBarkod", "type EntryMiktar 5", "click BtnEkle",
                "type EntryBarkod 8690000000028", "enter EntryBarkod", "type EntryMiktar 2", "click BtnEkle",
                "scan 8690000000073", "click barkod2", "type EntryMiktar 3", "click BtnEkle");
            // Newest first: the tapped row 2 is the first line (by stock code), not the last one added.
            var cikti = o.Komut("pick Liste_urunekle 2", "answer Sil", "show");

            Assert.Contains("Liste_urunekle ListView: 2 rows", cikti);
            Assert.DoesNotContain("TOZ ŞEKER", cikti);
            var satirlar = v.SayimSatirlari.Where(s => s.Sira == 2).ToList();
            // The box barcode (unit 2, factor -6) is stored in base units.
            Assert.Equal(new[] { ("ST001", 12m), ("ST004", 3m) }, satirlar.Select(s => (s.StokKodu, s.Miktar)));
            Assert.All(satirlar, s => Assert.Equal((1, "DBTW9", new DateTime(2026, 12, 12)), (s.DepoNo, s.Seri, s.Tarih)));
        }

        [Fact]
        public void SayimaDevamKayitliSayimiAcarAyniNumarayaDevamEder()
        {
            using var o = new Oturum();
            var v = Sayim(o);
            o.Komut("pick TabbedPage1 1");

            Assert.Contains("ALERT UYARI: Depo Seçiniz! [Tamam]", o.Komut("click BtnYenileDevam"));
            var liste = o.Komut("click BtnDepoDevam", "pick Liste_Depolar 0", "date PckrIlkDevam 2026-12-01", "click BtnYenileDevam", "show");
            Assert.Contains("[0] 10.12.2026 | MERKEZ DEPO | DBTW9 | 1", liste);

            o.Komut("pick SayimaDevamListeYenile 0", "type EntryBarkod 8690000000011", "enter EntryBarkod", "type EntryMiktar 4", "click BtnEkle");
            // A line that came from the server can be deleted as well: newest first, row 2 is the first stored one.
            var cikti = o.Komut("pick Liste_urunekle 2", "answer Sil", "show");

            Assert.Contains("Liste_urunekle ListView: 2 rows", cikti);
            Assert.DoesNotContain("AYÇİÇEK", cikti);
            Assert.Equal(new[] { ("ST005", 100m), ("ST001", 4m) },
                v.SayimSatirlari.Where(s => s.Sira == 1).Select(s => (s.StokKodu, s.Miktar)));
        }

        [Fact]
        public void FiyatStokBilgisiniGosterirTemizleHepsiniSiler()
        {
            using var o = new Oturum();
            Sayim(o);
            o.Komut("pick TabbedPage1 2");

            // A barcode field never typed in holds null.
            Assert.Contains("ALERT Uyarı: Lütfen Barkod Numarası Girin! [ÇIKIŞ]", o.Komut("click BtnSorgula"));
            var cikti = o.Komut("type EntryBarkod 8690000000028", "enter EntryBarkod", "show");
            Assert.Contains("EntryStokAd Entry: \"DOĞAL KAYNAK SUYU 0,5 LT\"", cikti);
            Assert.Contains("Entrymiktr Entry: \"744\"", cikti);
            Assert.Equal(5m, decimal.Parse(o.Gorunum<Entry>("EntryadetFiyat").Text));
            Assert.Contains("[0] MERKEZ DEPO | 696", cikti);
            Assert.Contains("[1] ÜRETİM DEPO | 48", cikti);

            cikti = o.Komut("click BtnTemizleee", "show");

            Assert.Contains("EntryStokKodu Entry: \"\"", cikti);
            Assert.Contains("Liste_stoklar ListView: 0 rows", cikti);
            Assert.Contains("Lütfen Stok Seçiniz!", o.Komut("click yesil"));
        }
    }
}
