/*
 * Runs the final confirmation page of a sales order. When the page is built, it checks the login
 * session against a panel service. It also totals the subtotal and tax from the static lists of
 * SiparisUrunEkleme. On confirmation, it asks the service for the last document number and sends
 * each line item of the passed array by HTTP GET. Each returned guid is chained into the next
 * request. It then sends three free-text description lines. Finally, it clears the static order
 * state shared with SiparisUrunEkleme and blanks the customer, stock and staff fields of the local
 * settings record.
 */
using RenraZo.Modull;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using System.Net.Http;
using Acr.UserDialogs;
using Newtonsoft.Json;
using static RenraZo.MainPage;

namespace RenraZo.Satis.AlinanSiparis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiparisSonOnay : ContentPage
    {
        public List<Siparis_Model> veriler;
        /// <summary>
        /// Static, so it outlives the page. It is cleared only after an order is added
        /// successfully.
        /// </summary>
        public static List<UrunEklemeClass> urunListesi = new List<UrunEklemeClass>();
        public string donen_guid_degeri;
        public static string sayfa_adii = "";
        public static string gelen_sayfa_adi = "";
        public static string Tip = "";
        public static string yenisiparis;
        public static string terminal_serisi = "";
        public static string Iskontor;
        public static string yeniurun;

        /// <summary>
        /// Grand total before any discount. The discount handler recomputes the shown total from
        /// this value.
        /// </summary>
        public double top_tutar;
        public decimal? gnlToplam;

        public ArrayList _veriler;
        public ArrayList stoklar;
        /// <summary>
        /// Every element of the array must be a Siparis_Model, because the send loop casts each
        /// one. Kontrol is async void and is not awaited, so the session check runs alongside
        /// Hesaplama rather than before it.
        /// </summary>
        public SiparisSonOnay(ArrayList array)
        {

            donen_guid_degeri = "";
            gnlToplam = default(decimal);
            _veriler = new ArrayList();
            stoklar = new ArrayList();
            InitializeComponent();

            _veriler = array;

            Kontrol();

            BtnIptal.Clicked += BtnIptal_Clicked;
            BtnCikiss.Clicked += BtnCikiss_Clicked;
            BtnOnay.Clicked += BtnOnay_Clicked;

            Hesaplama();


        }
        /// <summary>
        /// The button is disabled while sending so that a second tap cannot post the order twice.
        /// It is re-enabled on success and on failure.
        /// </summary>
        private async void BtnOnay_Clicked(object sender, EventArgs e)
        {

            BtnOnay.IsEnabled = false;

            var liste = await App.Database.VerileriGetirAsync();
            terminal_serisi = liste.First().TerminalSeri ?? "";

            UserDialogs.Instance.ShowLoading("Siparişiniz Ekleniyor...", MaskType.Black);

            // A missing warehouse id falls back to 1.
            int depono = liste.First().depoID ?? 1;

            // An empty payment plan is sent as "0". Otherwise it gets a "G" prefix, so "30"
            // becomes "G30".
            string odemeplani = liste.First().OdemePlani?? "";
            if (odemeplani == "")
            {
                odemeplani = "0";
            }
            else
            {
                odemeplani = "G" + odemeplani;
            }
            // A blank discount field counts as 0. The same string is later parsed with
            // Decimal.Parse, so a non-numeric value ends in the outer catch.
            Iskontor = string.IsNullOrWhiteSpace(Entry_Iskonto.Text) ? "0" : Entry_Iskonto.Text.Trim();
            int evraksirano = 0;

            string siparis_tipi = SatisCariBilgi.fatura_tip;
            // Only "a" maps to document type "0". Any other order type maps to "1". Tip is used
            // only by the description request.
            if (siparis_tipi == "a")
            {
                Tip = "0";

            }
            else
            {
                Tip = "1";

            }
            try
            {
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var son_evrak_url = "http://mobil.siparis-servis.example/api/DoraFonksiyon/sonEvrakNo/?evrakNo=" + terminal_serisi + "&siparisTipi=" + siparis_tipi +
            "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + veritabaniAdi + "&user=" +liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                var json = await client.GetStringAsync(son_evrak_url);
                // Quotes and backslashes are replaced with spaces, and int.Parse ignores the
                // surrounding whitespace. For example, a reply read as "41" gives evraksirano 42.
                var son_evrak_no = (JsonConvert.DeserializeObject(json)).ToString().Replace('"', ' ').Replace('\\', ' ');
                evraksirano = int.Parse(son_evrak_no) + 1;

                string satir_url;

                string siparis_guid = "";
                string plasiyer_kod=liste.First().Personel_Kodu;
                // Only an empty code becomes "1". A null code stays null and adds nothing to the
                // URL.
                if (plasiyer_kod == "")
                {
                    plasiyer_kod = "1";
                }
                // satir counts from 0 and rises by one for each line. siparis_guid starts empty,
                // and each reply is passed to the next line so that later lines carry the guid
                // returned for the earlier one.
                int satir = 0;
                foreach (Siparis_Model dt in _veriler)
                {
                    HttpClient client2 = new HttpClient();
                    client2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    // Only the user name and the product name are URL-escaped. The tax value is
                    // scaled by the discount: rate 18 with discount 10 gives 18 × 90/100 = 16.2.
                    satir_url = "http://mobil.siparis-servis.example/api/DoraFonksiyon/UrunListEkle/?SiparisGuid=" + siparis_guid + "&BirimFiyat=" + dt.BirimFiyati+ "&KullaniciAdi=" + Uri.EscapeDataString(dt.KullaniciAdi ?? "") + "&Tutar=" + dt.listedeki_satir_sayisi_toplam_tutar +"&MusteriKod=" + dt.MusteriKod +"&StokKodu=" + dt.StokKodu + "&KayitTarihi=" + dt.KayitTarihi + "&Tarih=" + dt.Tarih + "&Birim="
                           + dt.Birim + "&UrunAdi=" + Uri.EscapeDataString(dt.StokAdi ?? "") + "&Miktar=" + dt.Miktar +
                           "&Fiyat=23&BirimAdi=" + dt.BirimAdi + "&VergiOrani=" + Decimal.Parse(dt.VergiOrani.ToString()) * ((100 - Decimal.Parse(Iskontor)) / 100) + "&EvrakSeri=" + terminal_serisi + "&Iskonto=" + Iskontor + "&EvrakSira=" + evraksirano + "&BelgeNo=25&SatirNo=" + satir + "&PlasiyerKodu=" + plasiyer_kod + "&SiparisTutar=35" + "&DepoNumarasi="
                           + depono + "&SiparisTipi=" + siparis_tipi + "&Barkod=23" + "&Odemeplani=" + odemeplani + "&ID=35" + "&SorumlulukMerkezi=" + liste.First().SorM_Kodu +
                           "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                    siparis_guid = await client.GetStringAsync(satir_url);
                    satir++;
                }
                // Failures in the description step are swallowed, so the order is still reported
                // as added.
                try
                {
                    HttpClient client4 = new HttpClient();
                    client4.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    string aciklama1 = "";
                    string aciklama2 = "";
                    string aciklama3 = "";



                    aciklama1 = EntryAciklama1.Text == null ? "" : EntryAciklama1.Text;
                    aciklama2 = EntryAciklama2.Text == null ? "" : EntryAciklama2.Text;
                    aciklama3 = EntryAciklama3.Text == null ? "" : EntryAciklama3.Text;


                    // First reads the document sequence for the terminal series, then sends it
                    // with the three descriptions.
                    var urir = "http://mobil.siparis-servis.example/api/DoraFonksiyon/EvrakAciklamaEvrakNo/?evrakseri=" + terminal_serisi +
              "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;

                    var evrakSiraa = await client4.GetStringAsync(urir);


                    var urisi = "http://mobil.siparis-servis.example/api/DoraFonksiyon/EvrakAciklamaEklemePro/?evraktip=" + Tip + "&evrakseri=" + terminal_serisi + "&evraksira=" + evrakSiraa + "&acik1=" + Uri.EscapeDataString(aciklama1) + "&acik2=" + Uri.EscapeDataString(aciklama2) + "&acik3=" + Uri.EscapeDataString(aciklama3) +
               "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;

                    await client4.GetStringAsync(urisi);
                }
                catch
                {
                }  
                
                // Resets the static lists and tax totals that SiparisUrunEkleme and Hesaplama
                // read, so the next order starts empty.
                urunListesi.Clear();
                SiparisUrunEkleme.stok_bilgileri.Clear();
                SiparisUrunEkleme.toplamvergi = default(decimal);
                SiparisUrunEkleme.liste_satir_vergi = default(decimal);
                await DisplayAlert("UYARI", "Siparişiniz Eklendi", "OK");
                yenisiparis = "1";
                yeniurun = "1";
                _veriler.Clear();
                BtnOnay.IsEnabled = true;

                UserDialogs.Instance.HideLoading();

                // Only order types "a" and "v" reset the settings record and return to the root
                // page. Any other type stays here with its list cleared.
                if (siparis_tipi == "a")
                {
                    VeritabaniTemizle();

                    await Navigation.PopToRootAsync();
                }
                else if (siparis_tipi == "v")
                {
                    VeritabaniTemizle();
                    await Navigation.PopToRootAsync();
                }

            }

            catch (Exception ex)
            {
                BtnOnay.IsEnabled = true;
                await DisplayAlert("UYARI", ex.Message, "OK");
                UserDialogs.Instance.HideLoading();

            }


        }

        /// <summary>
        /// Fetches the panel records for the stored login. If any record has an OnlineKod different
        /// from the local one, it shows an alert and ends the process. An empty reply does nothing.
        /// </summary>
        private async void Kontrol()
        {


            var liste = await App.Database.VerileriGetirAsync();

            HttpClient kontrolClient = new HttpClient();
            kontrolClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var url_kontrol = "http://mobil.siparis-servis.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) +
           "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=panel_db&user=panel_user&sifre=" + Sifrele.DBTencrypt("<PANEL_DB_PASSWORD>");
            var json_kontrol = await kontrolClient.GetStringAsync(url_kontrol);
            var pano = JsonConvert.DeserializeObject<List<YonetimPanel>>((json_kontrol));

            foreach (var pes in pano)
            {
                if (pes.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }
            }

        }

        private async void BtnCikiss_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        /// <summary>
        /// For example, subtotal 100, tax 18 and discount 10 give 118 × 0.10 = 11.8 off, so the
        /// total shows 106.20 in the culture's N format. The entry texts were written with {0:N},
        /// so they parse back in the same culture. Any parse error leaves the shown total
        /// unchanged.
        /// </summary>
        private void Entry_Iskonto_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Entry_Iskonto.Text != "0" && Entry_Iskonto.Text != "")
                {
                    decimal iskonto_degeri = Convert.ToDecimal(Entry_Iskonto.Text) / 100;
                    decimal Toplam_indirim;
                    Toplam_indirim = ((decimal.Parse(Entry_Ara_Toplam.Text) + decimal.Parse(Entry_KDV.Text)) * iskonto_degeri);

                    Entry_Genel_Toplam.Text = string.Format("{0:N}", (gnlToplam - Toplam_indirim));
                }
                else
                {
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Goes back one page only, keeping the item list and the settings record.
        /// </summary>
        private async void BtnIptal_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Shared by the exit button. Only an EVET answer clears the list, resets the settings
        /// record and returns to the root page.
        /// </summary>
        public async Task BackButtonPressed()
        {
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                _veriler.Clear();

                VeritabaniTemizle();

                await Navigation.PopToRootAsync();

            }
        }

        /// <summary>
        /// Totals come from SiparisUrunEkleme.stok_bilgileri, not from the array passed in. Each
        /// row's total must parse as a decimal, or the constructor throws. It must run after
        /// InitializeComponent because it writes the entries.
        /// </summary>
        private void Hesaplama()
        {
            decimal? toplam_fiyat = 0;

            foreach (Siparis_Model dt in SiparisUrunEkleme.stok_bilgileri)
            {
                decimal? aTotal = (decimal.Parse(dt.listedeki_satir_sayisi_toplam_tutar));

                toplam_fiyat = toplam_fiyat + aTotal;

            }
            Entry_Ara_Toplam.Text = string.Format("{0:N}", toplam_fiyat);

            Entry_KDV.Text = string.Format("{0:N}", SiparisUrunEkleme.toplamvergi);
            Entry_Genel_Toplam.Text = string.Format("{0:N}", toplam_fiyat + SiparisUrunEkleme.toplamvergi);
            gnlToplam = toplam_fiyat + SiparisUrunEkleme.toplamvergi;

        }
        /// <summary>
        /// Reads the first settings record, loads it again by its ID, blanks the customer, stock,
        /// responsibility-centre and staff fields, sets Vergi to 0 and saves. Being async void,
        /// callers do not wait for the save before navigating.
        /// </summary>
        private async void VeritabaniTemizle()
        {

            var ayarlar = await App.Database.VerileriGetirAsync();
            var ayars = await App.Database.IDileGetirAsync(ayarlar.First().ID);

            ayars.CariAdi = "";
            ayars.CariKodu = "";
            ayars.CariBakiye = "";
            ayars.CariTelefon = "";

            ayars.StokAdi = "";
            ayars.StokKodu = "";
            ayars.Birim = "";
            ayars.BirimFiyati = "";

            ayars.SorM_Adi = "";
            ayars.SorM_Kodu = "";
            ayars.Personel_Adi = "";
            ayars.Personel_Kodu = "";
            ayars.Barkodu = "";
            ayars.Vergi = 0;

            await App.Database.KaydetAsync(ayars);
        }
    }
}
