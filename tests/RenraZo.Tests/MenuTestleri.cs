// The side menu and the home tiles (issue 4): each opens its page, and the pages' session check
// (Kontrol: YetkiKisimVeritabani2) is answered by the server.
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    public class MenuTestleri
    {
        static bool KontrolSoruldu() => HttpIzi.Istekler.Any(i => i.StartsWith("200 ") && i.Contains("/YetkiKisimVeritabani2"));

        /// <summary>The shown page of that type: the current page or a container around it (a tabbed page).</summary>
        static bool Acik(Page p, string tur)
        {
            for (Element e = p; e != null; e = e.Parent)
                if (e.GetType().Name == tur) return true;
            return false;
        }

        [Theory]
        [InlineData(0, "AnaMenuu", false)]
        [InlineData(1, "SatisMenu", false)]
        [InlineData(2, "SatinAlmaMenu", false)]
        [InlineData(3, "FinansMenu", false)]
        [InlineData(4, "FiyatGor", true)]
        [InlineData(5, "UretimDepoMenu", false)]
        [InlineData(6, "VeriGucelle", false)]
        [InlineData(7, "RaporMenu", false)]
        [InlineData(8, "StokEkle1", true)]
        [InlineData(9, "Cariekle1", true)]
        public void YanMenuGirdisiSayfasiniAcar(int satir, string sayfa, bool gorununceKontrol)
        {
            using var o = new Oturum();
            o.Giris();
            // The menu's pages are built with it, at the login; those whose Kontrol runs in the constructor ask then.
            Assert.True(KontrolSoruldu());
            HttpIzi.Temizle();

            var cikti = o.Komut($"pick ListMenu {satir}");

            Assert.True(Acik(o.Sayfa, sayfa), cikti);
            if (gorununceKontrol) Assert.True(KontrolSoruldu(), cikti);
            Assert.DoesNotContain("TIMEOUT", cikti);
            Assert.DoesNotContain("CRASH", cikti);
        }

        [Theory]
        [InlineData("ImgSatis", "SatisMenu", true)]
        [InlineData("ImgSatinAlma", "SatinAlmaMenu", false)]
        [InlineData("ImgFinans", "FinansMenu", true)]
        [InlineData("ImgStokBilgisi", "FiyatGor", true)]
        [InlineData("ImgUretimDepo", "UretimDepoMenu", true)]
        [InlineData("ImgRapor", "RaporMenu", true)]
        [InlineData("ImgSayim", "TabbedPage1", true)]
        [InlineData("ImgTekstil", "TektstilMenu", false)]
        [InlineData("ImgEtiket", "StokEkleme", false)]
        [InlineData("ImgEko", "Eko", false)]
        public void AnaSayfaKutucuguSayfasiniAcar(string kutucuk, string sayfa, bool kontrol)
        {
            using var o = new Oturum();
            o.Giris();
            HttpIzi.Temizle();

            var cikti = o.Komut($"click {kutucuk}");

            Assert.True(Acik(o.Sayfa, sayfa), cikti);
            if (kontrol) Assert.True(KontrolSoruldu(), cikti);
            Assert.DoesNotContain("TIMEOUT", cikti);
            Assert.DoesNotContain("CRASH", cikti);

            o.Komut("back");
            Assert.Equal("AnaMenuu", o.Sayfa.GetType().Name);
        }
    }
}
