// The side menu and the home tiles: an entry opens its page, and the pages' session check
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

        [Fact]
        public void YanMenuGirdisiSayfasiniAcar()
        {
            using var o = new Oturum();
            o.Giris();
            // The menu's pages are built with it, at the login; those whose Kontrol runs in the constructor ask then.
            Assert.True(KontrolSoruldu());
            HttpIzi.Temizle();

            var cikti = o.Komut("pick ListMenu 4");

            Assert.True(Acik(o.Sayfa, "FiyatGor"), cikti);
            // FiyatGor's Kontrol runs when it appears.
            Assert.True(KontrolSoruldu(), cikti);
            Assert.DoesNotContain("TIMEOUT", cikti);
            Assert.DoesNotContain("CRASH", cikti);
        }

        [Fact]
        public void AnaSayfaKutucuguSayfasiniAcar()
        {
            using var o = new Oturum();
            o.Giris();
            HttpIzi.Temizle();

            var cikti = o.Komut("click ImgSayim");

            // The counting tabs, around the page shown.
            Assert.True(Acik(o.Sayfa, "TabbedPage1"), cikti);
            Assert.True(KontrolSoruldu(), cikti);
            Assert.DoesNotContain("TIMEOUT", cikti);
            Assert.DoesNotContain("CRASH", cikti);

            o.Komut("back");
            Assert.Equal("AnaMenuu", o.Sayfa.GetType().Name);
        }

        [Fact]
        public void UstundekiModalKapanincaAcikBolumKalir()
        {
            using var o = new Oturum();
            o.Giris();

            // The stock download opens a new menu over this one; back closes it.
            var cikti = o.Komut("pick ListMenu 6", "click stokguncelle", "back");

            Assert.Equal("VeriGucelle", o.Sayfa.GetType().Name);
            Assert.DoesNotContain("CRASH", cikti);
        }
    }
}
