// Stock counting: count entry, continue a count, price lookup (AnaMenuu → Sayım → TabbedPage1).
using System;
using System.Globalization;
using System.Linq;
using ErpServer;
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    /// <summary>
    /// Tests for count entry, continuing a saved count, and price lookup on the three tabs of
    /// TabbedPage1, each checked against the server store.
    /// </summary>
    public class SayimTestleri
    {
        /// <summary>
        /// Logs in, opens the count page, and returns this session's server store.
        /// </summary>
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
            v.Stoklar.Add(new Stok { Kod = "ST100", Ad = "ÇAY & ŞEKER SETİ" });

            // A depot field left empty (not the placeholder text) is missing input too.
            Assert.Contains("ALERT UYARI: Depo Seçiniz [OK]", o.Komut("type EntryMiktar 2", "click BtnEkle"));
            // ST003 is entered by code, 8690000000028 by typed barcode, and 8690000000073 by scan,
            // all into depot row 0 dated 2026-12-12.
            o.Komut("click Btndepo", "pick Liste_Depolar 0", "date PckrStokSay 2026-12-12",
                "type EntryBarkod ST003", "enter EntryBarkod", "type EntryMiktar 5", "click BtnEkle",
                "type EntryBarkod 8690000000028", "enter EntryBarkod", "type EntryMiktar 2", "click BtnEkle",
                "scan 8690000000073", "click barkod2", "type EntryMiktar 3", "click BtnEkle");
            // Newest first: the tapped row 2 is the first line (by stock code), not the last one added.
            var cikti = o.Komut("pick Liste_urunekle 2", "answer Sil", "show");

            // Three lines were added and one was deleted, leaving two rows.
            Assert.Contains("Liste_urunekle ListView: 2 rows", cikti);
            Assert.DoesNotContain("TOZ ŞEKER", cikti);
            // The lines are stored under count number 2.
            var satirlar = v.SayimSatirlari.Where(s => s.Sira == 2).ToList();
            // The box barcode (unit 2, factor -6) is stored in base units.
            Assert.Equal(new[] { ("ST001", 12m), ("ST004", 3m) }, satirlar.Select(s => (s.StokKodu, s.Miktar)));
            Assert.All(satirlar, s => Assert.Equal((1, "DBTW9", new DateTime(2026, 12, 12)), (s.DepoNo, s.Seri, s.Tarih)));

            // A name with '&' reaches the server whole.
            o.Komut("type EntryBarkod ST100", "enter EntryBarkod", "type EntryMiktar 1", "click BtnEkle");
            // ST100 was added to the store after login, and its name is read back whole with '&'
            // and Turkish letters.
            Assert.Equal("ÇAY & ŞEKER SETİ", v.SayimSatirlari.Single(s => s.StokKodu == "ST100").UrunAdi);
        }

        [Fact]
        public void AbdBolgeAyarliCihazdaSayimTarihleriVeFiyatDogru()
        {
            using var o = new Oturum();
            Terminal.Platform.Kultur = new CultureInfo("en-US");
            var v = Sayim(o);
            var bugun = DateTime.Today;

            var cikti = o.Komut("click Btndepo", "pick Liste_Depolar 0", "type EntryBarkod ST003", "enter EntryBarkod", "type EntryMiktar 5", "click BtnEkle",
                "date PckrStokSay 2026-12-12", "type EntryBarkod ST004", "enter EntryBarkod", "type EntryMiktar 2", "click BtnEkle");
            // The first line keeps the picker's default date of today, and only the second uses
            // the date picked later.
            Assert.Equal(new[] { bugun, new DateTime(2026, 12, 12) }, v.SayimSatirlari.Where(s => s.Sira == 2).Select(s => s.Tarih));

            // Sayıma Devam: today by default, then a start date picked.
            var liste = o.Komut("pick TabbedPage1 1", "click BtnYenileDevam", "show");
            // The continue list prints dates as dd.MM.yyyy even on an en-US device.
            Assert.Contains(bugun.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) + " | MERKEZ DEPO | DBTW9 | 2", liste);
            cikti += liste;
            liste = o.Komut("date PckrIlkDevam 2026-12-01", "click BtnYenileDevam", "show");
            // From 2026-12-01 the list shows the stored count 1 as well as the new count 2.
            Assert.Contains("10.12.2026 | MERKEZ DEPO | DBTW9 | 1", liste);
            Assert.Contains("12.12.2026 | MERKEZ DEPO | DBTW9 | 2", liste);

            // The server's price text "5,00" is read as five.
            cikti += liste + o.Komut("pick TabbedPage1 2", "type EntryBarkod 8690000000028", "enter EntryBarkod");
            // Parsing with the test's default culture gives 5, so the field is not 500.
            Assert.Equal(5m, decimal.Parse(o.Gorunum<Entry>("EntryadetFiyat").Text));
            Assert.DoesNotContain("CRASH", cikti);
        }

        [Fact]
        public void SunucuKapaliykenStokAramasiYeniStokSormaz()
        {
            using var o = new Oturum();
            Sayim(o);
            var cikti = o.SunucuKapali("scan 8690000000028", "click barkod2", "pick TabbedPage1 2", "type EntryBarkod 8690000000028", "enter EntryBarkod");

            Assert.DoesNotContain("CRASH", cikti);
            Assert.DoesNotContain("Stok Bulunamadı", cikti);
            // Counting the pieces after splitting gives two warnings, one for each lookup that
            // failed because the server was down.
            Assert.Equal(2, cikti.Split("ALERT UYARI:").Length - 1);
        }

        [Fact]
        public void SunucuKapaliykenSayimaDevamSatiriCokmez()
        {
            using var o = new Oturum();
            Sayim(o);
            o.Komut("pick TabbedPage1 1", "click BtnDepoDevam", "pick Liste_Depolar 0", "date PckrIlkDevam 2026-12-01", "click BtnYenileDevam");
            // Opening a saved count needs the server, so with it down the page shows a warning and
            // stays on Sayıma Devam.
            var cikti = o.SunucuKapali("pick SayimaDevamListeYenile 0", "show");

            Assert.DoesNotContain("CRASH", cikti);
            Assert.Contains("ALERT UYARI:", cikti);
            Assert.Contains("PAGE Sayıma Devam", cikti);
        }

        [Fact]
        public void SayimaDevamKayitliSayimiAcarAyniNumarayaDevamEder()
        {
            using var o = new Oturum();
            var v = Sayim(o);
            o.Komut("pick TabbedPage1 1");

            // Refreshing before a depot is chosen is refused.
            Assert.Contains("ALERT UYARI: Depo Seçiniz! [Tamam]", o.Komut("click BtnYenileDevam"));
            var liste = o.Komut("click BtnDepoDevam", "pick Liste_Depolar 0", "date PckrIlkDevam 2026-12-01", "click BtnYenileDevam", "show");
            // Row 0 is the saved count number 1 dated 10.12.2026 in MERKEZ DEPO.
            Assert.Contains("[0] 10.12.2026 | MERKEZ DEPO | DBTW9 | 1", liste);

            // The new line is added to count 1, the count that was opened, not to a new number.
            o.Komut("pick SayimaDevamListeYenile 0", "type EntryBarkod 8690000000011", "enter EntryBarkod", "type EntryMiktar 4", "click BtnEkle");
            // A line that came from the server can be deleted as well: newest first, row 2 is the first stored one.
            var cikti = o.Komut("pick Liste_urunekle 2", "answer Sil", "show");

            Assert.Contains("Liste_urunekle ListView: 2 rows", cikti);
            Assert.DoesNotContain("AYÇİÇEK", cikti);
            // What remains is ST005 100 from the server and the new ST001 4; the AYÇİÇEK line was
            // deleted on the server too.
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
            // The total 744 is the sum of the per-depot rows below: 696 + 48.
            Assert.Contains("Entrymiktr Entry: \"744\"", cikti);
            Assert.Equal(5m, decimal.Parse(o.Gorunum<Entry>("EntryadetFiyat").Text));
            Assert.Contains("[0] MERKEZ DEPO | 696", cikti);
            Assert.Contains("[1] ÜRETİM DEPO | 48", cikti);

            // Clearing empties the stock fields and the depot list.
            cikti = o.Komut("click BtnTemizleee", "show");

            Assert.Contains("EntryStokKodu Entry: \"\"", cikti);
            Assert.Contains("Liste_stoklar ListView: 0 rows", cikti);
            // After clearing, no stock is selected, so the yesil button warns instead of acting on
            // the old stock.
            Assert.Contains("Lütfen Stok Seçiniz!", o.Komut("click yesil"));
        }
    }
}
