// Production depot: transfer between depots, scrap exit, consumption exit, sales slip.
using System.Linq;
using ErpServer;
using Xunit;

namespace RenraZo.Tests
{
    /// <summary>
    /// The helpers log in and download the data the pickers read. They then drive the transfer,
    /// scrap, consumption and sales slip pages of menu row 5. Each test checks the server's stock
    /// movements and the remaining quantities per depot.
    /// </summary>
    public class UretimDepoTestleri
    {
        /// <summary>Logs in, downloads the customers and stocks the pickers list, and opens the production depot menu.</summary>
        static void UretimDepo(Oturum o)
        {
            // Logs in before any menu command, because the menu rows are only reachable after
            // login.
            o.Giris();
            // Customers and stocks are downloaded first because the stock picker and the customer
            // list read the local tables; menu row 5 then opens the production depot menu.
            o.Komut("pick ListMenu 6", "click cariguncelle.png", "click stokguncelle.png", "pick ListMenu 5");
        }

        /// <summary>Adds a line through the stock picker: list row, unit index, quantity.</summary>
        static string Ekle(Oturum o, int satir, int birim, string miktar) =>
            o.Komut("click Btn_Stok_Sec", $"pick Listeye_gelen_Stok {satir}", $"pick PckrBirim {birim}", $"type Entry_Miktar {miktar}", "click Btn_Ekle");

        /// <summary>
        /// Kalan(code, depot) gives the server's remaining quantity, so each test measures
        /// movements as differences from the values captured before posting.
        /// </summary>
        [Fact]
        public void DepolarArasiSevkCikisDeposundanGirisDeposunaTasir()
        {
            using var o = new Oturum();
            UretimDepo(o);
            var v = Sunucu.Veri(o.Sunucu);
            // The before values are kept for ST001 and ST003 in depots 1 and 2, the source and
            // target of this transfer.
            var once = (v.Kalan("ST001", 1), v.Kalan("ST001", 2), v.Kalan("ST003", 1), v.Kalan("ST003", 2));

            // İleri without a source depot is refused.
            var cikti = o.Komut("click depolararasison.png", "click Btnileri");
            Assert.Contains("ALERT UYARI: Çıkış Deposu Seçiniz [TAMAM]", cikti);
            // Liste_Depolar row 0 becomes the source and row 1 the target.
            o.Komut("click BtnCikisDepo", "pick Liste_Depolar 0", "click BtnGirisDepo", "pick Liste_Depolar 1", "click Btnileri");
            cikti = o.Komut("click Btn_Tamamla");
            Assert.Contains("ALERT Uyarı: Ürün Ekleyiniz. [TAMAM]", cikti);
            Assert.Equal(once.Item1, v.Kalan("ST001", 1));
            // 2 KOLİ of ST001 (24 each), then 1 KOLİ of ST003 (20): each stock with its own factors; then a typed barcode of ST003.
            Ekle(o, 0, 2, "2");
            // Row 2 of the picker with unit index 1 adds 1 KOLİ of ST003, which is 20 base units.
            Ekle(o, 2, 1, "1");
            // Entering a barcode fills the code field with its stock code, ST003.
            Assert.Contains("Entry_kodu Entry: \"ST003\"", o.Komut("type Entry_kodu 8690000000066", "enter Entry_kodu", "show"));
            // Three units are added on the typed barcode line, in base units.
            o.Komut("type Entry_Miktar 3", "click Btn_Ekle");
            cikti = o.Komut("click Btn_Tamamla");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            // ST001 moves 2 × 24 = 48 and ST003 moves 20 + 3 = 23. Each amount leaves depot 1 and
            // arrives in depot 2.
            Assert.Equal((once.Item1 - 48, once.Item2 + 48, once.Item3 - 23, once.Item4 + 23),
                (v.Kalan("ST001", 1), v.Kalan("ST001", 2), v.Kalan("ST003", 1), v.Kalan("ST003", 2)));
            // The last three movement rows all carry EvrakTip 2, Tip 2 and Cins 6.
            Assert.All(v.StokHareketleri.TakeLast(3), h => Assert.Equal((2, 2, 6), (h.EvrakTip, h.Tip, h.Cins)));
        }

