/*
 * Lists planned purchase orders fetched from a web API, filters them by the account and warehouse
 * text boxes, and opens PlanliMalKabul2 for the order the user taps. On appearing, the page checks
 * the login session against the server, then either resets the filters or refills them from the
 * first local Ayar2 record. Listele asks the server for a total count, fetches the orders ten at a
 * time, filters each batch in memory and turns the rows into numbered SprModell items. Tapping an
 * item copies its values into static fields, saves the account code and name into the local
 * settings record and blanks that record's other selection fields. Every handler that leaves the
 * page or starts a listing clears gelen_sayfa_adi, so a later return refills the boxes instead of
 * resetting them.
 */
using Acr.UserDialogs;
using RenraZo.Depolar;
using RenraZo.Modull;
using RenraZo.Ortak;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.SatinAlma.PlanliMalKabul
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanliMalKabul1 : ContentPage
    {

        /// <summary>
        /// Static, so the last tapped order's account name survives across instances of this page;
        /// in this page it is set only in Liste_Cariler_ItemTapped, together with the four fields
        /// below.
        /// </summary>
        public static string secilen_cari = "";
        public static string secilen_cari_kod = "";

        public static string depoo = "";
        public static string evrakSeri = "";
        public static string evrakNo = "";
        public string sayfa_adi="PlanliMalKabul";
        public string gelen_sayfa_adi = "";
        public ArrayList giden_veriler = new ArrayList();
        public ArrayList eklenen = new ArrayList();
        /// <summary>
        /// ad is the name of the page that opened this one; OnAppearing compares it with
        /// "SatinAlmaMenu" to choose between resetting and restoring the filters.
        /// </summary>
        public PlanliMalKabul1(string ad)
        {
            InitializeComponent();
            gelen_sayfa_adi = ad;
            // Index 0 is the only picker choice for which Listele fetches orders; any other index
            // just empties the list.
            PickerPlanlisatis.SelectedIndex = 0;
            eklenen.Clear();
            BtnCikis.Clicked += BtnCikis_Clicked;
            BtnListele.Clicked += BtnListele_Clicked;
            BtnDepo.Clicked += BtnDepo_Clicked;
            BtnCari.Clicked += BtnCari_Clicked;
            BtnTemizle.Clicked += BtnTemizle_Clicked;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Kontrol is async void and not awaited, so the session check runs alongside the
            // restore below and can end the app at any point.
            Kontrol();
            try
            {
                // Only an arrival straight from the menu resets the boxes; after any navigation
                // from this page the name is already cleared, so returning restores the saved
                // names.
                if (gelen_sayfa_adi == "SatinAlmaMenu")
                {
                    Temizle();
                }
                else
                {
                    List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                    // If there is no local record, FirstOrDefault returns null, the property
                    // access throws and the empty catch leaves the boxes as they were. Changing
                    // the text fires the TextChanged handlers, so restoring both boxes can start
                    // up to two listings.
                    EntryCari.Text = liste.FirstOrDefault().CariAdi == null ? "" : liste.FirstOrDefault().CariAdi;

                    EntryDepo.Text = liste.FirstOrDefault().depoAdi == null ? "" : liste.FirstOrDefault().depoAdi;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sends the stored login name and password to the server and compares each returned
        /// record's OnlineKod with the one saved locally. A mismatch means the account was opened
        /// on another device, so the user is warned and the process is ended. An empty server list
        /// leaves the app running.
        /// </summary>
        async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            var client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            // The stored password and the connection values go through Sifrele.DBTencrypt before
            // they are placed in the query string.
            var uriyetki = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=" + "sample_db" + "&user=" + "db_user" + "&sifre=" + Sifrele.DBTencrypt("<DB_PASSWORD>");
            var contentyetki = await client.GetStringAsync(uriyetki);
            List<YonetimPanel> listelogin = JsonConvert.DeserializeObject<List<YonetimPanel>>(contentyetki);
            foreach (var arac in listelogin)
            {
                if (arac.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    // Kill ends the process as soon as the alert is dismissed, so the loop never
                    // reaches another record.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }

        }


        private void BtnTemizle_Clicked(object sender, EventArgs e)
        {
            Temizle();
        }

        /// <summary>
        /// Copies the tapped order into the static fields, writes its account into the local
        /// settings record, then opens the detail page.
        /// </summary>
        private async void Liste_Cariler_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var satir_secili = (e.Item as SprModell);



            secilen_cari = satir_secili.CariUnvan;
            secilen_cari_kod = satir_secili.CariKod;

            depoo = satir_secili.DepoAdi;
            evrakSeri = satir_secili.EvrakSeri;
            evrakNo = satir_secili.EvrakSira.ToString();
            var liste = await App.Database.VerileriGetirAsync();
            // The record is reloaded by the first record's ID so the change is made to the stored
            // copy and saved back under the same key.
            var mevcutAyarlar = await App.Database.IDileGetirAsync(liste.First().ID);
            mevcutAyarlar.CariKodu = secilen_cari_kod;
            mevcutAyarlar.CariAdi = secilen_cari;
            await App.Database.KaydetAsync(mevcutAyarlar);
            // Not awaited. It starts only after the save above has finished, and it reads the
            // record again, so its own save keeps the new account code and name.
            VeritabaniTemizle();
            gelen_sayfa_adi = "";
            await Navigation.PushAsync(new PlanliMalKabul2());
        }
        private void BtnCari_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            // The current account text is passed on to the Cariler page.
            Navigation.PushAsync(new Cariler(EntryCari.Text));
        }
        private void BtnDepo_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Depos());
        }
        /// <summary>
        /// Each keystroke in either box starts a new full listing.
        /// </summary>
        private void EntryDepo_TextChanged(object sender, TextChangedEventArgs e)
        {
            gelen_sayfa_adi = "";
            Listele();
        }
        private void EntryCari_TextChanged(object sender, TextChangedEventArgs e)
        {
            gelen_sayfa_adi = "";
            Listele();
        }
        private void BtnListele_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            Listele();
        }

        /// <summary>
        /// Example: the count call returns "23" in quotes. Replacing the quotes with spaces gives "
        /// 23 ", which int.Parse accepts because surrounding whitespace is allowed. The loop then
        /// runs for i = 0, 10 and 20 and fetches three batches with yenisira 0, 10 and 20.
        /// </summary>
        async void Listele()
        {
            UserDialogs.Instance.ShowLoading("Listeleniyor...", MaskType.Clear);
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            if (PickerPlanlisatis.SelectedIndex == 0)
            {
                try
                {
                    Liste_Cariler.ItemsSource = null;

                    // Each listing fills its own list: the two entries' TextChanged start several listings at once.
                    ArrayList eklenen = new ArrayList();
                    int sayac = 1;
                    var client = new HttpClient();
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    var uri = "http://mobil.example/api/DoraFonksiyon/VerilenSiparisListesiSayisi/?veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                    var content = await client.GetStringAsync(uri);
                    string icerik = content.Replace('"', ' ');

                    // A non-numeric reply throws here; the catch below then shows the message and
                    // leaves the list empty, because ItemsSource was already set to null.
                    int _toplamsayi = int.Parse(icerik);
                    int yenisira = 0;


                    // i only counts the batches; yenisira is the offset actually sent to the
                    // server, and both grow by 10 on each pass.
                    for (int i = 0; i < _toplamsayi; i = i + 10)
                    {


                        var content2 = await client.GetStringAsync("http://mobil.example/api/DoraFonksiyon/VerilenSiparisListesiGetir/?yenisira=" + yenisira.ToString() + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre);
                        List<PlanliClass> deserialized = JsonConvert.DeserializeObject<List<PlanliClass>>(content2);
                        List<PlanliClass> siparisler = new List<PlanliClass>();
                        // Null texts become "" so that the four branches below cover every
                        // combination of empty and filled boxes. The boxes are read again for each
                        // batch, so text typed during a listing applies to the later batches.
                        if (EntryCari.Text == null)
                            EntryCari.Text = "";
                        if (EntryDepo.Text == null)
                            EntryDepo.Text = "";
                        if (EntryDepo.Text != "" && EntryCari.Text == "")
                        {
                            // The match is a case-insensitive substring test on upper-cased text
                            // with the box text trimmed. For example, a warehouse box holding "
                            // merkez " becomes "MERKEZ" and matches "Merkez Depo".
                            siparisler = (from x in deserialized
                                     where x.DepoAdi.ToUpper().Contains(EntryDepo.Text.Trim().ToUpper())

                                     select new PlanliClass()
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

                                     }).ToList().Distinct().ToList();


                        }



                        else if (EntryCari.Text != "" && EntryDepo.Text == "")
                        {
                            // Only this branch also trims the order's account name before the
                            // comparison.
                            siparisler = (from x in deserialized

                                     where x.CariAdi.ToUpper().Trim().Contains(EntryCari.Text.Trim().ToUpper())
                                     select new PlanliClass()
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

                                     }).ToList().Distinct().ToList();

                        }
                        else if (EntryCari.Text != "" && EntryDepo.Text != "")
                        {
                            // With both boxes filled, a row must match both substrings.
                            siparisler = (from x in deserialized

                                     where x.CariAdi.ToUpper().Contains(EntryCari.Text.Trim().ToUpper()) && x.DepoAdi.ToUpper().Contains(EntryDepo.Text.Trim().ToUpper())
                                     select new PlanliClass()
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

                                     }).ToList().Distinct().ToList();

                        }
                        else if (EntryCari.Text == "" && EntryDepo.Text == "")
                        {
                            // With both boxes empty, every row of the batch is kept.
                            siparisler = (from x in deserialized

                                     select new PlanliClass()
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
                                     }).ToList().Distinct().ToList();

                        }

                        yenisira = yenisira + 10;



                        // Each kept row becomes one list item. sayac is shared by all batches, so
                        // with 23 kept rows the items are numbered 1 to 23.
                        foreach (var satir in siparisler)
                        {

                            SprModell ekle = new SprModell();
                            ekle.EvrakSira = satir.EvrakSira;
                            ekle.CariKod = satir.MusteriKodu;
                            ekle.CariUnvan = satir.CariAdi;
                            ekle.EvrakSeri = satir.EvrakSeri;
                            ekle.DovizCinsi = satir.DovizCinsi.ToString();
                            ekle.DovizKuru = satir.DovizKuru.ToString();
                            // A payment plan of 0 is shown as "Peşin"; any other value is shown as
                            // "Ödemeli".
                            ekle.OdemePlani = satir.OdemePlani == 0 ? "Peşin" : "Ödemeli";
                            ekle.DepoAdi = satir.DepoAdi;
                            ekle.DepoId = satir.DepoNumarasi.ToString();
                            // The date is turned into a string, parsed again under the current
                            // culture and rewritten as day.month.year, e.g. 05.03.2021.
                            ekle.Tarih = DateTime.Parse(satir.SiparisTarihi.ToString()).ToString("dd.MM.yyyy");
                            ekle.FirmaAdi = satir.FirmaAdi;
                            ekle.FirmaNo = satir.FirmaNo.ToString();
                            ekle.SiparisToplami = satir.SiparisTutari.ToString();

                            ekle.EklemeID = sayac;
                            sayac += 1;

                            eklenen.Add(ekle);



                        }
                    }
                    // The list is shown only after every batch has been fetched; until then it
                    // stays empty.
                    UserDialogs.Instance.HideLoading();
                    Liste_Cariler.ItemsSource = eklenen;

                }

                catch (Exception ex)
                {
                    // Any failure, whether in the network calls, parsing or a null name in the
                    // filters, hides the loading indicator and shows the exception text.
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("UYARI", ex.Message, "TAMAM");
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                Liste_Cariler.ItemsSource = null;
            }
        }


        private void BtnCikis_Clicked(object sender, EventArgs e)
        {
            // Returns to the previous page without waiting for the navigation to finish.
            Navigation.PopAsync();
        }

        private void PickerPlanlisatis_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Resets the picker to the listing choice and empties both boxes. Any box whose text
        /// actually changes fires TextChanged, which starts a listing with no filter.
        /// </summary>
        void Temizle()
        {
            PickerPlanlisatis.SelectedIndex = 0;
            EntryDepo.Text = "";
            EntryCari.Text = "";
        }

        /// <summary>
        /// Loads the first settings record again by its ID, blanks its stock, unit, price and the
        /// other selection fields, and saves it. This runs after an order is chosen, so values from
        /// an earlier selection are cleared from the record.
        /// </summary>
        async void VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            var mevcutAyarlar = await App.Database.IDileGetirAsync(liste.First().ID);
            mevcutAyarlar.StokAdi = "";
            mevcutAyarlar.StokKodu = "";
            mevcutAyarlar.Birim = "";
            mevcutAyarlar.BirimFiyati = "";
            mevcutAyarlar.SorM_Adi = "";
            mevcutAyarlar.SorM_Kodu = "";
            mevcutAyarlar.Personel_Adi = "";
            mevcutAyarlar.Personel_Kodu = "";
            await App.Database.KaydetAsync(mevcutAyarlar);
        }


    }
}
