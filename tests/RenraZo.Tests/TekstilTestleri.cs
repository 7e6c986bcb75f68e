// Textile: planned textile sale by colour and size, textile order entry, retail stock list
// (AnaMenuu → Tekstil → TektstilMenu).
using System;
using System.Globalization;
using System.Linq;
using ErpServer;
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    public class TekstilTestleri
    {
        const string Tisort = "0bde0010-0000-4000-9000-000000000005"; // DBTW-1, KARDEŞLER TEKSTİL, TK001

        static VeriDeposu Tekstil(Oturum o, bool cariIndir = false)
        {
            o.Giris();
            if (cariIndir) o.Komut("pick ListMenu 6", "click cariguncelle", "pick ListMenu 0");
            o.Komut("click ImgTekstil");
            return Sunucu.Veri(o.Sunucu);
        }

        /// <summary>Opens the planned sale and clears its filters (a depot picked earlier in the process stays in Depos).</summary>
        static string PlanliSatis(Oturum o) => o.Komut("click PlanliSatis2", "click BtnTemizle", "show");

        /// <summary>Opens the textile order DBTW-1 (third open received order) at the lines page.</summary>
        static void SiparisiAc(Oturum o, int satisTuru = 0)
        {
            PlanliSatis(o);
            o.Komut("pick Liste_Cariler 2", $"pick PckrPlansizsatis {satisTuru}", "click Btnileri");
        }

        [Fact]
        public void PlanliTekstilSatisiKullanilmisEvrakNumarasiniReddeder()
        {
            using var o = new Oturum();
            var v = Tekstil(o);
            PlanliSatis(o);
            o.Komut("pick Liste_Cariler 2");
            // Another device posts a dispatch note under the number proposed here.
            int sira = int.Parse(o.Gorunum<Entry>("EntryNo").Text);
            v.StokHareketleri.Add(new StokHareketi { Seri = "DBTW", Sira = sira, EvrakTip = 1, Tip = 1, StokKodu = "TK001", Miktar = 1, CikisDepo = 1, No = v.Sonraki() });

            Assert.Contains("ALERT UYARI: Bu evrak numarasına ait kayıt vardır. Başka evrak numarası giriniz. [TAMAM]", o.Komut("click Btnileri"));
            Assert.Equal("PlanliSts2", o.Sayfa.GetType().Name);
        }

        [Fact]
        public void PlanliTekstilSatisiRenkVeBedenleTeslimEder()
        {
            using var o = new Oturum();
            var v = Tekstil(o);

            // Every open received order once (the list is read from offset 0, by the count).
            Assert.Contains("Liste_Cariler ListView: 3 rows", PlanliSatis(o));
            // A date picked before the SorM and depot pages stays when the page appears again.
            o.Komut("pick Liste_Cariler 2", "date PckrTarih 2026-03-07", "click BtnSorM", "pick Liste_SorM 2");
            Assert.Equal("SATIŞ", o.Gorunum<Entry>("EntrySorM").Text);
            o.Komut("click BtnDepo", "pick Liste_Depolar 1");
            Assert.Equal("ÜRETİM DEPO", o.Gorunum<Entry>("EntryDepo").Text);
            o.Komut("click Btnileri",
                // With the pickers: the stock, then colour BEYAZ and size M.
                "click Btn_Stok_Sec", "pick Listeye_gelen_Stok 0", "pick PickerRenk 1", "pick PickerBeden 1", "type Entry_Miktar 2", "click Btn_Ekle",
                // By the barcode of SİYAH L.
                "type Entry_kodu 8691011300000", "type Entry_Brm_Fiyat 149,90", "type Entry_Miktar 5", "click Btn_Ekle");
            var satirlar = o.Komut("show");
            Assert.Contains("PickerRenk Picker: SİYAH  {0:SİYAH 1:BEYAZ 2:LACİVERT}", satirlar);
            Assert.Contains("[2] TK001 | BASIC TİŞÖRT | 5 | 5 | 0", satirlar);
            Assert.Contains("[3] TK001 | BASIC TİŞÖRT | 4 | 2 | 2", satirlar);
            Assert.Contains("[7] TK002 | KOT PANTOLON | 2 | 0 | 2", satirlar);

            o.Komut("click Btn_Tamamla");
            // VAT 8 % (code 3) of 7 × 149,90.
            Assert.Equal("83,94", o.Gorunum<Entry>("Entry_KDV").Text);
            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", o.Komut("click BtnOnay"));

            // A delivery note (evrak tip 1) of the header's series and number, out of the depot shown.
            var h = v.StokHareketleri.Where(x => x.Seri == "DBTW" && x.Sira == 1).ToList();
            Assert.Equal(new[] { 5m, 2m }, h.Select(x => x.Miktar).OrderByDescending(m => m));
            Assert.All(h, x => Assert.Equal((1, 1, "TK001", "120.004", 2, Tisort, new DateTime(2026, 3, 7)), (x.EvrakTip, x.Tip, x.StokKodu, x.CariKodu, x.CikisDepo, x.SiparisGuid, x.Tarih)));
            Assert.Equal(7m, v.Siparisler.Single(s => s.Guid == Tisort).Teslim);
        }

        [Fact]
        public void PlanliTekstilSatisiEgikCizgiliTarihliCihazdaSecilenTarihleKaydedilir()
        {
            using var o = new Oturum();
            Terminal.Platform.Kultur = new CultureInfo("en-US");
            var v = Tekstil(o);
            PlanliSatis(o);
            var cikti = o.Komut("pick Liste_Cariler 2", "date PckrTarih 2026-03-07", "click Btnileri",
                "type Entry_kodu 8691011300000", "type Entry_Brm_Fiyat 149.90", "type Entry_Miktar 1", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");

            Assert.DoesNotContain("CRASH", cikti);
            Assert.Equal(new DateTime(2026, 3, 7), v.StokHareketleri.Single(x => x.Seri == "DBTW" && x.Sira == 1).Tarih);
        }

        [Fact]
        public void PlanliTekstilSatisiHataliEklemeVeSunucuKapaliykenCokmez()
        {
            using var o = new Oturum();
            Tekstil(o);
            SiparisiAc(o);
            // Without a price (Temizle: a stock picked in an earlier run of the page stays in SevkStok_Renk).
            var cikti = o.Komut("click Btn_Temizle", "type Entry_kodu 8691011300000", "type Entry_Miktar 1", "click Btn_Ekle");
            Assert.Contains("ALERT UYARI: The input string '' was not in a correct format. [TAMAM]", cikti);

            cikti = o.SunucuKapali("type Entry_Brm_Fiyat 149,90", "click Btn_Ekle", "back", "click Btnileri", "click BtnSorM");
            Assert.DoesNotContain("CRASH", cikti);
            // Ekle, the header page appearing again, İleri, the SorM list: each request's failure is shown.
            Assert.Equal(4, cikti.Split("ALERT UYARI: ").Length - 1);
        }

        [Fact]
        public void IkinciTekstilSatisiFaturaOlarakKendiBasligiylaKaydedilir()
        {
            using var o = new Oturum();
            var v = Tekstil(o);
            SiparisiAc(o);
            o.Komut("type Entry_kodu 8691011300000", "type Entry_Brm_Fiyat 149,90", "type Entry_Miktar 1", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");

            o.Komut("click ImgTekstil");
            SiparisiAc(o, 1);
            var cikti = o.Komut("type Entry_kodu 8691011300000", "type Entry_Brm_Fiyat 100", "type Entry_Miktar 2", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");

            Assert.Contains("ALERT Uyarı: Kaydedildi [TAMAM]", cikti);
            var h = v.StokHareketleri.Single(x => x.Seri == "DBTW" && x.Sira == 2);
            Assert.Equal((4, 2m, "120.004"), (h.EvrakTip, h.Miktar, h.CariKodu));
            var c = v.CariHareketleri.Single(x => x.Seri == "DBTW");
            Assert.Equal(("120.004", 63, 200m), (c.CariKodu, c.EvrakTip, c.Meblag));
            Assert.Equal(3m, v.Siparisler.Single(s => s.Guid == Tisort).Teslim);
        }

        [Fact]
        public void TekstilSiparisiKaydedilirAcikSiparislerdeGorunur()
        {
            using var o = new Oturum();
            var v = Tekstil(o, cariIndir: true);

            // A visit to the given-orders tile does not make the next received order a given one.
            o.Komut("click VerilenSiparis", "back", "click AlinanSiparis", "click BtnSec", "pick liste_bilgi 3", "click BtnSrm", "pick Liste_SorM 1");
            Assert.Equal(("KARDEŞLER TEKSTİL", "ÜRETİM"), (o.Gorunum<Entry>("Entry_adi").Text, o.Gorunum<Entry>("EntrySrm").Text));
            // An order without lines is refused.
            Assert.Contains("ALERT UYARI: Lütfen Stok Ekleyin [TAMAM]", o.Komut("click Btn_ileri", "click Btn_Tamamla", "click BtnOnay", "back"));
            var cikti = o.Komut("type Entry_kodu 8691021300000", "enter Entry_kodu",
                "pick PickerRenk 0", "pick PickerBeden 2", "type Entry_Miktar 2", "click Btn_Ekle", "click Btn_Tamamla", "click BtnOnay");

            Assert.Contains("ALERT UYARI: Siparişiniz Eklendi [OK]", cikti);
            var s = v.Siparisler.Single(x => x.Seri == "DBTW" && x.Sira == 2);
            Assert.Equal((0, "120.004", "TK002", 2m, 399.9m, 1), (s.Tip, s.CariKodu, s.StokKodu, s.Miktar, s.BirimFiyat, s.DepoNo));
            o.Komut("click Btn_Cikis", "answer EVET", "click ImgTekstil");
            var liste = PlanliSatis(o);
            Assert.Contains($"KARDEŞLER TEKSTİL | RENRAZO DEMO TİC. A.Ş. | {DateTime.Today:dd.MM.yyyy} | 2", liste);
            // A customer picked with "?" becomes the filter.
            o.Komut("click BtnCari", "pick liste_bilgi 0");
            Assert.Equal("ABC MARKET LTD. ŞTİ.", o.Gorunum<Entry>("EntryCari").Text);
        }

        [Fact]
        public void TekstilSiparisiNoktaOndalikliCihazdaSatirsizReddedilir()
        {
            using var o = new Oturum();
            Terminal.Platform.Kultur = new CultureInfo("en-US");
            Tekstil(o);

            Assert.Contains("ALERT UYARI: Lütfen Stok Ekleyin [TAMAM]", o.Komut("click AlinanSiparis", "click Btn_ileri", "click Btn_Tamamla", "click BtnOnay"));
        }

        [Fact]
        public void PerakendeStoklarSecilenStokuSiparisSatirinaVerir()
        {
            using var o = new Oturum();
            Tekstil(o);

            var liste = o.Komut("click AlinanSiparis", "click Btn_ileri", "click Btn_Stok_Sec", "show");
            Assert.Contains("Listeye_gelen_Stok ListView: 8 rows", liste);
            Assert.Contains("[7] KOT PANTOLON | 60 | 399,90", liste);

            o.Komut("pick Listeye_gelen_Stok 7");

            Assert.Equal("TekstilUrunEkle", o.Sayfa.GetType().Name);
            Assert.Equal(("TK002", "KOT PANTOLON", "399,90"),
                (o.Gorunum<Entry>("Entry_kodu").Text, o.Gorunum<Entry>("EntryStokAdi").Text, o.Gorunum<Entry>("Entry_Brm_Fiyat").Text));
        }
    }
}