        [Fact]
        public void FireCikisiOkutulanVeYazilanBarkodlariDepodanDuser()
        {
            using var o = new Oturum();
            UretimDepo(o);
            var v = Sunucu.Veri(o.Sunucu);
            var once = (v.Kalan("ST001", 2), v.Kalan("ST003", 2));

            // İleri without a depot is refused.
            var cikti = o.Komut("click fireson", "click Btnileri");
            Assert.Contains("ALERT UYARI: Depo Seçiniz [TAMAM]", cikti);
            // Depot row 1 is depot 2 on the server, as the CikisDepo check below shows; F-1
            // becomes every line's document number.
            o.Komut("click BtnDepo", "pick Liste_Depolar 1", "type EntryBelge F-1", "click Btnileri");
            cikti = o.Komut("click Btn_Tamamla");
            Assert.Contains("ALERT Uyarı: Ürün Ekleyiniz. [TAMAM]", cikti);
            // The scanned ST001 line takes its quantity of 3 as entered.
            o.Komut("scan 8690000000011", "click barkod2", "type Entry_Miktar 3", "click Btn_Ekle");
            // 2 PAKET of ST001 (6 each), 1 KOLİ of ST003 (20), and a typed barcode of ST003.
            Ekle(o, 0, 1, "2");
            // 1 KOLİ of ST003 through the picker is 20 units.
            Ekle(o, 2, 1, "1");
            Assert.Contains("Entry_kodu Entry: \"ST003\"", o.Komut("type Entry_kodu 8690000000066", "enter Entry_kodu", "show"));
            // "2,5" is read with a decimal comma as 2.5.
            o.Komut("type Entry_Miktar 2,5", "click Btn_Ekle");
            cikti = o.Komut("click Btn_Tamamla");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var yeni = v.StokHareketleri.TakeLast(4).ToList();
            // Lines are posted in the order they were added: 3, 2 × 6 = 12, 20 and 2.5.
            Assert.Equal(new[] { ("ST001", 3m), ("ST001", 12m), ("ST003", 20m), ("ST003", 2.5m) }, yeni.Select(h => (h.StokKodu, h.Miktar)));
            // Every scrap line leaves depot 2 as Cins 4, Tip 1, with document number F-1.
            Assert.All(yeni, h => Assert.Equal((4, 1, 2, "F-1"), (h.Cins, h.Tip, h.CikisDepo, h.BelgeNo)));
            // Depot 2 loses 3 + 12 = 15 of ST001 and 20 + 2.5 = 22.5 of ST003.
            Assert.Equal((once.Item1 - 15, once.Item2 - 22.5m), (v.Kalan("ST001", 2), v.Kalan("ST003", 2)));
        }

        [Fact]
        public void SarfCikisiBirimMiktarlariniDepodanDuser()
        {
            using var o = new Oturum();
            UretimDepo(o);
            var v = Sunucu.Veri(o.Sunucu);
            decimal once = v.Kalan("ST001", 2);

            // The consumption exit needs only one depot; row 1 is depot 2.
            o.Komut("click sarson.png", "click BtnDepo", "pick Liste_Depolar 1", "click Btnileri");
            var cikti = o.Komut("click Btn_Tamamla");
            Assert.Contains("ALERT Uyarı: Ürün Ekleyiniz. [TAMAM]", cikti);
            // 1 KOLİ of ST001 (the third unit, 24), then 1 KOLİ of ST003 (20), then a typed barcode of ST003.
            Ekle(o, 0, 2, "1");
            // Picker row 2 with unit index 1 adds 1 KOLİ of ST003, which is 20 units.
            Ekle(o, 2, 1, "1");
            Assert.Contains("Entry_kodu Entry: \"ST003\"", o.Komut("type Entry_kodu 8690000000066", "enter Entry_kodu", "show"));
            o.Komut("type Entry_Miktar 2", "click Btn_Ekle");
            cikti = o.Komut("click Btn_Tamamla");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var yeni = v.StokHareketleri.TakeLast(3).ToList();
            Assert.Equal(new[] { ("ST001", 24m), ("ST003", 20m), ("ST003", 2m) }, yeni.Select(h => (h.StokKodu, h.Miktar)));
            // Every consumption line is recorded as Cins 5, Tip 1, leaving depot 2.
            Assert.All(yeni, h => Assert.Equal((5, 1, 2), (h.Cins, h.Tip, h.CikisDepo)));
            // Only ST001 is checked against its before value: it drops by one KOLİ of 24.
            Assert.Equal(once - 24, v.Kalan("ST001", 2));
        }

