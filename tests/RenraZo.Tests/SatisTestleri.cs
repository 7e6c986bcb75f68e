// Sales I: planned sale from an open received order, and received/given order entry.
using System;
using System.Globalization;
using System.Linq;
using ErpServer;
using Terminal;
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    /// <summary>
    /// Tests for planned sales, which deliver against open received orders, and for entering
    /// received and given orders. They drive an Oturum and check the server store.
    /// </summary>
    public class SatisTestleri
    {
        /// <summary>Logs in (with the customers and stocks the pickers list, if asked) and opens the sales menu.</summary>
        static void Satis(Oturum o, bool indir = false)
        {
            o.Giris();
            // Only the tests that need the stock or customer pickers pay for the downloads.
            if (indir) o.Komut("pick ListMenu 6", "click cariguncelle.png", "click stokguncelle.png");
            o.Komut("pick ListMenu 1");
        }

        [Fact]
        public void PlanliSatisFaturasiSiparisiSecilenDepodanTeslimEder()
        {
            using var o = new Oturum();
            Satis(o);
            var v = Sunucu.Veri(o.Sunucu);
            // ST001 is read in depot 2, the depot the delivery leaves from below.
            decimal uretim = v.Kalan("ST001", 2), bakiye = v.Bakiye("120.001");
            var gun = DateTime.Today.AddDays(-3);

            // One row per open received order (SA-1, SA-2, DBTW-1), not one per concurrent listing.
            Assert.Contains("Liste_Cariler ListView: 3 rows", o.Komut("click PlanliSatis2.png", "show"));
            // The date chosen first stays when the pickers return.
            o.Komut("pick Liste_Cariler 0", "pick PckrPlansizsatis 1", $"date PckrTarih {gun:yyyy-MM-dd}", "click BtnSorM", "pick Liste_SorM 2",
                "click Btnpersonel", "pick Liste_Personeller 0", "click BtnDepo", "pick Liste_Depolar 1");
            // Depot row 1 is shown as ÜRETİM DEPO, and the proposed document number is 4.
            Assert.Equal("ÜRETİM DEPO", o.Gorunum<Entry>("EntryDepo").Text);
            Assert.Equal("4", o.Gorunum<Entry>("EntryNo").Text.Trim());
            // No stock is handed back on the first opening: no "not in the list" warning.
            Assert.DoesNotContain("ALERT", o.Komut("click Btnileri"));
            o.Komut("type Entry_kodu 8690000000011", "enter Entry_kodu", "type Entry_Miktar 5", "click Btn_Ekle");
            // The order-line picker's return keeps the quantity delivered above.
            o.Komut("click Btn_Stok_Sec", "pick Listeye_gelen_Stok 1", "type Entry_Miktar 2", "click Btn_Ekle");
            o.Komut("click Btn_Tamamla");
            // The VAT shown is the VAT posted below.
            Assert.Equal(("91,64", "614,64"), (o.Gorunum<Entry>("Entry_KDV").Text, o.Gorunum<Entry>("Entry_Genel_Toplam").Text));
            // Staying on the page keeps its lines.
            o.Komut("click BtnCikiss", "answer HAYIR");
            var cikti = o.Komut("type EntryAciklama1 teslim", "click BtnOnay");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            // The delivered quantities of order SA-1's lines are updated on the server, so later
            // deliveries see what is still open.
            Assert.Equal(new[] { 29m, 6m }, v.SiparisSatirlari(0, "SA", 1).Select(s => s.Teslim));
            var h = v.StokHareketleri.Where(x => x.Seri == "DBTW9" && x.Sira == 4).ToList();
            Assert.Equal(new[] { ("ST001", 5m), ("ST004", 2m) }, h.Select(x => (x.StokKodu, x.Miktar)));
            // The salesperson P01 and responsibility centre SM03 picked in the header are written
            // to each movement, together with the picked date.
            Assert.All(h, x => Assert.Equal((4, 1, 2, "P01", "SM03", gun), (x.EvrakTip, x.Tip, x.CikisDepo, x.Plasiyer, x.SorumlulukMerkezi, x.Tarih)));
            Assert.Equal(uretim - 5, v.Kalan("ST001", 2));
            var c = v.CariHareketleri.Last();
            // Net 25 + 498; VAT 8 % of 25 (code 3) and 18 % of 498 (code 4).
            Assert.Equal(("120.001", 63, 4, 523m, 2m, 89.64m), (c.CariKodu, c.EvrakTip, c.Sira, c.Meblag, c.Vergi[2], c.Vergi[3]));
            // The customer is debited by net plus VAT: 523 + 91.64 = 614.64.
            Assert.Equal(bakiye + 614.64m, v.Bakiye("120.001"));
            Assert.Equal("teslim", v.EvrakAciklamalari.Single(a => a.EvrakTip == 4 && a.Sira == 4).Acik1);
        }

        [Fact]
        public void IkinciPlanliSatisKendiBasligiIleSonrakiNumaraya()
        {
            using var o = new Oturum();
            Satis(o);
            var v = Sunucu.Veri(o.Sunucu);
            o.Komut("click PlanliSatis2.png", "pick Liste_Cariler 0", "click Btnileri",
                "type Entry_kodu ST001", "enter Entry_kodu", "type Entry_Miktar 1", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");

            // ImgSatis returns to the sales menu so a second planned sale starts with a new
            // header.
            o.Komut("click ImgSatis", "click PlanliSatis2.png", "pick Liste_Cariler 1");
            Assert.Equal("5", o.Gorunum<Entry>("EntryNo").Text.Trim());
            var cikti = o.Komut("click Btnileri", "type Entry_kodu ST002", "enter Entry_kodu", "type Entry_Miktar 3",
                "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var h = v.StokHareketleri.Last();
            Assert.Equal(("ST002", "120.002", 5, 1), (h.StokKodu, h.CariKodu, h.Sira, h.EvrakTip));
            // The delivery of 3 is booked against order SA-2's first line.
            Assert.Equal(3m, v.SiparisSatirlari(0, "SA", 2)[0].Teslim);
        }

        [Fact]
        public void SiparisinDeposuGosterilenVeTeslimEdilenDepodur()
        {
            using var o = new Oturum();
            Satis(o);
            var v = Sunucu.Veri(o.Sunucu);
            // The extra order line asks for depot 2, which differs from the depot the first rows
            // show, so the test can see whether the order's own depot is used.
            v.Siparisler.Add(new SiparisSatiri { Guid = "sa3", GrupGuid = "sa3", Tip = 0, Seri = "SA", Sira = 3, CariKodu = "120.003",
                StokKodu = "ST006", Miktar = 30, BirimFiyat = 12, DepoNo = 2, Tarih = new DateTime(2026, 12, 9), No = v.Sonraki() });

            // Row 3 is the added order, after the three seeded rows.
            o.Komut("click PlanliSatis2.png", "pick Liste_Cariler 3");
            Assert.Equal("ÜRETİM DEPO", o.Gorunum<Entry>("EntryDepo").Text);
            o.Komut("click Btnileri", "click Btn_Stok_Sec", "pick Listeye_gelen_Stok 0", "type Entry_Miktar 10", "click Btn_Ekle",
                "click Btn_Tamamla", "click BtnOnay");

            var h = v.StokHareketleri.Last();
            // SiparisGuid links the movement to the delivered order line, and CikisDepo follows
            // the order's depot 2.
            Assert.Equal(("ST006", 10m, 2, "sa3"), (h.StokKodu, h.Miktar, h.CikisDepo, h.SiparisGuid));
        }

        [Fact]
        public void AyGunSiraliCihazdaBugunVeSecilenGunYazilir()
        {
            using var o = new Oturum();
            // The en-US culture makes decimals use a point and dates go month first, and the sale
            // must still post right.
            Platform.Kultur = new CultureInfo("en-US");
            Satis(o);
            var v = Sunucu.Veri(o.Sunucu);
            var gun = new DateTime(DateTime.Today.Year, 1, 2);

            // 2 of ST004 from the order's lines: its price 249.00 as sent by the server.
            o.Komut("click PlanliSatis2.png", "pick Liste_Cariler 0", "click Btnileri", "click Btn_Stok_Sec", "pick Listeye_gelen_Stok 1",
                "type Entry_Miktar 2", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");
            var h = v.StokHareketleri.Last();
            // 2 × 249 = 498 shows the price was read as 249, not 24900, and the default date is
            // today.
            Assert.Equal(("ST004", 498m, DateTime.Today), (h.StokKodu, h.Tutar, h.Tarih));

            o.Komut("click ImgSatis", "click PlanliSatis2.png", "pick Liste_Cariler 1", $"date PckrTarih {gun:yyyy-MM-dd}", "click Btnileri",
                "type Entry_kodu ST002", "enter Entry_kodu", "type Entry_Miktar 1", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");
            Assert.Equal(("ST002", gun), (v.StokHareketleri.Last().StokKodu, v.StokHareketleri.Last().Tarih));
        }

        [Fact]
        public void PlanliSatisEksikVeHataliGirdiyiUyarir()
        {
            using var o = new Oturum();
            Satis(o);
            var v = Sunucu.Veri(o.Sunucu);
            int hareket = v.StokHareketleri.Count;

            // An empty document number warns and keeps the user on PlanliSatis2.
            var cikti = o.Komut("click PlanliSatis2.png", "pick Liste_Cariler 0", "type EntryNo ", "click Btnileri");
            Assert.Contains("ALERT UYARI: ", cikti);
            Assert.DoesNotContain("CRASH", cikti);
            Assert.Equal("PlanliSatis2", o.Sayfa.GetType().Name);
            o.Komut("type EntryNo 4", "click Btnileri", "type Entry_kodu ST001", "enter Entry_kodu");
            // The planned-sale page uses its own warning text for a quantity that is not a number.
            Assert.Contains("ALERT UYARI: Miktar giriniz. [TAMAM]", o.Komut("type Entry_Miktar 2x", "click Btn_Ekle"));
            cikti = o.Komut("type Entry_Miktar 2", "type Entry_Brm_Fiyat ", "click Btn_Ekle");
            Assert.Contains("ALERT UYARI: ", cikti);
            Assert.DoesNotContain("CRASH", cikti);

            Assert.Equal(hareket, v.StokHareketleri.Count);
        }

        [Fact]
        public void KullanilmisEvrakNumarasiReddedilir()
        {
            using var o = new Oturum();
            Satis(o);
            o.Komut("click PlanliSatis2.png", "pick Liste_Cariler 0");
            // Another device posts a dispatch note under the number proposed here.
            var v = Sunucu.Veri(o.Sunucu);
            // The movement is added after the header is filled but before İleri, so the number
            // proposed as 4 is already used when the page checks it.
            v.StokHareketleri.Add(new StokHareketi { Seri = "DBTW9", Sira = 4, EvrakTip = 1, Tip = 1, StokKodu = "ST006", Miktar = 1, CikisDepo = 1, No = v.Sonraki() });

            var cikti = o.Komut("click Btnileri");

            // The used number is refused at İleri, and the page stays so another number can be
            // typed.
            Assert.Contains("ALERT UYARI: Bu evrak numarasına ait kayıt vardır. Başka evrak numarası giriniz. [TAMAM]", cikti);
            Assert.Equal("PlanliSatis2", o.Sayfa.GetType().Name);
        }

        /// <summary>
        /// Menu 1 enters received orders (Tip 0) and menu 2 enters given orders (Tip 1). Each order
        /// must then appear in its own planned-entry list.
        /// </summary>
        [Theory]
        [InlineData(1, "AlinanSiparis.png", 0, 2, "PlanliSatis2.png")]
        [InlineData(2, "VerilenSiparis.png", 1, 5, "planlimal.png")]
        public void SiparisGirisiAcikSiparislerdeGorunur(int menu, string kutucuk, int tip, int cari, string planli)
        {
            using var o = new Oturum();
            var v = Sunucu.Veri(o.Sunucu);
            // The rename is made before the stock download, so the picker searched for DETERJAN
            // lists the new name.
            v.Stok("ST004").Ad = "SIVI DETERJAN #4";
            o.Giris();
            o.Komut("pick ListMenu 6", "click cariguncelle.png", "click stokguncelle.png", $"pick ListMenu {menu}");

            // EntryOP 30 becomes the payment plan G30 on the stored order line.
            o.Komut($"click {kutucuk}", "click BtnListele", $"pick liste_bilgi {cari}", "click BtnDepo", "pick Liste_Depolar 1", "type EntryOP 30", "click Btnileri");
            // 2 KOLİ of ST004 (4 ADET each) at the base unit's price.
            o.Komut("click Btn_Stok_Sec", "type Stok_search DETERJAN", "pick Listeye_gelen_Stok 0", "pick PckrBirim 1",
                "type Entry_Miktar 2", "click Btn_Ekle", "click Btn_Tamamla");
            var cikti = o.Komut("type EntryAciklama1 kapı #3", "click BtnOnay");

            Assert.Contains("ALERT UYARI: Siparişiniz Eklendi [OK]", cikti);
            Assert.Equal("kapı #3", v.EvrakAciklamalari.Last().Acik1);
            var s = v.Siparisler.Last();
            // 2 KOLİ of 4 ADET are stored as 8 at the base unit's price of 249, in depot 2.
            Assert.Equal((tip, "DBTW9", 1, "ST004", 8m, 249m, 2, "G30"), (s.Tip, s.Seri, s.Sira, s.StokKodu, s.Miktar, s.BirimFiyat, s.DepoNo, s.OdemePlani));
            var liste = o.Komut($"pick ListMenu {menu}", $"click {planli}", "show");
            // The planned list shows the customer name, company name, today's date in dd.MM.yyyy,
            // and the order number 1.
            Assert.Contains(v.CariAdi(s.CariKodu) + " | RENRAZO DEMO TİC. A.Ş. | " + DateTime.Today.ToString("dd.MM.yyyy") + " | 1", liste);
        }
    }
}
