// Sales II: unplanned sale and sales return.
using System.Globalization;
using System.Linq;
using ErpServer;
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    /// <summary>
    /// Tests for unplanned sales and sales returns. Each test drives a logged-in Oturum through
    /// text commands, reads the shown controls with Gorunum, and checks what reached the server
    /// store that Sunucu.Veri returns.
    /// </summary>
    public class SatisIadeTestleri
    {
        /// <summary>
        /// Turkish culture for parsing Entry_KDV, which shows a decimal comma, for example "91,64".
        /// </summary>
        static readonly CultureInfo tr = new CultureInfo("tr-TR");

        /// <summary>Logs in, downloads the customers and stocks the pickers list, and opens the sales menu.</summary>
        static VeriDeposu Satis(Oturum o)
        {
            // The downloads must run before the sales menu opens, because the stock and customer
            // pickers list only what was downloaded.
            o.Giris();
            o.Komut("pick ListMenu 6", "click cariguncelle.png", "click stokguncelle.png", "pick ListMenu 1");
            // The store belongs to this session's server, so any later assert on v sees the rows
            // the session posts.
            return Sunucu.Veri(o.Sunucu);
        }

        /// <summary>
        /// Reads the VAT total the page shows after Btn_Tamamla, so a test can compare it with the
        /// VAT later posted to the customer.
        /// </summary>
        static decimal Kdv(Oturum o) => decimal.Parse(o.Gorunum<Entry>("Entry_KDV").Text, tr);

        [Fact]
        public void PlansizSatisFaturasiSecilenDepodanCikarCariyiBorclandirir()
        {
            using var o = new Oturum();
            var v = Satis(o);
            // The remaining stock and customer balance are captured before the sale so later
            // asserts compare differences and do not depend on seed values.
            decimal seker = v.Kalan("ST003", 2), bakiye = v.Bakiye("120.003");

            // Row 1 of PckrPlansizsatis gives EvrakTip 4 below, and depot row 1 is depot 2, the
            // CikisDepo asserted below.
            o.Komut("click plnszsts.png", "pick PckrPlansizsatis 1", "click BtnListele", "pick liste_bilgi 2",
                "click BtnDepo", "pick Liste_Depolar 1", "click Btnileri");
            // By typed barcode, by the stock picker (2 KOLİ of 20 PAKET), by scan (then deleted).
            o.Komut("type Entry_kodu 8690000000011", "enter Entry_kodu", "type Entry_Miktar 10", "click Btn_Ekle");
            o.Komut("click Btn_Stok_Sec", "type Stok_search ŞEKER", "pick Listeye_gelen_Stok 0", "pick PckrBirim 1", "type Entry_Miktar 2", "click Btn_Ekle");
            // The scanned line is row 2 in Liste_stoklar and "answer Sil" deletes it, so only
            // ST001 and ST003 are posted.
            o.Komut("scan 8690000000073", "click barkod2", "type Entry_Miktar 2", "click Btn_Ekle", "pick Liste_stoklar 2", "answer Sil");
            o.Komut("click Btn_Tamamla");
            // VAT codes 3 (8 % of 50) and 2 (1 % of 1.700).
            Assert.Equal(21m, Kdv(o));
            // Confirming posts the lines under series DBTW9, number 4, the number the page
            // proposed.
            var cikti = o.Komut("type EntryAciklama1 kapıda #2", "click BtnOnay");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var h = v.StokHareketleri.Where(x => x.Seri == "DBTW9" && x.Sira == 4).ToList();
            // ST003 is posted as 40, which is 2 KOLİ times 20 PAKET, so quantities reach the
            // server in the base unit.
            Assert.Equal(new[] { ("ST001", 10m), ("ST003", 40m) }, h.Select(x => (x.StokKodu, x.Miktar)));
            Assert.All(h, x => Assert.Equal((4, 1, 2, "120.003"), (x.EvrakTip, x.Tip, x.CikisDepo, x.CariKodu)));
            Assert.Equal(seker - 40, v.Kalan("ST003", 2));
            var c = v.CariHareketleri.Last();
            // Meblag 1750 is the net of 50 plus 1700, and, going by these values, Vergi is indexed
            // by VAT code minus one: index 1 holds 17 (code 2) and index 2 holds 4 (code 3).
            Assert.Equal(("120.003", 4, 1750m, 17m, 4m), (c.CariKodu, c.Sira, c.Meblag, c.Vergi[1], c.Vergi[2]));
            // The customer is debited by net plus VAT: 1750 + 21 = 1771.
            Assert.Equal(bakiye + 1771m, v.Bakiye("120.003"));
            Assert.Equal("kapıda #2", v.EvrakAciklamalari.Single(a => a.EvrakTip == 4 && a.Sira == 4).Acik1);
            o.Komut("pick ListMenu 1", "click plnszsts.png");
            // Reopening the page after number 4 was posted proposes 5, so the number advances past
            // a used one.
            Assert.Equal("5", o.Gorunum<Entry>("EntryNo").Text);
        }

        [Fact]
        public void PlansizSatisEksikBilgiyiSayfaninMesajiylaUyarir()
        {
            using var o = new Oturum();
            var v = Satis(o);
            // Counting movements before and after proves that no refused or unconfirmed step posts
            // anything.
            int hareket = v.StokHareketleri.Count;
            // A customer picked in Cari Analiz is cleared by the sales menu before the sale opens.
            o.Komut("pick ListMenu 3", "click CariAnaliz", "click BtnListele", "pick liste_bilgi 1", "pick ListMenu 1");

            // The customer picked in Cari Analiz must not carry over, so İleri with no customer is
            // refused.
            Assert.Contains("ALERT UYARI: Cari Bilgisi Boş Geçilemez! [TAMAM]", o.Komut("click plnszsts.png", "click Btnileri"));
            o.Komut("click BtnListele", "pick liste_bilgi 0", "click Btnileri");
            Assert.Contains("ALERT UYARI: Lütfen Stok Seçiniz [TAMAM]", o.Komut("click Btn_Ekle"));
            Assert.Contains("ALERT UYARI: Lütfen Miktar Giriniz [TAMAM]", o.Komut("type Entry_kodu ST002", "enter Entry_kodu", "click Btn_Ekle"));
            // A quantity that is not a number gets the same warning as no quantity.
            Assert.Contains("ALERT UYARI: Lütfen Miktar Giriniz [TAMAM]", o.Komut("type Entry_Miktar 2x", "click Btn_Ekle"));
            var cikti = o.Komut("type Entry_Miktar 2", "type Entry_Brm_Fiyat ", "click Btn_Ekle");
            Assert.Contains("ALERT UYARI: ", cikti);
            // An empty unit price must give a warning, not an unhandled exception.
            Assert.DoesNotContain("CRASH", cikti);
            // The line added after the refused one keeps the stock's 1 % VAT (code 2).
            o.Komut("type Entry_Brm_Fiyat 100", "click Btn_Ekle", "click Btn_Tamamla");
            // 2 of ST002 at 100 is 200, and 1 % of that is 2.
            Assert.Equal(2m, Kdv(o));

            // Btn_Tamamla alone posts nothing; only BtnOnay writes movements.
            Assert.Equal(hareket, v.StokHareketleri.Count);
        }

        /// <summary>The unplanned sale's or the return's header: customer row N, depot MERKEZ, then İleri.</summary>
        static string[] Baslik(string kutucuk, int cari) =>
            new[] { $"click {kutucuk}", "click BtnListele", $"pick liste_bilgi {cari}", "click BtnDepo", "pick Liste_Depolar 0", "click Btnileri" };

        /// <summary>
        /// The same check runs for the sale and the return page because both call the server when a
        /// unit is picked.
        /// </summary>
        [Theory]
        [InlineData("plnszsts.png")]
        [InlineData("Iade.png")]
        public void SunucuKapaliykenBirimFiyatiUyarir(string kutucuk)
        {
            using var o = new Oturum();
            Satis(o);
            o.Komut(Baslik(kutucuk, 0));
            o.Komut("click Btn_Stok_Sec", "type Stok_search ŞEKER", "pick Listeye_gelen_Stok 0");
            // SunucuKapali runs the command with the server down, so picking a unit fetches the
            // unit price from a server that cannot answer.
            var cikti = o.SunucuKapali("pick PckrBirim 1");

            Assert.Contains("ALERT UYARI: ", cikti);
            Assert.DoesNotContain("CRASH", cikti);
        }

        [Theory]
        [InlineData("plnszsts.png")]
        [InlineData("Iade.png")]
        public void SunucuKapaliykenOnayUyarirDugmeyiAcar(string kutucuk)
        {
            using var o = new Oturum();
            Satis(o);
            o.Komut(Baslik(kutucuk, 0));
            o.Komut("type Entry_kodu ST001", "enter Entry_kodu", "type Entry_Miktar 1", "click Btn_Ekle", "click Btn_Tamamla");
            // Confirming with the server down must warn and leave BtnOnay enabled, so the user can
            // try again without leaving the page.
            var cikti = o.SunucuKapali("click BtnOnay");

            Assert.Contains("ALERT Uyarı: ", cikti);
            Assert.DoesNotContain("CRASH", cikti);
            Assert.True(o.Gorunum<Button>("BtnOnay").IsEnabled);
        }

        /// <summary>
        /// With PckrPlansizsatis left at its default, a sale posts EvrakTip 1 and a return posts
        /// 13, unlike the EvrakTip 4 that row 1 gives in the other tests.
        /// </summary>
        [Theory]
        [InlineData("plnszsts.png", 1)]
        [InlineData("Iade.png", 13)]
        public void BirakilanBelgeninSatirlariYenisineGecmez(string kutucuk, int evrakTip)
        {
            using var o = new Oturum();
            var v = Satis(o);
            // A document left on its line page with a line of ST002.
            o.Komut(Baslik(kutucuk, 0));
            // Going to menu 0 and back abandons the first document without confirming it.
            o.Komut("type Entry_kodu ST002", "enter Entry_kodu", "type Entry_Miktar 1", "click Btn_Ekle", "pick ListMenu 0", "pick ListMenu 1");

            o.Komut(Baslik(kutucuk, 1));
            o.Komut("type Entry_kodu ST001", "enter Entry_kodu", "type Entry_Miktar 3", "click Btn_Ekle", "click Btn_Tamamla");
            // The VAT covers only the three ST001 items, so the abandoned ST002 line must not
            // appear on the new page.
            Assert.Equal(1.2m, Kdv(o));
            o.Komut("click BtnOnay");

            var h = v.StokHareketleri.Where(x => x.Seri == "DBTW9" && x.Sira == 4).ToList();
            // Only one movement is posted under DBTW9 number 4, which shows that the abandoned
            // document took no number and left no line.
            Assert.Equal(new[] { ("ST001", 3m, evrakTip) }, h.Select(x => (x.StokKodu, x.Miktar, x.EvrakTip)));
        }

        [Fact]
        public void SatisIadeFaturasiDepoyaAlirCariyiAlacaklandirir()
        {
            using var o = new Oturum();
            var v = Satis(o);
            decimal yag = v.Kalan("ST002", 1), bakiye = v.Bakiye("120.001");
            // A date three days back shows that the picked date, not today, is written to every
            // movement.
            var gun = System.DateTime.Today.AddDays(-3);

            // The date chosen first stays when the pickers return.
            o.Komut("click Iade.png", "pick PckrPlansizsatis 1", $"date PckrTarih {gun:yyyy-MM-dd}", "click BtnListele", "pick liste_bilgi 0",
                "click BtnDepo", "pick Liste_Depolar 0", "click Btnileri");
            // 1 KOLİ of ST003 (20 PAKET), then 1 KOLİ of ST002 with its own factor (4 ADET).
            o.Komut("click Btn_Stok_Sec", "type Stok_search ŞEKER", "pick Listeye_gelen_Stok 0", "pick PckrBirim 1", "type Entry_Miktar 1", "click Btn_Ekle");
            o.Komut("click Btn_Stok_Sec", "type Stok_search AYÇİÇEK", "pick Listeye_gelen_Stok 0", "pick PckrBirim 1", "type Entry_Miktar 1", "click Btn_Ekle");
            // A line of 2 added and deleted leaves the VAT as it was.
            o.Komut("type Entry_kodu ST001", "enter Entry_kodu", "type Entry_Miktar 2", "click Btn_Ekle", "pick Liste_stoklar 2", "answer Sil");
            o.Komut("click Btn_Tamamla");
            // The deleted ST001 line adds nothing to this VAT.
            Assert.Equal(16.10m, Kdv(o));
            var cikti = o.Komut("type EntryAciklama1 iade #7", "click BtnOnay");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var h = v.StokHareketleri.Where(x => x.Seri == "DBTW9" && x.Sira == 4).ToList();
            // The ST003 KOLİ becomes 20 and the ST002 KOLİ becomes 4, so each stock's own unit
            // factor is used.
            Assert.Equal(new[] { ("ST003", 20m), ("ST002", 4m) }, h.Select(x => (x.StokKodu, x.Miktar)));
            // A return is marked by Iade true and Yon 0, and it enters depot 1 (GirisDepo) instead
            // of leaving a depot.
            Assert.All(h, x => Assert.Equal((4, true, 0, 1, gun), (x.EvrakTip, x.Iade, x.Yon, x.GirisDepo, x.Tarih)));
            // The returned stock increases depot 1's stock, where a sale would decrease it.
            Assert.Equal(yag + 4, v.Kalan("ST002", 1));
            // The customer is credited, so the balance falls by the return's total.
            Assert.Equal(bakiye - 1625.696m, v.Bakiye("120.001"));
            Assert.Equal("iade #7", v.EvrakAciklamalari.Last().Acik1);
        }

        [Fact]
        public void IadeEksikVeHataliGirdiyiUyarir()
        {
            using var o = new Oturum();
            var v = Satis(o);
            int hareket = v.StokHareketleri.Count;

            // An empty document number is refused before the line page opens.
            var cikti = o.Komut("click Iade.png", "click BtnListele", "pick liste_bilgi 0", "click BtnDepo", "pick Liste_Depolar 0", "type EntryNo ", "click Btnileri");
            Assert.Contains("ALERT UYARI: ", cikti);
            Assert.DoesNotContain("CRASH", cikti);
            // Typing a valid number lets İleri go on to the line page.
            o.Komut("type EntryNo 4", "click Btnileri", "type Entry_kodu ST002", "enter Entry_kodu");
            Assert.Contains("ALERT UYARI: Lütfen Miktar Giriniz [TAMAM]", o.Komut("type Entry_Miktar 2x", "click Btn_Ekle"));
            cikti = o.Komut("type Entry_Miktar 2", "type Entry_Brm_Fiyat ", "click Btn_Ekle");
            Assert.Contains("ALERT UYARI: ", cikti);
            Assert.DoesNotContain("CRASH", cikti);
            // The line added after the refused one keeps the stock's 1 % VAT (code 2).
            o.Komut("type Entry_Brm_Fiyat 100", "click Btn_Ekle", "click Btn_Tamamla");
            Assert.Equal(2m, Kdv(o));

            Assert.Equal(hareket, v.StokHareketleri.Count);
        }

        [Fact]
        public void IadeAyGunSiraliCihazdaSecilenGunYazilir()
        {
            using var o = new Oturum();
            // An en-US device writes dates month first, so 2 January must not be read back as 1
            // February.
            Terminal.Platform.Kultur = new CultureInfo("en-US");
            var v = Satis(o);
            // Day 2 and month 1 differ, so swapping them would show up in the assert.
            var gun = new System.DateTime(System.DateTime.Today.Year, 1, 2);

            o.Komut("click Iade.png", $"date PckrTarih {gun:yyyy-MM-dd}", "click BtnListele", "pick liste_bilgi 0", "click BtnDepo", "pick Liste_Depolar 0",
                "click Btnileri", "type Entry_kodu ST001", "enter Entry_kodu", "type Entry_Miktar 3", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");

            Assert.Equal(("ST001", gun), (v.StokHareketleri.Last().StokKodu, v.StokHareketleri.Last().Tarih));
        }

        [Fact]
        public void IkinciIadeIrsaliyesiKendiBasligiIleYazilir()
        {
            using var o = new Oturum();
            var v = Satis(o);
            // Each loop reopens the sales menu, so the second return starts from a fresh header.
            foreach (var cari in new[] { 0, 1 })
                o.Komut("pick ListMenu 1", "click Iade.png", "click BtnListele", $"pick liste_bilgi {cari}", "click BtnDepo", "pick Liste_Depolar 0",
                    "click Btnileri", "type Entry_kodu ST001", "enter Entry_kodu", "type Entry_Miktar 3", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");

            var h = v.StokHareketleri.Last();
            // The second return carries customer row 1's code 120.002 and the next number, 5, so
            // it does not reuse the first header. Tip 0 is asserted here where the sales tests
            // assert 1.
            Assert.Equal(("ST001", "120.002", 13, 0, 5, 3m), (h.StokKodu, h.CariKodu, h.EvrakTip, h.Tip, h.Sira, h.Miktar));
        }
    }
}
