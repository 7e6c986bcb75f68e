// The first run and the login: the settings page, DEMO, wrong credentials, Şifre Kaydet.
using Xamarin.Forms;
using Xunit;

namespace RenraZo.Tests
{
    public class GirisTestleri
    {
        [Fact]
        public void IlkAcilistaAyarSayfasiAcilirKaydedinceDemoIleGiriseDoner()
        {
            using var o = new Oturum();
            // On a fresh store with no settings row, the app starts on the settings page and not
            // on the login.
            Assert.Equal("AyarPlayStore", o.Sayfa.GetType().Name);

            // Saving writes the settings row and goes back to the login page with DEMO already
            // filled in.
            var cikti = o.Komut("type EntryYaziciIP 192.0.2.7", "click BtnKaydet");

            Assert.Contains("PAGE MainPage", cikti);
            Assert.Equal("DEMO", o.Gorunum<Entry>("EntryName").Text);
            Assert.Equal("DEMO", o.Gorunum<Entry>("EntrySifre").Text);
            Assert.Equal("192.0.2.7", o.Ayar.YaziciIP);
            Assert.Equal("cabxbychcsdxeqbvbv", o.Ayar.Sifre);
        }

        [Fact]
        public void DemoGirisiYanMenuyuVeAnaSayfaKutucuklariniAcar()
        {
            using var o = new Oturum();
            o.Giris();

            Assert.Equal("AnaMenuu", o.Sayfa.GetType().Name);
            var ekran = o.Komut("show");
            Assert.Contains("ImgSatis Image: satis.png (tap)", ekran);
            Assert.Contains("MENU ", ekran);
            Assert.Contains("[9] Cari Ekle", ekran);
            // The login stores the user name and the terminal series. DBTW9 is the series the
            // finance tests expect on posted movements.
            Assert.Equal("DEMO", o.Ayar.login_kul_adi);
            Assert.Equal("DBTW9", o.Ayar.TerminalSeri);
        }

        [Theory]
        [InlineData("DEMO", "YANLIS")]
        public void YanlisAdVeyaSifreUyarir(string ad, string sifre)
        {
            using var o = new Oturum();
            // Kur stops on the login page without logging in.
            o.Kur();

            var cikti = o.Komut($"type EntryName {ad}", $"type EntrySifre {sifre}", "click BtnGiris");

            Assert.Contains("ALERT UYARI: Lütfen Bilgileri Doğru Giriniz! [TAMAM]", cikti);
            // A rejected login stays on the login page.
            Assert.Equal("MainPage", o.Sayfa.GetType().Name);
        }

        [Fact]
        public void BosAdHataliGirisDer()
        {
            using var o = new Oturum();
            o.Kur();
            // A name field that was never typed in holds no text at all (null), unlike one typed and erased ("").
            o.Gorunum<Entry>("EntryName").Text = null;

            var cikti = o.Komut("click BtnGiris");

            // A null name gets its own message, different from the one for a wrong name or
            // password.
            Assert.Contains("ALERT UYARI: Hatalı Giris! [TAMAM]", cikti);
            Assert.Equal("MainPage", o.Sayfa.GetType().Name);
        }

        [Fact]
        public void SifreKaydetAdVeSifreyiSaklarYaDaSiler()
        {
            using var o = new Oturum();
            o.Kur();
            o.Komut("type EntryName demo", "type EntrySifre Demo");

            // The first toggle empties the stored name and password. The second saves the typed
            // values exactly as typed, case included.
            o.Komut("check CheckSifre");
            Assert.Equal(("", ""), (o.Ayar.login_kul_adi, o.Ayar.login_sifre));

            o.Komut("check CheckSifre");
            Assert.Equal(("demo", "Demo"), (o.Ayar.login_kul_adi, o.Ayar.login_sifre));
        }
    }
}
