/*
 * Confirms and posts a goods receipt. The constructor receives the order lines from
 * PlanliMalKabul3 and shows the subtotal, the tax total that PlanliMalKabul3 accumulated, and the
 * grand total. The discount entry recomputes the grand total. Confirm reads the header stored by
 * PlanliMalKabul2 and keeps only lines with a received quantity. For an invoice it first posts the
 * supplier's account movement with per-rate tax sums; for a waybill it posts a waybill detail
 * instead. It then posts one stock movement per line and the document notes, and on success clears
 * the receipt pages' static state and the settings row before returning to the root.
 */
using Acr.UserDialogs;
using RenraZo.Modull;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.SatinAlma.PlanliMalKabul
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanliMalKabul4 : ContentPage
    {
        /// <summary>
        /// Set at confirm from the discount entry, with "0" when the entry is blank, and sent with
        /// every stock movement.
        /// </summary>
        public static string Iskontor;
        /// <summary>
        /// Holds the subtotal plus tax set by Hesaplama_Plansiz, which is the base of the discount
        /// recalculation.
        /// </summary>
        public decimal? gnlToplam = 0;
        public List<Stoklar> _veriler = new List<Stoklar>();

        public PlanliMalKabul4(List<Stoklar> list)
        {
            InitializeComponent();
            // Started before the lines are assigned and not awaited, so the totals are shown while
            // the check runs.
            Kontrol();
            // Keeps the caller's list reference, so clearing _veriler also empties the list the
            // caller passed in.
            _veriler = list;
            Hesaplama_Plansiz(list);

            BtnOnay.Clicked += BtnOnay_Clicked;
            BtnCikiss.Clicked += BtnCikiss_Clicked;
            BtnIptal.Clicked += BtnIptal_Clicked;
        }

        async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string url = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=panel_db&user=panel_user&sifre=" + Sifrele.DBTencrypt("<PASSWORD>");
            string result = await client.GetStringAsync(url);
            List<YonetimPanel> panel = JsonConvert.DeserializeObject<List<YonetimPanel>>(result);
            foreach (var data in panel)
            {
                if (data.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        private async void BtnIptal_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private async void BtnCikiss_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }

        void Entry_Iskonto_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The discount is a percentage of subtotal plus VAT, which equals gnlToplam. For
                // example, with 100 and 18 and a discount of 10, the result is 118 - 118 × 0.10 =
                // 106.20. A parse failure leaves the previous total unchanged.
                if (Entry_Iskonto.Text != "0" && Entry_Iskonto.Text != "")
                {
                    decimal iskontooran = Convert.ToDecimal(Entry_Iskonto.Text) / 100;
                    decimal aratoplam = decimal.Parse(Entry_Ara_Toplam.Text) + decimal.Parse(Entry_KDV.Text);
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam - aratoplam * iskontooran);
                }
                else
                {
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam);
                }
            }
            catch (Exception)
            {
            }
        }

        // Goods receipt of a purchase order: stock movements into the depot (tip 0, giriş),
        // evrak tipi 13 (alış irsaliyesi) or 3 (alış faturası); for an invoice also the
        // supplier's account movement (evrak tipi 0, cari tip 1).
        async void BtnOnay_Clicked(object sender, EventArgs e)
        {
            BtnOnay.IsEnabled = false;
            UserDialogs.Instance.ShowLoading("İşlem kaydediliyor...", MaskType.Clear);

            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            string baglanti = "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
            // Only "false" means an invoice (evrak tipi 3). "true", an empty string or null post a
            // waybill (13).
            bool faturami = liste.First().Irsaliyemi == "false";
            string evrakTip = faturami ? "3" : "13";
            double cha_vergi1 = 0;
            double cha_vergi2 = 0;
            double cha_vergi3 = 0;
            double cha_vergi4 = 0;
            string fat_uuid = "";
            Iskontor = string.IsNullOrWhiteSpace(Entry_Iskonto.Text) ? "0" : Entry_Iskonto.Text.Trim();

            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

            try
            {
                // An empty header list makes First throw, which is caught below and shown as an
                // alert with the button enabled again.
                SprModell baslik = PlanliMalKabul2.sayfa_bilgileri.Cast<SprModell>().First();
                // Only the lines received now; each also raises the delivered quantity of its order line (SiparisGuid).
                var alinanlar = _veriler.Where(x => x.tamamlananmiktar != 0).ToList();
                if (faturami)
                {
                    foreach (var item in alinanlar)
                    {
                        // One tax query per received line. The replies "2", "3" and "4" add 1%, 8%
                        // and 18% of the line's Tutar, and any other reply adds nothing. For
                        // example, Tutar 200 with reply "4" adds 36 to cha_vergi4. cha_vergi1
                        // always stays 0.
                        string vergi_bul = await client.GetStringAsync("http://mobil.example/api/DoraFonksiyon/ToptanVergi/?stokKodu=" + item.kod + baglanti);
                        vergi_bul = vergi_bul.Replace("\\", " ").Replace('"', ' ').Trim();
                        if (vergi_bul == "2")
                        {
                            cha_vergi2 += item.Tutar * 1 / 100;
                        }
                        else if (vergi_bul == "3")
                        {
                            cha_vergi3 += item.Tutar * 8 / 100;
                        }
                        else if (vergi_bul == "4")
                        {
                            cha_vergi4 += item.Tutar * 18 / 100;
                        }
                    }

                    string adres = "http://mobil.example/api/DoraFonksiyon/CariHesapSonEvrakNo/?evrakTip=0&evraknoSeri=" + baslik.EvrakSeri + baglanti;
                    // Quotes become spaces, and Int32.Parse accepts the surrounding spaces, so a
                    // reply of "15" with quotes yields 15. A non-numeric reply throws into the
                    // catch block.
                    int evrakno = Int32.Parse((await client.GetStringAsync(adres)).Replace('"', ' '));

                    // Meblag is the subtotal entry's formatted text, not the discounted grand
                    // total. The trimmed reply is kept as fat_uuid and sent with every stock
                    // movement below.
                    string cari_hareketi = "http://mobil.example/api/DoraFonksiyon/CariHesapHareketleriKayit/?CariKod=" + liste.First().CariKodu + "&Tarih=" + baslik.Tarih + "&Evraktip=0" + "&Meblag=" + Entry_Ara_Toplam.Text + "&DovizKur=1" + "&Aciklama=" + "&EvrakNoSeri=" + baslik.EvrakSeri + "&EvrakNoSira=" + evrakno + "&CariCinsi=6" + "&CariTip=1" +
                                           "&BelgeTarihi=" + baslik.Tarih + "&plasiyer_kodu=" + liste.First().Personel_Kodu + "&SorumlulukMerkezi=" + liste.First().SorM_Kodu +
                                           "&ChaDCins=0" + "&ChaKarsiDCinsi=0" + "&Cha_Vergi1=" + cha_vergi1 + "&Cha_Vergi2=" + cha_vergi2 + "&Cha_Vergi3=" + cha_vergi3 + "&Cha_Vergi4=" + cha_vergi4 +
                                           "&NormalIade=0" + "&HareketGuid=" + baglanti;
                    fat_uuid = (await client.GetStringAsync(cari_hareketi)).Replace('"', ' ').Trim();
                }
                else
                {
                    // For a waybill, fat_uuid stays empty, and this detail request is sent before
                    // any stock movement.
                    string irsaliye = "http://mobil.example/api/DoraFonksiyon/EIrsaliyeDetayEkle/?" + "&evrakTip=13" + "&evrakNoSeri=" + baslik.EvrakSeri + "&evrakNoSira=" + baslik.EvrakSira + baglanti;
                    await client.GetStringAsync(irsaliye);
                }

                // One request per line. A failure midway leaves the earlier movements posted, then
                // jumps to the alert with the page's state unchanged.
                foreach (var item in alinanlar)
                {
                    // Each movement goes into depoID as the entry, exit and stock depot. It
                    // carries the received quantity, not the planned one, and links to its order
                    // line through SiparisGuid.
                    string url = "http://mobil.example/api/DoraFonksiyon/StokHareketKaydet/?DBCno=0" +
                        "&Tarih=" + baslik.Tarih +
                        "&DBCno=0" + "&StokKod=" + item.kod +
                        "&Evraktip=" + evrakTip +
                        "&Miktar=" + item.tamamlananmiktar +
                        "&NormalIade=0" + "&EvrakNoSeri=" + baslik.EvrakSeri +
                        "&EvrakNoSira=" + baslik.EvrakSira + "&Cins=0" + "&Tip=0" + "&CariKodu=" + baslik.CariKod +
                        "&BelgeNo=" + (baslik.BelgeNo ?? "") + "&OdemeOP=0" + "&DepoNo=" + liste.First().depoID + "&SrmMerkezi=" + liste.First().SorM_Kodu + "&GirisDepoId=" + liste.First().depoID + "&CikisDepoId=" + liste.First().depoID +
                        "&Tutar=" + item.Tutar + "&siparistipi=planli" + "&Iskonto=" + Iskontor + "&HareketGuid=" + "&sth_evraknoSira=" + baslik.EvrakSira + "&fat_uuid=" + fat_uuid +
                        "&SiparisGuid=" + item.Guid + "&PlasiyerKodu=" + liste.First().Personel_Kodu + baglanti;
                    await client.GetStringAsync(url);
                }

                // The notes have their own try, so a failure here is ignored and the receipt is
                // still reported as saved. Only the three note texts are escaped.
                try
                {
                    string aciklama1 = EntryAciklama1.Text ?? "";
                    string aciklama2 = EntryAciklama2.Text ?? "";
                    string aciklama3 = EntryAciklama3.Text ?? "";
                    string evrak_sira = await client.GetStringAsync("http://mobil.example/api/DoraFonksiyon/EvrakAciklamaEvrakNo/?evrakseri=" + baslik.EvrakSeri + baglanti);
                    var aciklama = "http://mobil.example/api/DoraFonksiyon/EvrakAciklamaEklemePro/?evraktip=" + evrakTip + "&evrakseri=" + baslik.EvrakSeri + "&evraksira=" + evrak_sira.Replace('"', ' ').Trim() + "&acik1=" + Uri.EscapeDataString(aciklama1) + "&acik2=" + Uri.EscapeDataString(aciklama2) + "&acik3=" + Uri.EscapeDataString(aciklama3) + baglanti;
                    await client.GetStringAsync(aciklama);
                }
                catch (Exception)
                {
                }

                await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");
                // Statics are cleared only after success, so a failed confirm keeps the header,
                // lines and tax total for a retry. Resetting toplamvergi lets the next receipt
                // start from 0.
                _veriler.Clear();
                PlanliMalKabul2.sayfa_bilgileri.Clear();
                PlanliMalKabul3.stok_bilgileri.Clear();
                PlanliMalKabul3.toplamvergi = 0;
                PlanliMalKabul3.liste_satir_vergi = 0;
                BtnOnay.IsEnabled = true;
                UserDialogs.Instance.HideLoading();
                VeritabaniTemizle();
                await Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                BtnOnay.IsEnabled = true;
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Uyarı", ex.Message, "TAMAM");
            }
        }

        /// <summary>
        /// Clears the lines and the settings row only if the user confirms. Cancelling leaves
        /// everything in place.
        /// </summary>
        public async System.Threading.Tasks.Task BackButtonPressed()
        {
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                _veriler.Clear();
                VeritabaniTemizle();
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Works like PlanliMalKabul2's clear, but also empties Irsaliyemi, so a later confirm
        /// posts a waybill until PlanliMalKabul2 writes the choice again.
        /// </summary>
        async void VeritabaniTemizle()
        {
            var liste = await App.Database.VerileriGetirAsync();
            var ayar = await App.Database.IDileGetirAsync(liste.First().ID);
            ayar.CariAdi = "";
            ayar.CariKodu = "";
            ayar.CariBakiye = "";
            ayar.CariTelefon = "";
            ayar.StokAdi = "";
            ayar.StokKodu = "";
            ayar.Birim = "";
            ayar.BirimFiyati = "";
            ayar.SorM_Adi = "";
            ayar.SorM_Kodu = "";
            ayar.Personel_Adi = "";
            ayar.Personel_Kodu = "";
            ayar.Barkodu = "";
            ayar.Vergi = 0;
            ayar.depoID = 1;
            ayar.depoAdi = "";
            ayar.Irsaliyemi = "";
            await App.Database.KaydetAsync(ayar);
        }

        /// <summary>
        /// Sums every line passed in, while confirm posts only lines with a received quantity. An
        /// empty list gives 0. For example, lines of 50 and 70.50 with a tax total of 21.69 show
        /// 120.50, 21.69 and 142.19.
        /// </summary>
        private void Hesaplama_Plansiz(List<Stoklar> list)
        {
            decimal? araToplam = 0;
            foreach (var data in list)
            {
                araToplam += (decimal)data.Tutar;
            }
            Entry_Ara_Toplam.Text = string.Format("{0:N}", araToplam);
            Entry_KDV.Text = string.Format("{0:N}", PlanliMalKabul3.toplamvergi);
            Entry_Genel_Toplam.Text = string.Format("{0:N}", araToplam + PlanliMalKabul3.toplamvergi);
            gnlToplam = araToplam + PlanliMalKabul3.toplamvergi;
        }
    }
}
