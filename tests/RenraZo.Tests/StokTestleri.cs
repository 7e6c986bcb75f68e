// Stock and master data: data download and the pickers, Stok Bilgisi, favourites, new stock
// card, new customer card, label printing.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ErpServer;
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    /// <summary>
    /// Each test starts its own Oturum and drives the app through text commands. The commands pick
    /// menu rows, type, click and answer dialogs. Each test then checks the printed screen text,
    /// the local App.Database or the in-memory server data reached through Sunucu.Veri.
    /// </summary>
    public class StokTestleri
    {
        /// <summary>
        /// Runs the "show" command, which prints the current page's views, so assertions can search
        /// the rendered rows.
        /// </summary>
        static string Ekran(Oturum o) => o.Komut("show");

        /// <summary>
        /// Opens menu row 6 and clicks both update buttons, filling App.Database with customers
        /// first and stocks second; the pickers and the stock list read from it afterwards.
        /// </summary>
        static void Indir(Oturum o) => o.Komut("pick ListMenu 6", "click cariguncelle", "click stokguncelle");

        [Fact]
        public void VerileriGuncelleCarileriVeStoklariIndirirSecicilerListelerVeArar()
        {
            using var o = new Oturum();
            o.Giris();
            // Before any download the stock list has no local data, so opening it must raise the
            // update-your-data alert instead of an empty list.
            Assert.Contains("ALERT UYARI: Lütfen sol menüden verilerinizi güncelleyin!",
                o.Komut("pick ListMenu 4", "click BtnListe"));
            // Returns to the menu so the download below starts from the same place as in the other
            // tests.
            o.Komut("back");

            Indir(o);

            // The seed holds six customers, and all of them arrive in the local table.
            var cariler = App.Database.VerileriGetirCariAsync().Result;
            Assert.Equal(6, cariler.Count);
            // The customer's price list code is stored with the customer.
            Assert.Equal("2", cariler.Single(c => c.CARIKODU == "120.003").CARISATISFIYATKODU);
            // The stock list is read from the local table, so it shows all eight downloaded
            // stocks; each row is name | unit | quantity | price.
            var stoklar = o.Komut("pick ListMenu 4", "click BtnListe", "show");
            Assert.Contains("Listeye_gelen_Stok ListView: 8 rows", stoklar);
            Assert.Contains("TOZ ŞEKER 1 KG | PAKET | 480 | 42,50", stoklar);
            // A lowercase search term still matches the uppercase Turkish name, narrowing the
            // eight rows to one.
            Assert.Contains("ListView: 1 rows", o.Komut("type Stok_search şeker", "show"));
            o.Komut("back", "pick ListMenu 3", "click CariAnaliz", "click BtnListele");
            // The customer analysis search works the same way; its row is title | phone | balance.
            var bulunan = o.Komut("type Sb_search yıldız", "show");
            Assert.Contains("liste_bilgi ListView: 1 rows", bulunan);
            Assert.Contains("YILDIZ GIDA A.Ş. | 0232 444 20 02 | 5.000,00", bulunan);
        }

        [Fact]
        public void AyniAdliIkiStokIkisiDeIndirilirBirStokunEnYeniSatiriKalir()
        {
            using var o = new Oturum();
            o.Giris();
            // ST100 shares its name with ST003 but has a different code, so the download must keep
            // it as a separate stock.
            Sunucu.Veri(o.Sunucu).Stoklar.Add(new Stok { Kod = "ST100", Ad = "TOZ ŞEKER 1 KG", SatisFiyat = 40 });
            // A later row of ST003 (dated after the seed's 2026-01-06) with a new price.
            Sunucu.Veri(o.Sunucu).Stoklar.Add(new Stok { Kod = "ST003", Ad = "TOZ ŞEKER 1 KG", SatisFiyat = 45, Tarih = new DateTime(2026, 6, 1) });

            Indir(o);

            var stoklar = App.Database.VerileriGetirStoklarAsync().Result;
            // The two ST003 rows collapse to one, and the later-dated price of 45 wins, formatted
            // with a decimal comma as "45,00".
            Assert.Equal("45,00", stoklar.Single(s => s.StokKodu == "ST003").BirimFiyati);
            Assert.Contains(stoklar, s => s.StokKodu == "ST100");
        }

        [Fact]
        public void SunucuYokkenIndirmeVeriyiKorurHatalarGosterilir()
        {
            using var o = new Oturum();
            o.Giris();
            Indir(o);
            o.Komut("pick ListMenu 4");
            // SunucuKapali runs the commands while the server is unreachable. A barcode query then
            // shows an error alert, not the not-found dialog that would offer a new stock card.
            var sorgu = o.SunucuKapali("type EntryBarkod 8690000000011", "enter EntryBarkod");
            Assert.Contains("ALERT UYARI: ", sorgu);
            Assert.DoesNotContain("Stok Bulunamadı", sorgu);
            // Downloading while the server is down reports the failure.
            var indirme = o.Komut("pick ListMenu 6", "click cariguncelle", "click stokguncelle");
            Assert.Contains("Servera ulaşamadı", indirme);
            // A failed download leaves the earlier data in place: six customers and eight stocks
            // remain.
            Assert.Equal(6, App.Database.VerileriGetirCariAsync().Result.Count);
            Assert.Equal(8, App.Database.VerileriGetirStoklarAsync().Result.Count);
            // Cari Ekle: the three lists show the error; only the single-device check (Kontrol) still fails.
            var cari = o.Komut("pick ListMenu 9");
            // Three alerts come from the three picker lists that fail to load on the Cari Ekle
            // page, and exactly one crash comes from the single-device check.
            Assert.Equal(3, Regex.Matches(cari, "ALERT UYARI: ").Count);
            Assert.Single(Regex.Matches(cari, "CRASH"));
        }

        [Fact]
        public void IngilizceTelefondaFiyatVeIndirmeTarihiDogru()
        {
            using var o = new Oturum();
            o.Giris();
            o.Komut("pick ListMenu 6", "click cariguncelle");
            // The download date written under the default culture is kept for comparison after the
            // culture switch.
            var trTarihi = App.Database.VerileriGetirCariAsync().Result.First().Tarih;

            Terminal.Platform.Kultur = new CultureInfo("en-US");
            o.Komut("pick ListMenu 4", "type EntryBarkod 8690000000011", "enter EntryBarkod");
            // With en-US the price is formatted by the device culture, so 5 appears as "5.00" and
            // not "5,00".
            Assert.Equal(5m.ToString("N", Terminal.Platform.Kultur), o.Gorunum<Entry>("EntryadetFiyat").Text);
            o.Komut("pick ListMenu 6", "click cariguncelle");
            // A second download under en-US stores the same date value, so the stored date does
            // not depend on the phone's language.
            Assert.Equal(trTarihi, App.Database.VerileriGetirCariAsync().Result.First().Tarih);
        }

        [Fact]
        public void StokBilgisiStoguDepolariVeHareketleriGosterir()
        {
            using var o = new Oturum();
            o.Giris();

            // The scanned barcode is confirmed with barkod2, which runs the same lookup as typing
            // the barcode.
            o.Komut("pick ListMenu 4", "scan 8690000000011", "click barkod2");

            Assert.Equal("ST001", o.Gorunum<Entry>("EntryStokKodu").Text);
            Assert.Equal("DOĞAL KAYNAK SUYU 0,5 LT", o.Gorunum<Entry>("EntryStokAd").Text);
            // 744 is the total over both depots listed below, 696 + 48.
            Assert.Equal("744", o.Gorunum<Entry>("Entrymiktr").Text);
            Assert.Equal("ADET", o.Gorunum<Entry>("EntryBarkodTur").Text);
            Assert.Equal("5,00", o.Gorunum<Entry>("EntryadetFiyat").Text);
            var depolar = Ekran(o);
            Assert.Contains("[0] MERKEZ DEPO | 696", depolar);
            Assert.Contains("[1] ÜRETİM DEPO | 48", depolar);

            // The green button opens the incoming movements of the stock, three rows in the seed.
            var giris = o.Komut("click yesil", "show");
            Assert.Contains("PAGE Giriş (StokAyrintisi)", giris);
            Assert.Contains("liste_hareketler ListView: 3 rows", giris);
            // The red button lists outgoing movements; each row is date | series | number | depot
            // | quantity | customer.
            var cikis = o.Komut("back", "click red", "show");
            Assert.Contains("[0] 01.12.2026 | DBTW9 | 2 | MERKEZ DEPO | 24 | ABC MARKET LTD. ŞTİ.", cikis);

            // A Code 39 barcode with a '+' in it.
            Sunucu.Veri(o.Sunucu).Stok("ST002").Barkodlar.Add(new Barkod { Kod = "AY+5LT" });
            // The '+' in the barcode must reach the server intact for the lookup to resolve to
            // ST002.
            o.Komut("back", "type EntryBarkod AY+5LT", "enter EntryBarkod");
            Assert.Equal("ST002", o.Gorunum<Entry>("EntryStokKodu").Text);
        }

        [Fact]
        public void BilinmeyenBarkodYeniStokSayfasiniAcar()
        {
            using var o = new Oturum();
            o.Giris();

            // Answering EVET to the not-found question moves to the new stock card.
            var cikti = o.Komut("pick ListMenu 4", "type EntryBarkod 869999", "enter EntryBarkod", "answer EVET");

            Assert.Contains("Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", cikti);
            Assert.Equal("StokEkle1", o.Sayfa.GetType().Name);
            // The unknown barcode is carried into the new card's barcode field.
            Assert.Equal("869999", o.Gorunum<Entry>("EntryBarkodu").Text);
        }

        [Fact]
        public void BosBarkodlaSorgulaBarkodIster()
        {
            using var o = new Oturum();
            o.Giris();

            // With an empty barcode field, Sorgula asks for a barcode and never reaches the
            // not-found path.
            var cikti = o.Komut("pick ListMenu 4", "click BtnSorgula");

            Assert.Contains("ALERT Uyarı: Lütfen Barkod Numarası Girin! [ÇIKIŞ]", cikti);
            Assert.DoesNotContain("Stok Bulunamadı", cikti);
        }

        [Fact]
        public void YildizFavoriyeEklerCikarirVeBaslikYildiziListeler()
        {
            using var o = new Oturum();
            o.Giris();
            Indir(o);
            var veri = Sunucu.Veri(o.Sunucu);

            o.Komut("pick ListMenu 4", "click BtnListe");
            // Starring row 1 adds its stock to the server's favourites.
            Assert.Contains("Sık kullanılanlara eklendi!", o.Komut("click * 1"));
            // Row 0 is already a favourite, so its star asks whether to remove it instead of
            // adding it again.
            Assert.Contains("daha önce eklediniz", o.Komut("click * 0"));
            Assert.Contains("Sık kullanılanlardan Çıkarıldı", o.Komut("answer EVET"));
            // After the removal, the server list holds ST004, which was present before the test,
            // followed by the newly added ST002.
            Assert.Equal(new[] { "ST004", "ST002" }, veri.Favoriler);

            // BtnTumunuGetir swaps the list to the favourites only: two rows, with the added stock
            // second.
            var liste = o.Komut("click BtnTumunuGetir", "show");
            Assert.Contains("Listeye_gelen_Stok ListView: 2 rows", liste);
            Assert.Contains("[1] AYÇİÇEK YAĞI 5 LT", liste);
        }

        [Fact]
        public void StokEkleKartiKaydederStokBilgisiBarkoduBulur()
        {
            using var o = new Oturum();
            o.Giris();

            // The price "12,5" uses a decimal comma, and the unit and VAT are chosen by picker
            // index.
            var cikti = o.Komut("pick ListMenu 8", "type EntryStokAdi SIVI SABUN", "type EntryStokKodu ST100",
                "type EntryBarkodu 8690000000998", "type EntryFiyat 12,5", "pick PckrBirim 1", "pick PckrVergi 2", "click BtnKaydet");

            Assert.Contains("ALERT UYARI: Stok Eklendi", cikti);
            var s = Sunucu.Veri(o.Sunucu).Stok("ST100");
            // Picker index 1 maps to the unit LİTRE and VAT index 2 maps to VAT code 4; the comma
            // price is parsed as 12.5.
            Assert.Equal((12.5m, 4, "LİTRE"), (s.SatisFiyat, s.Vergi, s.Birimler[0]));
            // Stok Bilgisi queries the server directly, so the new barcode resolves without
            // downloading the data again.
            o.Komut("pick ListMenu 4", "type EntryBarkod 8690000000998", "enter EntryBarkod");
            Assert.Equal("SIVI SABUN", o.Gorunum<Entry>("EntryStokAd").Text);
        }

        [Fact]
        public void StokEkleEksikBilgiVeVarOlanKoduReddeder()
        {
            using var o = new Oturum();
            o.Giris();
            o.Komut("pick ListMenu 8");

            // A card with only a code is refused before anything is posted.
            Assert.Contains("Lütfen Bilgileri Eksiksiz Giriniz", o.Komut("type EntryStokKodu ST100", "click BtnKaydet"));
            // ST001 already exists on the server, so a complete card with that code is refused as
            // a duplicate.
            Assert.Contains("Bu stok daha önce eklenmiş",
                o.Komut("type EntryStokAdi SABUN", "type EntryStokKodu ST001", "type EntryBarkodu 8690000000998", "type EntryFiyat 1", "click BtnKaydet"));
            // A price field never typed in (no text at all) posts the card with no price.
            o.Gorunum<Entry>("EntryFiyat").Text = null;
            // With the code changed to the unused ST100, the card is accepted even though its
            // price text is null.
            Assert.Contains("Stok Eklendi", o.Komut("type EntryStokKodu ST100", "click BtnKaydet"));
            // The null price ends up as 0 on the server.
            Assert.Equal(0, Sunucu.Veri(o.Sunucu).Stok("ST100").SatisFiyat);
        }

        [Fact]
        public void CariEkleKartiKaydederSonrakiIndirmedeGelir()
        {
            using var o = new Oturum();
            o.Giris();
            // A second KAYA and a group whose name holds PERAKENDE, listed last.
            Sunucu.Veri(o.Sunucu).Personeller.Add(new Personel { Kod = "P04", Adi = "ALİ", Soyadi = "KAYA" });
            Sunucu.Veri(o.Sunucu).Gruplar.Add(new KodAd { Kod = "PZN", Adi = "PERAKENDE ZİNCİR" });

            // Picker indexes 1, 1 and 2 choose the salesperson, group and region.
            var cikti = o.Komut("pick ListMenu 9", "type Entry_kodu 120.010", "type Entry_adi YENİ MARKET",
                "pick PckrPlasiyer 1", "pick PckrGrup 1", "pick PckrBolge 2", "click Btn_ileri");

            Assert.Contains("ALERT UYARI: Kaydedildi!", cikti);
            var c = Sunucu.Veri(o.Sunucu).Cari("120.010");
            // The chosen entries arrive as the codes P02, PRK and 03, not as their display texts.
            Assert.Equal(("YENİ MARKET", "P02", "PRK", "03"), (c.Unvan, c.TemsilciKodu, c.GrupKodu, c.BolgeKodu));
            // Saving a second card with the same customer code is refused.
            Assert.Contains("Hatalı Kayıt!", o.Komut("type Entry_kodu 120.010", "type Entry_adi X", "click Btn_ileri"));
            // The next card, saved with nothing picked, takes none of the previous codes.
            o.Komut("type Entry_kodu 120.011", "type Entry_adi İKİNCİ MARKET", "click Btn_ileri");
            // This card was saved after the refused one without picking anything, so all three
            // codes must be empty strings.
            var c2 = Sunucu.Veri(o.Sunucu).Cari("120.011");
            Assert.Equal(("", "", ""), (c2.TemsilciKodu, c2.GrupKodu, c2.BolgeKodu));

            // A fresh customer download brings the new card into the local table.
            o.Komut("pick ListMenu 6", "click cariguncelle");
            Assert.Contains(App.Database.VerileriGetirCariAsync().Result, k => k.CARIKODU == "120.010" && k.CARIADI == "YENİ MARKET");
            // Opened again, the pickers list each entry once.
            o.Komut("pick ListMenu 9");
            // Reopening the page must not append the lists a second time; the region picker still
            // has three items.
            Assert.Equal(3, o.Gorunum<Picker>("PckrBolge").Items.Count);
        }

        [Fact]
        public void BarkodYazdirmaHerKopyaIcinYaziciyaIsGonderir()
        {
            using var o = new Oturum();
            // The printer address is typed on the login page before logging in, and every label
            // job is sent to it.
            o.Komut("type EntryYaziciIP 192.0.2.7");
            o.Giris();
            Indir(o);

            o.Komut("click ImgEtiket", "type Entry_kodu 8690000000042", "enter Entry_kodu");
            // Ekle needs a quantity, and an empty one is refused.
            Assert.Contains("Lütfen basılacak barkod adetini giriniz!", o.Komut("click Btn_Ekle"));
            // A non-numeric quantity is refused with the same message.
            Assert.Contains("Lütfen basılacak barkod adetini giriniz!", o.Komut("type Entry_Miktar iki", "click Btn_Ekle"));
            // The first stock is added with 2 copies; a second stock is taken from picker row 2
            // with 1 copy.
            o.Komut("type Entry_Miktar 2", "click Btn_Ekle", "click Btn_Stok_Sec", "pick Listeye_gelen_Stok 2", "type Entry_Miktar 1", "click Btn_Ekle");
            // The label list holds two lines, one per stock, not one per copy.
            Assert.Contains("Liste_stoklar ListView: 2 rows", Ekran(o));

            o.Komut("click Btn_BarkodYazdir");

            var isler = Sunucu.Veri(o.Sunucu).EtiketIsleri;
            // Printing sends one job per copy: 2 + 1 = 3 jobs, in list order.
            Assert.Equal(new[] { "8690000000042", "8690000000042", "8690000000066" }, isler.Select(i => i.Barkod));
            // Each job's printer path is the address typed before login.
            Assert.All(isler, i => Assert.Equal("192.0.2.7", i.YaziciYolu));
            // The label list is cleared once the jobs are sent.
            Assert.Contains("Liste_stoklar ListView: 0 rows", Ekran(o));
        }
    }
}
