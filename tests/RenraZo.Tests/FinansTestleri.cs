// Finance, reports and the Eko menu: customer analysis, collection and payment, stock report,
// customer report with its document popup, order detail, the Eko tiles.
using System;
using System.Globalization;
using System.Linq;
using ErpServer;
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    public class FinansTestleri
    {
        /// <summary>
        /// Goes to side-menu entry 6 and downloads the customers, then the stocks, so that the
        /// customer and stock pickers used by the later steps have rows to pick.
        /// </summary>
        static void Indir(Oturum o) => o.Komut("pick ListMenu 6", "click cariguncelle", "click stokguncelle");

        /// <summary>FinansMenu → Cari Analiz, customer row N of the picker.</summary>
        static void Analiz(Oturum o, int satir) => o.Komut("pick ListMenu 3", "click CariAnaliz", "click BtnListele", $"pick liste_bilgi {satir}");

        /// <summary>
        /// Throws InvalidCastException if the named view is not an Entry.
        /// </summary>
        static string Metin(Oturum o, string ad) => o.Gorunum<Entry>(ad).Text;

        /// <summary>
        /// Matches only requests the server answered with 200, where both dates are the first two
        /// query values and at least one more parameter follows. This lets a test check the dates
        /// the app sent instead of what a page shows.
        /// </summary>
        static bool Istendi(string uc, string tarih1, string tarih2) =>
            HttpIzi.Istekler.Any(i => i.StartsWith("200 ") && i.Contains($"/{uc}/?tarih1={tarih1}&tarih2={tarih2}&"));

        /// <summary>
        /// Uses the invariant culture, so the expected date stays ISO-formatted on an en-US device.
        /// </summary>
        static string Bugun => DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        [Fact]
        public void CariAnalizSatisSonrasiBakiyeSiparisVeLimitleriGosterir()
        {
            using var o = new Oturum();
            o.Giris();
            Indir(o);
            // The movement is added after the download, so it only shows up because the analysis
            // asks the live server.
            var veri = Sunucu.Veri(o.Sunucu);
            // A sale invoice posted earlier for YILDIZ GIDA (balance 5.000,00 before).
            veri.CariHareketleri.Add(new CariHareketi
            {
                Guid = Guid.NewGuid().ToString(), No = veri.Sonraki(), CariKodu = "120.002", Tarih = DateTime.Today,
                EvrakTip = 63, Seri = "DBTW9", Sira = 9, Cinsi = 6, Tip = 0, Meblag = 1000,
            });

            Analiz(o, 1);

            Assert.Equal("YILDIZ GIDA A.Ş.", Metin(o, "EntryCariAdi"));
            Assert.Equal("6.000,00", Metin(o, "EntryBakiye"));
            Assert.Equal("4.930,00", Metin(o, "EntryBekleyenSiparis"));
            Assert.Equal("820,00", Metin(o, "EntryFaturasizIrsaliye"));
            Assert.Equal("100.000,00", Metin(o, "EntryKrediLimiti"));
            // The expected figures agree with 100.000 − 6.000 − 4.930 − 820 = 88.250. The en-US
            // test below gets 89,250.00 the same way from the balance of 5.000.
            Assert.Equal("88.250,00", Metin(o, "EntryKalanLimit"));
            Assert.Equal("2.500,00", Metin(o, "EntryCek"));
            Assert.Equal("0,00", Metin(o, "EntrySenet"));
        }

        [Fact]
        public void CariAnalizAbdBicimliCihazdaTutarlariGosterir()
        {
            using var o = new Oturum();
            // The culture is set before login, so every page opened later formats and parses
            // amounts as en-US, with comma thousands and dot decimals.
            Terminal.Platform.Kultur = new CultureInfo("en-US");
            o.Giris();
            Indir(o);

            Analiz(o, 1);

            // StartsWith lets the field carry text after the number.
            Assert.StartsWith("5,000.00", Metin(o, "EntryBakiye"));
            Assert.StartsWith("89,250.00", Metin(o, "EntryKalanLimit"));

            // A collection typed in the device's format reaches the server as the same amount.
            o.Komut("back", "click ths", "click BtnListele", "pick liste_bilgi 1", "type EntryTutar 1500.5", "click BtnKaydet");
            // The newest movement is the collection just saved, and "1500.5" is read with a dot
            // decimal.
            Assert.Equal(1500.5m, Sunucu.Veri(o.Sunucu).CariHareketleri.Last().Meblag);
        }

        [Theory]
        [InlineData("ths", 1, "1500", 1, 1, "3.500,00")]
        [InlineData("Odeme", 5, "200,5", 64, 0, "-3.999,50")]
        public void TahsilatVeOdemeCariBakiyesiniDegistirir(string kutucuk, int satir, string tutar, int evrakTip, int cariTip, string bakiye)
        {
            using var o = new Oturum();
            o.Giris();
            Indir(o);
            o.Komut("pick ListMenu 3", $"click {kutucuk}");
            // Saving before a customer and an amount are given is refused with this warning.
            Assert.Contains("Lütfen Bilgileri Eksiksiz Giriniz", o.Komut("click BtnKaydet"));

            // The row index chooses the customer. YILDIZ GIDA is row 1, whose balance of 5.000
            // drops to 3.500 after a collection of 1500.
            var cikti = o.Komut("click BtnListele", $"pick liste_bilgi {satir}", $"type EntryTutar {tutar}", "click BtnKaydet");

            Assert.Contains("ALERT UYARI: Kaydedildi!", cikti);
            var h = Sunucu.Veri(o.Sunucu).CariHareketleri.Last();
            Assert.Equal((evrakTip, cariTip, "DBTW9"), (h.EvrakTip, h.Tip, h.Seri));
            // Parsing with tr-TR turns "200,5" into 200.5, which is how the Turkish-formatted
            // device reads the typed text.
            Assert.Equal(decimal.Parse(tutar, new System.Globalization.CultureInfo("tr-TR")), h.Meblag);
            o.Komut("back");
            // Back to the menu, then the same customer row in Cari Analiz again, to read the
            // balance after posting.
            Analiz(o, satir);
            Assert.StartsWith(bakiye, Metin(o, "EntryBakiye"));
        }

        [Fact]
        public void StokRaporuSecilenStokVeTarihlerinHareketleriniGosterir()
        {
            using var o = new Oturum();
            o.Giris();
            Indir(o);
            o.Komut("pick ListMenu 7", "click stok3");
            // Getir without a picked stock is refused.
            Assert.Contains("Lütfen Stok Seçiniz!", o.Komut("click BtnGetir"));

            var rapor = o.Komut("click BtnStok", "pick Listeye_gelen_Stok 0", "date PickerTarihilk 2026-11-15", "click BtnGetir", "show");

            // The last column is the movement's amount and the one before it is the document
            // number. The ampersand test below shows Sira 7 and Tutar 300 in these places.
            Assert.Contains("liste_stokayrintisi ListView: 2 rows", rapor);
            Assert.Contains("[0] 20.11.2026 | ANADOLU TOPTAN GIDA A.Ş. | Giriş Faturası | 1 | 768", rapor);
            Assert.Contains("[1] 01.12.2026 | ABC MARKET LTD. ŞTİ. | Çıkış Faturası | 2 | 120", rapor);
            Assert.Contains("LblKalan Label: 744", rapor);

            // With the server stopped, Getir has to end in an alert and not an unhandled
            // exception.
            var hata = o.SunucuKapali("click BtnGetir");
            Assert.Contains("ALERT UYARI", hata);
            Assert.DoesNotContain("CRASH", hata);
        }

        [Fact]
        public void StokRaporuAbdBicimliCihazdaBugunuVeSecilenTarihleriGonderir()
        {
            using var o = new Oturum();
            Terminal.Platform.Kultur = new CultureInfo("en-US");
            o.Giris();
            Indir(o);

            o.Komut("pick ListMenu 7", "click stok3", "click BtnStok", "pick Listeye_gelen_Stok 0", "click BtnGetir");
            // Neither date picker was touched, so both dates sent are today.
            Assert.True(Istendi("StoklarRaporu", Bugun, Bugun));

            var rapor = o.Komut("date PickerTarihilk 2026-11-15", "date PickerTarihSon 2026-11-30", "click BtnGetir", "show");
            Assert.True(Istendi("StoklarRaporu", "2026-11-15", "2026-11-30"));
            Assert.Contains("[0] 20.11.2026 | ANADOLU TOPTAN GIDA A.Ş. | Giriş Faturası | 1 | 768", rapor);
        }

        [Fact]
        public void CariRaporuEvraklariListelerDokununcaSatirlariniGosterir()
        {
            using var o = new Oturum();
            o.Giris();
            Indir(o);
            o.Komut("pick ListMenu 7", "click cari3");
            Assert.Contains("Lütfen Cari Seçiniz!", o.Komut("click BtnGetir"));

            var evraklar = o.Komut("click BtnCari", "pick liste_bilgi 0", "click BtnGetir", "show");
            Assert.Contains("liste_evraklar ListView: 2 rows", evraklar);

            // Tapping the first document opens its lines. Each row is name, quantity, unit price
            // and amount: 24 × 5,00 = 120 and 4 × 249,00 = 996.
            var popup = o.Komut("pick liste_evraklar 0", "show");
            Assert.Contains("PAGE PopupCari", popup);
            Assert.Contains("[0] DOĞAL KAYNAK SUYU 0,5 LT | 24 | 5,00 | 120", popup);
            Assert.Contains("[1] SIVI DETERJAN 4 LT | 4 | 249,00 | 996", popup);
            Assert.Contains("LblKalan Label: 1.304,88", popup);

            o.Komut("click BtnKapat");
            // Closing the popup returns to the customer report page.
            Assert.Equal("Cari1", o.Sayfa.GetType().Name);

            var hata = o.SunucuKapali("pick liste_evraklar 0", "click BtnKapat", "click BtnGetir");
            // The popup tap and Getir each fail against the stopped server, so exactly two alerts
            // are expected. Split gives one more piece than there are matches.
            Assert.Equal(2, hata.Split("ALERT UYARI").Length - 1);
            Assert.DoesNotContain("CRASH", hata);
        }

        [Fact]
        public void SiparisAyrintisiCariVeStokSiparisleriniMiktarlariylaGosterir()
        {
            using var o = new Oturum();
            o.Giris();
            Indir(o);

            // Customer row 1 is YILDIZ GIDA and stock row 2 is TOZ ŞEKER, with the start date
            // moved back so the order falls inside the range.
            var rapor = o.Komut("pick ListMenu 7", "click siparis3", "click BtnCari", "pick liste_bilgi 1", "click BtnStok",
                "pick Listeye_gelen_Stok 2", "date PickerTarihilk 2026-11-01", "click BtnGetir", "show");

            Assert.Contains("liste_stokayrintisi ListView: 1 rows", rapor);
            // The columns after the product are order number, ordered, delivered, remaining and
            // price, so 50 − 20 = 30 remain.
            Assert.Contains("[0] 28.11.2026 | YILDIZ GIDA A.Ş. | TOZ ŞEKER 1 KG | 2 | 50 | 20 | 30 | 41,00", rapor);

            var hata = o.SunucuKapali("click BtnGetir");
            Assert.Contains("ALERT UYARI", hata);
            Assert.DoesNotContain("CRASH", hata);
        }

        [Fact]
        public void SiparisAyrintisiAbdBicimliCihazdaBugunuVeSecilenTarihleriGonderir()
        {
            using var o = new Oturum();
            Terminal.Platform.Kultur = new CultureInfo("en-US");
            o.Giris();
            Indir(o);

            o.Komut("pick ListMenu 7", "click siparis3", "click BtnCari", "pick liste_bilgi 1", "click BtnStok", "pick Listeye_gelen_Stok 2", "click BtnGetir");
            Assert.True(Istendi("SiparisAyrintisi", Bugun, Bugun));

            var rapor = o.Komut("date PickerTarihilk 2026-11-01", "date PickerTarihSon 2026-11-30", "click BtnGetir", "show");
            Assert.True(Istendi("SiparisAyrintisi", "2026-11-01", "2026-11-30"));
            Assert.Contains("[0] 28.11.2026 | YILDIZ GIDA A.Ş. | TOZ ŞEKER 1 KG | 2 |", rapor);
        }

        [Fact]
        public void AmpersandliCariVeStokKodlariAnalizdeVeRaporlardaBulunur()
        {
            using var o = new Oturum();
            o.Giris();
            var veri = Sunucu.Veri(o.Sunucu);
            // The & in these codes has to travel inside query values, which tests the app's URL
            // encoding on the analysis and both reports. They are added before the download so the
            // pickers list them.
            veri.Cariler.Add(new Cari { Kod = "120.M&S", Unvan = "M&S GIDA", KrediLimiti = 1000 });
            veri.Stoklar.Add(new Stok { Kod = "B&D-100", Ad = "MATKAP", SatisFiyat = 100 });
            veri.Siparisler.Add(new SiparisSatiri { Seri = "A", Sira = 99, CariKodu = "120.M&S", StokKodu = "B&D-100", Tarih = DateTime.Today, Miktar = 2, BirimFiyat = 100 });
            veri.StokHareketleri.Add(new StokHareketi { Seri = "A", Sira = 7, StokKodu = "B&D-100", CariKodu = "120.M&S", EvrakTip = 4, Tip = 1, CikisDepo = 1,
                Tarih = DateTime.Today, Miktar = 3, Tutar = 300 });
            Indir(o);

            Analiz(o, 6);
            // The one pending order line is 2 × 100 = 200,00.
            Assert.Equal("200,00", Metin(o, "EntryBekleyenSiparis"));

            // The new stock heads the stock picker; the new customer is the seventh row of the customer picker.
            var stok = o.Komut("back", "back", "pick ListMenu 7", "click stok3", "click BtnStok", "pick Listeye_gelen_Stok 0", "click BtnGetir", "show");
            // Order number 7 and amount 300 come from the movement above. Its quantity, 3, is not
            // shown.
            Assert.Contains("| M&S GIDA | Çıkış Faturası | 7 | 300", stok);
            var siparis = o.Komut("back", "click siparis3", "click BtnCari", "pick liste_bilgi 6", "click BtnStok", "pick Listeye_gelen_Stok 0", "click BtnGetir", "show");
            // Order 99, quantity 2, nothing delivered, 2 remaining, price 100,00.
            Assert.Contains("| M&S GIDA | MATKAP | 99 | 2 | 0 | 2 | 100,00", siparis);
        }

        [Fact]
        public void EkoKutucuguSayfasiniAcar()
        {
            using var o = new Oturum();
            o.Giris();

            // The Eko tile opens a submenu, and its alinan_uzun2 tile leads to the customer-info
            // page for sales.
            var cikti = o.Komut("click ImgEko", "click alinan_uzun2");

            Assert.Equal("SatisCariBilgi", o.Sayfa.GetType().Name);
            Assert.DoesNotContain("CRASH", cikti);
        }
    }
}
