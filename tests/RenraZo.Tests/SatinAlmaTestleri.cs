// Purchasing: planned goods receipt against a given order, unplanned goods receipt, purchase return.
using System.Globalization;
using System.Linq;
using ErpServer;
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    public class SatinAlmaTestleri
    {
        static readonly CultureInfo tr = new CultureInfo("tr-TR");

        /// <summary>Logs in, downloads the customers and stocks the pickers list, and opens the purchasing menu.</summary>
        static string SatinAlma(Oturum o, bool indir = true)
        {
            o.Giris();
            var c = indir ? o.Komut("pick ListMenu 6", "click cariguncelle.png", "click stokguncelle.png") : "";
            return c + o.Komut("pick ListMenu 2");
        }

        [Fact]
        public void PlanliMalKabulSiparisSatirlariniDepoyaAlir()
        {
            using var o = new Oturum();
            SatinAlma(o, indir: false);
            var v = Sunucu.Veri(o.Sunucu);
            decimal merkez = v.Kalan("ST001", 1);

            var liste = o.Komut("click planlimal.png", "show");
            // One row per open given order (SV-1, SV-2), not one per concurrent listing.
            Assert.Contains("Liste_Cariler ListView: 2 rows", liste);

            var cikti = o.Komut("pick Liste_Cariler 0", "click Btnileri");
            Assert.DoesNotContain("Listede olan ürünleri", cikti);
            // A code typed without Enter has no price yet: Ekle is refused, the page goes on.
            cikti = o.Komut("type Entry_kodu ST001", "type Entry_Miktar 1", "click Btn_Ekle");
            Assert.Contains("ALERT UYARI:", cikti);
            Assert.DoesNotContain("CRASH", cikti);
            cikti = o.Komut("type Entry_kodu 8690000000011", "enter Entry_kodu", "click Btn_Ekle");
            Assert.Contains("ALERT UYARI: Miktar giriniz. [TAMAM]", cikti);
            o.Komut("type Entry_Miktar 10", "click Btn_Ekle");
            // The stock picker's return must keep the quantity received above.
            o.Komut("click Btn_Stok_Sec", "pick Listeye_gelen_Stok 1", "type Entry_Miktar 5", "click Btn_Ekle");
            o.Komut("click Btn_Tamamla");
            // VAT 8 % of 50 (code 3) and 1 % of 750 (code 2), on the lines' amounts as they are posted.
            Assert.Equal("11,50", o.Gorunum<Entry>("Entry_KDV").Text);
            cikti = o.Komut("click BtnOnay");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var satirlar = v.SiparisSatirlari(1, "SV", 1);
            Assert.Equal(new[] { 250m, 15m }, satirlar.Select(s => s.Teslim));
            var h = v.StokHareketleri.Last(x => x.StokKodu == "ST001");
            Assert.Equal((13, 0, "320.001", 10m, 1), (h.EvrakTip, h.Tip, h.CariKodu, h.Miktar, h.GirisDepo));
            Assert.Equal(merkez + 10, v.Kalan("ST001", 1));
        }

        [Fact]
        public void PlansizMalKabulFaturasiStokVeCariHareketiYazarNumarayiIlerletir()
        {
            using var o = new Oturum();
            SatinAlma(o);
            var v = Sunucu.Veri(o.Sunucu);
            int no = v.SonrakiNo("DBTW9");

            // A customer picked in Cari Analiz is cleared by the purchasing menu before the receipt opens.
            o.Komut("pick ListMenu 3", "click CariAnaliz", "click BtnListele", "pick liste_bilgi 1", "pick ListMenu 2");
            var cikti = o.Komut("click plnszmal.png", "click Btnileri");
            Assert.Contains("ALERT UYARI: Cari Bilgisi Boş Geçilemez! [TAMAM]", cikti);
            o.Komut("click BtnListele", "pick liste_bilgi 4", "pick PckrPlansizsatis 1", "click Btnileri");
            // A typed code is looked up and the field keeps the stock code, which the price request and the line take.
            o.Komut("type Entry_kodu 8690000000028", "enter Entry_kodu");
            Assert.Equal("ST001", o.Gorunum<Entry>("Entry_kodu").Text);
            // 1 KOLİ of ST001 (24) and 2 KOLİ of ST002 (4 each): each stock with its own unit factors.
            o.Komut("click Btn_Stok_Sec", "pick Listeye_gelen_Stok 0", "pick PckrBirim 2", "type Entry_Miktar 1", "click Btn_Ekle");
            o.Komut("click Btn_Stok_Sec", "pick Listeye_gelen_Stok 1", "pick PckrBirim 1", "type Entry_Miktar 2");
            // An emptied price is refused; typed again, the line keeps its stock's VAT code.
            Assert.Contains("ALERT UYARI:", o.Komut("type Entry_Brm_Fiyat", "click Btn_Ekle"));
            o.Komut("type Entry_Brm_Fiyat 189,90", "click Btn_Ekle", "click Btn_Tamamla");
            // VAT codes 3 (8 %) and 2 (1 %) on the line totals 120 and 1.519,20.
            Assert.Equal(24.79m, decimal.Parse(o.Gorunum<Entry>("Entry_KDV").Text, tr));
            cikti = o.Komut("click BtnOnay");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var yeni = v.StokHareketleri.Where(h => h.Seri == "DBTW9" && h.Sira == no).ToList();
            Assert.Equal(new[] { ("ST001", 24m), ("ST002", 8m) }, yeni.Select(h => (h.StokKodu, h.Miktar)));
            Assert.All(yeni, h => Assert.Equal((3, 0, 1), (h.EvrakTip, h.Tip, h.GirisDepo)));
            var c = v.CariHareketleri.Single(h => h.Seri == "DBTW9" && h.Sira == no);
            Assert.Equal(("320.001", 1639.2m, 1), (c.CariKodu, c.Meblag, c.Tip));
            Assert.All(yeni, h => Assert.Equal(c.Guid, h.FatUuid));
            o.Komut("click plnszmal.png");
            Assert.Equal((no + 1).ToString(), o.Gorunum<Entry>("EntryNo").Text);
        }

        [Fact]
        public void PlanliMalKabulNoktaOndalikliCihazdaSiparisFiyatiniOkur()
        {
            using var o = new Oturum();
            Terminal.Platform.Kultur = new CultureInfo("en-US");
            SatinAlma(o, indir: false);
            var v = Sunucu.Veri(o.Sunucu);

            // ST001's order price comes as "3.20": 10 received are 32.
            o.Komut("click planlimal.png", "pick Liste_Cariler 0", "click Btnileri", "click Btn_Stok_Sec", "pick Listeye_gelen_Stok 0",
                "type Entry_Miktar 10", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");

            var h = v.StokHareketleri.Last(x => x.StokKodu == "ST001");
            Assert.Equal((10m, 32m), (h.Miktar, h.Tutar));
        }

        /// <summary>The unplanned receipt's or the return's header with supplier 320.001 and MERKEZ, then İleri.</summary>
        static string[] Baslik(string kutucuk) =>
            new[] { $"click {kutucuk}", "click BtnListele", "pick liste_bilgi 4", "click BtnDepo", "pick Liste_Depolar 0", "click Btnileri" };

        [Theory]
        [InlineData("plnszmal.png")]
        [InlineData("Iade.png")]
        public void BirimFiyatiSunucuKapaliykenUyarir(string kutucuk)
        {
            using var o = new Oturum();
            SatinAlma(o);
            o.Komut(Baslik(kutucuk).Concat(new[] { "click Btn_Stok_Sec", "pick Listeye_gelen_Stok 0" }).ToArray());
            var cikti = o.SunucuKapali("pick PckrBirim 1");

            Assert.DoesNotContain("CRASH", cikti);
            Assert.Contains("ALERT UYARI:", cikti);
        }

        [Theory]
        [InlineData("plnszmal.png")]
        [InlineData("Iade.png")]
        public void OnayiSunucuKapaliykenUyarir(string kutucuk)
        {
            using var o = new Oturum();
            SatinAlma(o);
            // No line is needed: Onayla first asks the server for the document number.
            o.Komut(Baslik(kutucuk).Append("click Btn_Tamamla").ToArray());
            var cikti = o.SunucuKapali("click BtnOnay");

            Assert.DoesNotContain("CRASH", cikti);
            Assert.Contains("ALERT Uyarı:", cikti);
            Assert.True(o.Gorunum<Button>("BtnOnay").IsEnabled);
        }

        [Theory]
        [InlineData("plnszmal.png")]
        [InlineData("Iade.png")]
        public void BirakilanBelgeninSatirlariYenisineGecmez(string kutucuk)
        {
            using var o = new Oturum();
            SatinAlma(o);
            var v = Sunucu.Veri(o.Sunucu);
            int no = v.SonrakiNo("DBTW9");
            // A document left on its line page with a line of ST002.
            o.Komut(Baslik(kutucuk));
            o.Komut("type Entry_kodu ST002", "enter Entry_kodu", "type Entry_Miktar 1", "click Btn_Ekle", "pick ListMenu 0", "pick ListMenu 2");

            o.Komut(Baslik(kutucuk));
            o.Komut("type Entry_kodu ST001", "enter Entry_kodu", "type Entry_Miktar 3", "click Btn_Ekle", "click Btn_Tamamla");
            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", o.Komut("click BtnOnay"));

            Assert.Equal(new[] { ("ST001", 3m) }, v.StokHareketleri.Where(h => h.Seri == "DBTW9" && h.Sira == no).Select(h => (h.StokKodu, h.Miktar)));
        }

        [Fact]
        public void SatinIadeTedarikciyeCikisYazarDepoBakiyesiDuser()
        {
            using var o = new Oturum();
            SatinAlma(o);
            var v = Sunucu.Veri(o.Sunucu);
            decimal merkez = v.Kalan("ST002", 1);

            // A first İleri without a supplier, then one without a depot: neither header may reach the posting.
            var cikti = o.Komut("click Iade.png", "click Btnileri", "click BtnListele", "pick liste_bilgi 4", "click Btnileri");
            Assert.Contains("ALERT UYARI: Cari Bilgisi Boş Geçilemez! [TAMAM]", cikti);
            Assert.Contains("ALERT UYARI: Depo Seçiniz [TAMAM]", cikti);
            o.Komut("click BtnDepo", "pick Liste_Depolar 0", "type EntryBelge IAD-7", "click Btnileri");
            // 1 PAKET of ST001 (6), then 1 KOLİ of ST002 (4): each stock with its own unit factors.
            o.Komut("click Btn_Stok_Sec", "pick Listeye_gelen_Stok 0", "pick PckrBirim 1", "type Entry_Miktar 1", "click Btn_Ekle");
            // Back from the stock picker the list still shows the lines, not the characters of a JSON answer.
            var ekran = o.Komut("click Btn_Stok_Sec", "pick Listeye_gelen_Stok 1", "show");
            Assert.Contains("Liste_stoklar ListView: 1 rows", ekran);
            // An emptied price is refused; typed again, the line keeps its stock's VAT code.
            Assert.Contains("ALERT UYARI:", o.Komut("pick PckrBirim 1", "type Entry_Miktar 1", "type Entry_Brm_Fiyat", "click Btn_Ekle"));
            o.Komut("type Entry_Brm_Fiyat 189,90", "click Btn_Ekle", "click Btn_Tamamla");
            // VAT codes 3 (8 %) and 2 (1 %) on the line totals 30 and 759,60.
            Assert.Equal(10.00m, decimal.Parse(o.Gorunum<Entry>("Entry_KDV").Text, tr));
            cikti = o.Komut("click BtnOnay");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var yeni = v.StokHareketleri.TakeLast(2).ToList();
            Assert.Equal(new[] { ("ST001", 6m), ("ST002", 4m) }, yeni.Select(h => (h.StokKodu, h.Miktar)));
            Assert.All(yeni, h => Assert.Equal(("320.001", "IAD-7", 1, true), (h.CariKodu, h.BelgeNo, h.CikisDepo, h.Iade)));
            Assert.Equal(merkez - 4, v.Kalan("ST002", 1));
        }

        [Fact]
        public void SatinIadeEgikCizgiliTarihliCihazdaTarihiDogruYazar()
        {
            using var o = new Oturum();
            Terminal.Platform.Kultur = new CultureInfo("en-US");
            SatinAlma(o);
            var v = Sunucu.Veri(o.Sunucu);
            var gun = System.DateTime.Today.AddDays(-3);
            string[] iade = { "click Btnileri", "type Entry_kodu ST001", "enter Entry_kodu", "type Entry_Miktar 2", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay" };

            // Today's date, then a date picked before the supplier and the depot, which return to the header page.
            o.Komut(new[] { "click Iade.png", "click BtnListele", "pick liste_bilgi 4", "click BtnDepo", "pick Liste_Depolar 0" }.Concat(iade).ToArray());
            var cikti = o.Komut(new[] { "click Iade.png", $"date PckrTarih {gun:yyyy-MM-dd}", "click BtnListele", "pick liste_bilgi 4", "click BtnDepo", "pick Liste_Depolar 0" }.Concat(iade).ToArray());

            Assert.DoesNotContain("CRASH", cikti);
            var h = v.StokHareketleri.TakeLast(2).ToList();
            Assert.Equal(new[] { System.DateTime.Today, gun }, h.Select(x => x.Tarih));
        }
    }
}