        /// <summary>The line pages of the transfer, scrap and consumption exits: a unit picked while the server is down is an alert.</summary>
        [Theory]
        [InlineData("click depolararasison.png|click BtnCikisDepo|pick Liste_Depolar 0|click BtnGirisDepo|pick Liste_Depolar 1")]
        [InlineData("click fireson|click BtnDepo|pick Liste_Depolar 1")]
        [InlineData("click sarson.png|click BtnDepo|pick Liste_Depolar 1")]
        public void BirimSecilirkenSunucuYoksaUyarir(string baslik)
        {
            using var o = new Oturum();
            UretimDepo(o);
            // Each data row's '|'-separated text is split into the commands that open one exit
            // page and pick its depots.
            o.Komut(baslik.Split('|'));
            o.Komut("click Btnileri", "click Btn_Stok_Sec", "pick Listeye_gelen_Stok 0");
            // Picking a unit fetches the stock's unit factors from the server. With the server
            // down this must show an alert instead of crashing.
            var cikti = o.SunucuKapali("pick PckrBirim 1");
            Assert.DoesNotContain("CRASH", cikti);
            Assert.Contains("ALERT UYARI: ", cikti);
        }

        [Fact]
        public void SatisFisiFaturasiSatisSayfalarindanKaydedilir()
        {
            using var o = new Oturum();
            UretimDepo(o);
            var v = Sunucu.Veri(o.Sunucu);
            decimal once = v.Kalan("ST001", 2);

            // Sales type 1 without a customer is refused before the lines page.
            var cikti = o.Komut("click satisfisi.png", "pick PckrSatisTuru 1", "click Btnileri");
            Assert.Contains("ALERT UYARI: Cari Bilgisi Boş Geçilemez! [TAMAM]", cikti);
            // An unplanned sale left on its line page with a line: a new slip starts without it.
            o.Komut("pick ListMenu 1", "click plnszsts.png", "click BtnListele", "pick liste_bilgi 0", "click BtnDepo", "pick Liste_Depolar 0", "click Btnileri",
                "type Entry_kodu ST002", "enter Entry_kodu", "type Entry_Miktar 1", "click Btn_Ekle", "pick ListMenu 5");
            // After an unfinished unplanned sale, this new slip must start empty; its own line is
            // the only one posted.
            o.Komut("click satisfisi.png", "pick PckrSatisTuru 1", "click BtnCari", "pick liste_bilgi 0", "click BtnDepo", "pick Liste_Depolar 1", "click Btnileri");
            // Barcode 8690000000011 resolves to ST001, and 4 units are added.
            o.Komut("type Entry_kodu 8690000000011", "enter Entry_kodu", "type Entry_Miktar 4", "click Btn_Ekle");
            cikti = o.Komut("click Btn_Tamamla", "click BtnOnay");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var h = v.StokHareketleri.Last();
            // The posted movement carries the slip's stock, its quantity, EvrakTip 4, Tip 1 and
            // the customer picked from row 0.
            Assert.Equal(("ST001", 4m, 4, 1, "120.001"), (h.StokKodu, h.Miktar, h.EvrakTip, h.Tip, h.CariKodu));
            // Depot row 1, which is depot 2, loses the 4 units sold.
            Assert.Equal(once - 4, v.Kalan("ST001", 2));
            var c = v.CariHareketleri.Last();
            // The customer movement's amount of 20 equals 4 × 5,00, the ADET price Stok Bilgisi
            // shows for this barcode. The stock movement's FatUuid equals that customer movement's
            // Guid, which links the two.
            Assert.Equal(("120.001", 20m, c.Guid), (c.CariKodu, c.Meblag, h.FatUuid));
        }
    }
}
