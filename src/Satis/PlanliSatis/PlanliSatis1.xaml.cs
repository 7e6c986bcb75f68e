/*
 * Code-behind for a page that lists received orders fetched from a web API, lets the user narrow
 * them by customer and depot text, and starts a planned sale from a tapped order. Listele is the
 * only loader: it asks the API for an order count, pages through the orders ten at a time, filters
 * each page locally and binds the results to Liste_Cariler. Filter text comes from the two
 * entries, and OnAppearing either clears them or restores them from the first record of the local
 * App.Database store. Tapping a row writes the chosen customer and depot into that same record and
 * the static fields, clears stock and staff fields, then opens PlanliSatis2.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using RenraZo.Modull;
using Newtonsoft.Json;
using System.Linq;

namespace RenraZo.Satis.PlanliSatis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanliSatis1 : ContentPage
    {
        /// <summary>
        /// Static, so the last tapped order's customer, depot and document values stay readable
        /// through the class after this page instance is gone.
        /// </summary>
        public static string secilen_cari = "", secilen_cari_kod = "", depoo = "", evrakSeri = "", evrakNo = "";
        public string sayfa_adi = "PlanliSatis";
        public string gelen_sayfa_adi = "";
        /// <summary>
        /// Unused in this class.
        /// </summary>
        public System.Collections.ArrayList giden_veriler = new System.Collections.ArrayList();
        public System.Collections.ArrayList eklenen = new System.Collections.ArrayList();
        /// <summary>
        /// ad is the name of the calling page; OnAppearing compares it with "SatisMenu" to decide
        /// whether to clear the filters or restore them.
        /// </summary>
        public PlanliSatis1(string ad)
        {
            InitializeComponent();
            gelen_sayfa_adi = ad;
            Temizle();
            PickerPlanlisatis.SelectedIndex = 0;
            eklenen.Clear();
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            BtnListele.Clicked += BtnListele_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            BtnCari.Clicked += BtnCari_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
            BtnCikis.Clicked += BtnCikis_Clicked;
        }
        /// <summary>
        /// Pops this page off the navigation stack without awaiting it.
        /// </summary>
        private void BtnCikis_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        /// <summary>
        /// Session check: asks the API for the login records of the stored user and ends the whole
        /// process when another device has taken the session. Callers do not await it, so it runs
        /// alongside the rest of OnAppearing.
        /// </summary>
        private async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            // The user name goes into the query string as stored, while the password and
            // connection values are first passed through Sifrele.DBTencrypt.
            var _api = "http://api.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?" +
                "kul_adi=" + liste.First().login_kul_adi + "&kul_sifre="
            + Sifrele.DBTencrypt(liste.First().login_sifre) +
                "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=yonetim_db" +
                "&user=app_user&sifre=" + Sifrele.DBTencrypt("DB_PASSWORD_PLACEHOLDER");
            var _datax2 = await client.GetStringAsync(_api);
            List<YonetimPanel> _stoklartoplam = JsonConvert.DeserializeObject<List<YonetimPanel>>(_datax2);
            // Each returned record is compared with the local OnlineKod; an empty result list
            // passes silently, and the first mismatch shows the warning and then kills the
            // process.
            foreach (var item in _stoklartoplam)
            {
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }
        private void BtnListele_Clicked(object sender, EventArgs e)
        {
            Listele();
        }
        /// <summary>
        /// Picker index 0 is the only mode that loads data; any other index just empties the list.
        /// Failures anywhere in the load are caught, the loading overlay is hidden and the
        /// exception message is shown.
        /// </summary>
        private async void Listele()
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Listeleniyor...", Acr.UserDialogs.MaskType.Black);
            var mevcut = await App.Database.VerileriGetirAsync();
            if (PickerPlanlisatis.SelectedIndex == 0)
            {
                try
                {

                    Liste_Cariler.ItemsSource = null;
                    // A new local list is built on each call, so every listing replaces the
                    // previous contents instead of adding to them.
                    var eklenen = new System.Collections.ArrayList();
                    HttpClient client2 = new HttpClient();
                    client2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    var apiadresii = "http://api.example/api/DoraFonksiyon/AlinanSiparisListesiSayisi/?veriTabaniYolu=" + mevcut.First().VeriTabaniYolu +
                       "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + mevcut.First().KullanicAdi + "&sifre=" + mevcut.First().Sifre;
                    var datax = await client2.GetStringAsync(apiadresii);
                    // The count comes back as a JSON string such as "25"; quotes become spaces,
                    // which Convert.ToInt32 tolerates around the digits.
                    string sayi = datax.Replace('"', ' ');

                    int _toplamsayi = Convert.ToInt32(sayi);
                    int yenisira = 0;
                    int sayac = 1;
                    // Pages of ten: a count of 25 gives i = 0, 10, 20, so three requests are sent
                    // with yenisira 0, 10 and 20. A count of 0 sends none and binds an empty list.
                    for (int i = 0; i < _toplamsayi; i += 10)
                    {

                        var _api = "http://api.example/api/DoraFonksiyon/AlinanSiparisListesiGetir/?" +
                                            "yenisira=" + yenisira.ToString() +
                                        "&veriTabaniYolu=" + mevcut.First().VeriTabaniYolu + "&databaseAdi=" +
                                        MainPage.veritabaniAdi + "&user=" + mevcut.First().KullanicAdi + "&sifre=" + mevcut.First().Sifre;
                        var siparisCevabi = await client2.GetStringAsync(_api);
                        List<PlanliClass> gelenSiparisler = JsonConvert.DeserializeObject<List<PlanliClass>>(siparisCevabi);
                        List<PlanliClass> siparisler = new List<PlanliClass>();
                        // Null entries are normalised to "" so the four branches below can compare
                        // against the empty string; exactly one branch matches.
                        if (EntryCari.Text == null)
                        {
                            EntryCari.Text = "";
                        }
                        if (EntryDepo.Text == null)
                        {
                            EntryDepo.Text = "";
                        }
                        if (EntryDepo.Text != "" && EntryCari.Text == "")
                        {
                            // Depot filter only: case-insensitive substring match of the trimmed
                            // entry text against DepoAdi.
                            siparisler = gelenSiparisler.Where(x => x.DepoAdi.ToUpper().Contains(EntryDepo.Text.Trim().ToUpper())).Select(x => new PlanliClass()
                            {
                                SiparisTarihi = x.SiparisTarihi,
                                EvrakSeri = x.EvrakSeri,
                                EvrakSira = x.EvrakSira,
                                FirmaAdi = x.FirmaAdi,
                                SiparisTutari = x.SiparisTutari,
                                MusteriKodu = x.MusteriKodu,
                                CariAdi = x.CariAdi,
                                DovizCinsi = x.DovizCinsi,
                                DovizKuru = x.DovizKuru,
                                OdemePlani = x.OdemePlani,
                                DepoAdi = x.DepoAdi,
                                DepoNumarasi = x.DepoNumarasi,
                                FirmaNo = x.FirmaNo
                            }).Distinct().ToList();
                        }
                        else if (EntryCari.Text != "" && EntryDepo.Text == "")
                        {
                            // Customer filter only; here the order's CariAdi is also trimmed
                            // before the substring test.
                            siparisler = gelenSiparisler.Where(x => x.CariAdi.ToUpper().Trim().Contains(EntryCari.Text.Trim().ToUpper())).Select(x => new PlanliClass()
                            {
                                SiparisTarihi = x.SiparisTarihi,
                                EvrakSeri = x.EvrakSeri,
                                EvrakSira = x.EvrakSira,
                                FirmaAdi = x.FirmaAdi,
                                SiparisTutari = x.SiparisTutari,
                                MusteriKodu = x.MusteriKodu,
                                CariAdi = x.CariAdi,
                                DovizCinsi = x.DovizCinsi,
                                DovizKuru = x.DovizKuru,
                                OdemePlani = x.OdemePlani,
                                DepoAdi = x.DepoAdi,
                                DepoNumarasi = x.DepoNumarasi,
                                FirmaNo = x.FirmaNo
                            }).Distinct().ToList();
                        }

                        else if (EntryCari.Text != "" && EntryDepo.Text != "")
                        {
                            // Both filters set: an order must match the customer text and the
                            // depot text.
                            siparisler = gelenSiparisler.Where(x => x.CariAdi.ToUpper().Contains(EntryCari.Text.Trim().ToUpper()) 
                            && x.DepoAdi.ToUpper().Contains(EntryDepo.Text.Trim().ToUpper()))
                                .Select(x => new PlanliClass()
                                {
                                    SiparisTarihi = x.SiparisTarihi,
                                    EvrakSeri = x.EvrakSeri,
                                    EvrakSira = x.EvrakSira,
                                    FirmaAdi = x.FirmaAdi,
                                    SiparisTutari = x.SiparisTutari,
                                    MusteriKodu = x.MusteriKodu,
                                    CariAdi = x.CariAdi,
                                    DovizCinsi = x.DovizCinsi,
                                    DovizKuru = x.DovizKuru,
                                    OdemePlani = x.OdemePlani,
                                    DepoAdi = x.DepoAdi,
                                    DepoNumarasi = x.DepoNumarasi,
                                    FirmaNo = x.FirmaNo
                                }).Distinct().ToList();
                        }

                        else if (EntryCari.Text == "" && EntryDepo.Text == "")
                        {
                            // No filter: every order on the page is copied.
                            siparisler = gelenSiparisler.Select(x => new PlanliClass()
                            {
                                SiparisTarihi = x.SiparisTarihi,
                                EvrakSeri = x.EvrakSeri,
                                EvrakSira = x.EvrakSira,
                                FirmaAdi = x.FirmaAdi,
                                SiparisTutari = x.SiparisTutari,
                                MusteriKodu = x.MusteriKodu,
                                CariAdi = x.CariAdi,
                                DovizCinsi = x.DovizCinsi,
                                DovizKuru = x.DovizKuru,
                                OdemePlani = x.OdemePlani,
                                DepoAdi = x.DepoAdi,
                                DepoNumarasi = x.DepoNumarasi,
                                FirmaNo = x.FirmaNo
                            }).Distinct().ToList();
                        }
                        // Advances the server-side offset in step with the loop counter i.
                        yenisira += 10;
                        // sayac is not reset per page, so EklemeID numbers rows 1, 2, 3 and onward
                        // across all pages in display order.
                        foreach (var siparis in siparisler)
                        {
                            SprModell ekle = new SprModell()
                            {
                                EvrakSira = siparis.EvrakSira,
                                CariKod = siparis.MusteriKodu,
                                CariUnvan = siparis.CariAdi,
                                EvrakSeri = siparis.EvrakSeri,
                                DovizCinsi = siparis.DovizCinsi.ToString(),
                                DovizKuru = siparis.DovizKuru.ToString(),
                                OdemePlani = (siparis.OdemePlani == 0) ? "Peşin" : "Ödemeli",
                                DepoAdi = siparis.DepoAdi,
                                DepoId = siparis.DepoNumarasi.ToString(),
                                Tarih = siparis.SiparisTarihi.ToString("dd.MM.yyyy"),
                                FirmaAdi = siparis.FirmaAdi,
                                FirmaNo = siparis.FirmaNo.ToString(),
                                SiparisToplami = siparis.SiparisTutari.ToString(),
                                EklemeID = sayac,
                            };
                            sayac++;
                            eklenen.Add(ekle);
                        }
                    }

                    // The overlay is hidden only after every page has been fetched, then the
                    // collected rows are bound at once.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    Liste_Cariler.ItemsSource = eklenen;
                }
                catch (Exception ex)
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    await DisplayAlert("UYARI", ex.Message, "TAMAM");
                }
            }
            else
            {
                // Non-zero picker index: no request is made and the list is cleared.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                Liste_Cariler.ItemsSource = null;
            }
        }
        /// <summary>
        /// Returning from the customer or depot picker lands in the else branch, because BtnCari
        /// and BtnDepo reset gelen_sayfa_adi beforehand.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Kontrol();
            try
            {
                if (gelen_sayfa_adi == "SatisMenu")
                {
                    Temizle();
                }
                else
                {
                    var liste = await App.Database.VerileriGetirAsync();
                    // If the store has no record, FirstOrDefault yields null and the resulting
                    // exception is swallowed by the empty catch, leaving the entries as they were.
                    EntryCari.Text = liste.FirstOrDefault().CariAdi == null ? "" : liste.FirstOrDefault().CariAdi;
                    EntryDepo.Text = liste.FirstOrDefault().depoAdi == null ? "" : liste.FirstOrDefault().depoAdi;
                }
            }
            catch { }
        }
        private void PickerPlanlisatis_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Each edit of either entry reloads the whole list from the API.
        /// </summary>
        private void EntryDepo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Listele();
        }
        private void EntryCari_TextChanged(object sender, TextChangedEventArgs e)
        {
            Listele();
        }
        /// <summary>
        /// Copies the tapped order into the static fields and the stored record, then moves to the
        /// next step of the sale.
        /// </summary>
        private async void Liste_Cariler_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SprModell seciliItem = e.Item as SprModell;
            secilen_cari = seciliItem.CariUnvan;
            secilen_cari_kod = seciliItem.CariKod;
            depoo = seciliItem.DepoAdi;
            evrakSeri = seciliItem.EvrakSeri;
            evrakNo = seciliItem.EvrakSira.ToString();
            var liste = await App.Database.VerileriGetirAsync();
            // The record is reloaded by the ID of the first stored entry, so the selection always
            // lands on that one record.
            var kaydedileck = await App.Database.IDileGetirAsync(liste.First().ID);
            kaydedileck.CariKodu = secilen_cari_kod;
            kaydedileck.CariAdi = secilen_cari;
            kaydedileck.depoID = int.Parse(seciliItem.DepoId);
            kaydedileck.depoAdi = seciliItem.DepoAdi;
            await App.Database.KaydetAsync(kaydedileck);
            // Not awaited; it runs after KaydetAsync has finished, so the record it reloads
            // already holds the new customer and depot.
            VeritabaniTemizle();
            // sayfa_adi tells PlanliSatis2 which page it was opened from.
            await Navigation.PushAsync(new PlanliSatis2(sayfa_adi));
        }
        private void BtnCari_Clicked(object sender, EventArgs e)
        {
            // Clearing the caller name makes the next OnAppearing restore the filters from the
            // store rather than clear them.
            gelen_sayfa_adi = "";
            // The current customer text is passed to the customer list page.
            Navigation.PushAsync(new Ortak.Cariler(this.EntryCari.Text));
        }
        private void BtnDepo_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Depolar.Depos());
        }
        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            Temizle();
        }
        /// <summary>
        /// Resets the mode picker to the loading mode and empties both filters.
        /// </summary>
        private void Temizle()
        {
            PickerPlanlisatis.SelectedIndex = 0;
            EntryDepo.Text = "";
            EntryCari.Text = "";
        }
        /// <summary>
        /// Blanks the stock, unit, price, SorM and staff fields of the first stored record, so the
        /// next step starts with only the customer and depot chosen here.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            var mevcut = await App.Database.VerileriGetirAsync();
            var kaydedileck = await App.Database.IDileGetirAsync(mevcut.First().ID);
            kaydedileck.StokAdi = "";
            kaydedileck.StokKodu = "";
            kaydedileck.Birim = "";
            kaydedileck.BirimFiyati = "";
            kaydedileck.SorM_Adi = "";
            kaydedileck.SorM_Kodu = "";
            kaydedileck.Personel_Adi = "";
            kaydedileck.Personel_Kodu = "";
            await App.Database.KaydetAsync(kaydedileck);
        }
    }
}
