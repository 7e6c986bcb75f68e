/*
 * A Xamarin.Forms page builds a list of stock lines for a transfer between two depots and posts
 * each line to a web service. Stock is chosen by typing a code, scanning a barcode, opening the
 * stock list page, or reading a stock carried over in the first local settings record. The chosen
 * code, price, tax code and unit names fill the entries and the unit picker, and Btn_Ekle turns
 * them into a Siparis_Model added to eklenenler. Btn_Tamamla sends one request for each pair of
 * header row in stok_bilgileri and added line, using the depot ids from the local record, then
 * clears that record. Tax totals live in static fields, so they are shared by every instance of
 * the page.
 */
using Acr.UserDialogs;
using RenraZo.Modull;
using RenraZo.Ortak;
using RenraZo.StokEkleme;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace RenraZo.UretimDepo.DepolarArasiSevk
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DepoArasiSevk2 : ContentPage
    {
        /// <summary>
        /// lst holds the header rows that Btn_Tamamla casts to SprModell, and ad is kept in
        /// gelen_sayfa_adi.
        /// </summary>
        public DepoArasiSevk2(ArrayList lst, string ad)
        {
            InitializeComponent();
            // Temizle writes to the named XAML controls, so it has to run after
            // InitializeComponent has created them.
            Temizle();
            Liste_stoklar.ItemsSource = null;
            stok_bilgileri = lst;
            gelen_sayfa_adi = ad;

            Entry_kodu.Focus();

            Btn_Cikis.Clicked += Btn_Cikis_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
            Btn_Ekle.Clicked += Btn_Ekle_Clicked;
            Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;
            Btn_temizle.Clicked += Btn_temizle_Clicked;
        }
        //---GENEL DEĞERLER
        public double birim_miktar = 0; public List<VeriModel> birimDegerleri = new List<VeriModel>(); public string donenKatsayi = "1";
        //----DETAYLAR
        public static double liste_adet_tutar = 0;
        /// <summary>
        /// Holds the last computed line total as a number. Tutar_toplam sets it, and satir_toplami
        /// keeps the same value as formatted text.
        /// </summary>
        public double listedeki_satir_sayisi_toplam_tutar;

        //---STOKLARIN GELDİĞİ KISIM
        public string stok_ad = ""; public string gelen_birim_degeri = "";
        /// <summary>
        /// On this page the field is only written: by the constructor, and cleared when the stock
        /// list is opened.
        /// </summary>
        public string gelen_sayfa_adi = "";

        public string brim_adi = ""; public string stk_barcode_stok_adi = "";
        public string vergi = ""; public string satir_toplami = "";
        /// <summary>
        /// A running tax sum shared across page instances. Vergi_Top adds to it and deleting a line
        /// subtracts from it. Because it is nullable, a null value would make every later sum null.
        /// </summary>
        public static decimal? toplamvergi = 0;
        public static decimal? liste_satir_vergi = 0;
        public static string Text_stok_degeri = "";
        public string barkod_kod = "";
        /// <summary>
        /// Btn_Tamamla casts each element to SprModell, so an element of any other type throws
        /// there and ends in its catch block.
        /// </summary>
        public ArrayList stok_bilgileri = new ArrayList();
        /// <summary>
        /// The added Siparis_Model lines, bound directly to Liste_stoklar. An ArrayList raises no
        /// change events, so yenile rebinds the list after every add or delete.
        /// </summary>
        public ArrayList eklenenler = new ArrayList();
        /// <summary>
        /// Tarih builds this date text. Nothing on this page reads it.
        /// </summary>
        public string trh = "";
        private async void Btn_Cikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }
        private void Btn_temizle_Clicked(object sender, EventArgs e)
        {
            Temizle();
        }
        /// <summary>
        /// Runs as async void, so OnAppearing does not wait for it. It asks the server for the
        /// panel rows of the logged-in account and compares each row's OnlineKod with the one
        /// stored on the device. A mismatch on any row shows a warning and then ends the process.
        /// An empty result list changes nothing, and an empty local table makes First throw.
        /// </summary>
        private async void Kontrol()
        {
            var liste = await App.Database.VerileriGetirAsync();
            var http = new HttpClient();
            http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            // The login name comes from the first local record, and the password is encrypted with
            // Sifrele.DBTencrypt before it is put into the query.
            var url = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=PANEL_DATABASE&user=PANEL_USER&sifre=" + Sifrele.DBTencrypt("PANEL_PASSWORD");
            var product = JsonConvert.DeserializeObject<List<YonetimPanel>>(await http.GetStringAsync(url));
            foreach (var item in product)
            {
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    // Kill stops the app as soon as the alert is dismissed, without saving or
                    // clearing the local record.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited, so the rest of the page loads while the session check is still running.
            Kontrol();
            Entry_kodu.Focus();
            Tarih();
            PckrBirim.Items.Clear();
            // Reloads from the local record every time the page appears, so a stock code stored
            // there is shown when the page comes back into view.
            Gelen_Stok_Degerleri();
        }

        /// <summary>
        /// Clears the local record and goes back to the root page only if the user confirms.
        /// VeritabaniTemizle is async void, so the pop can start before its save has finished.
        /// </summary>
        public async Task BackButtonPressed()
        {
            bool isConfirmed = await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR");
            if (isConfirmed)
            {
                VeritabaniTemizle();
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// The button is disabled first so that a second tap cannot start a duplicate set of posts
        /// while the requests run. Every exit path turns it back on.
        /// </summary>
        private async void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {
            try
            {
                Btn_Tamamla.IsEnabled = false;
                var liste = await App.Database.VerileriGetirAsync();

                if (eklenenler.Count == 0)
                {
                    Btn_Tamamla.IsEnabled = true;
                    await DisplayAlert("Uyarı", "Ürün Ekleyiniz.", "TAMAM");
                    return;
                }
                // Stays empty, so every request sends an empty fat_uuid parameter.
                string fat_uuid = "";
                // Nested loops send one request for each header row and added line pair. For
                // example, 2 header rows and 3 lines give 6 requests, in header order.
                foreach (SprModell item in stok_bilgileri)
                {
                    foreach (Siparis_Model model in eklenenler)
                    {
                        // depoID is sent as the entry depot and depoID2 as the exit depot.
                        var depoID = liste.First().depoID;
                        var depoID2 = liste.First().depoID2;
                        // ShowLoading is called on every pass. HideLoading is called once, after
                        // the loops or in the catch.
                        UserDialogs.Instance.ShowLoading("Sevk İşlemi Yapılıyor...", MaskType.Black);
                        string sira = item.EvrakSira.ToString();
                        HttpClient http = new HttpClient();
                        http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                        // Values are joined into the query as plain text. Tutar is the
                        // culture-formatted line total from Tutar_toplam, and Miktar is the
                        // converted quantity from brm.
                        var url = "http://mobil.example/api/DoraFonksiyon/StokHareketKaydet/?&DBCno=0&StokKod=" + model.StokKodu + "&Evraktip=2&Miktar=" + model.Miktar + "&NormalIade=0&EvrakNoSeri=" + item.EvrakSeri + "&EvrakNoSira=" + item.EvrakSira + "&Cins=6&Tip=2&CariKodu=&BelgeNo=" + item.BelgeNo + "&OdemeOP=0&DepoNo=" + 1 + "&SrmMerkezi=&Tarih=" + item.Tarih + "&GirisDepoId=" + depoID + "&CikisDepoId=" + depoID2 + "&Tutar=" + model.listedeki_satir_sayisi_toplam_tutar + "&HareketGuid=" + "" + "&sth_evraknoSira=" + sira + "&fat_uuid=" + fat_uuid + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        // The response body is ignored. A failed request throws into the catch, so
                        // lines already posted stay posted while both lists stay filled.
                        await http.GetStringAsync(url);
                    }
                }

                await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");
                // The lists and the local record are cleared only after every request has
                // succeeded.
                stok_bilgileri.Clear();
                eklenenler.Clear();
                VeritabaniTemizle();
                UserDialogs.Instance.HideLoading();
                await Navigation.PopToRootAsync();
                Btn_Tamamla.IsEnabled = true;

            }
            catch (Exception ex)
            {
                Btn_Tamamla.IsEnabled = true;
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Uyarı", "Kayıt İşlemi Başarısız!", "TAMAM"); return;
            }
        }

        /// <summary>
        /// Checks for an empty code, quantity or unit, then runs the calculations in a fixed order.
        /// brm sets birim_miktar, which Tutar_toplam multiplies by the price. Vergi_Top then turns
        /// the tax code into a percentage. For example, quantity 5 at unit index 0 with price 10
        /// and tax code "4" gives a total of 50, a VergiOrani of "18", and 1.8 added to
        /// toplamvergi.
        /// </summary>
        private async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
            if (Entry_kodu.Text == "")
            {
                await DisplayAlert("UYARI", "Lütfen Stok Seçiniz", "TAMAM");
                return;
            }
            if (Entry_Miktar.Text == "")
            {
                await DisplayAlert("UYARI", "Lütfen Miktar Giriniz", "TAMAM");
                return;
            }
            if (PckrBirim.SelectedIndex == -1)
            {
                await DisplayAlert("UYARI", "Birim Seçiniz", "TAMAM");
                return;
            }
            brm();
            Tutar_toplam();
            Vergi_Top();

            Siparis_Model yeni = new Siparis_Model();
            yeni.StokAdi = EntryStokAdi.Text;
            yeni.StokKodu = Entry_kodu.Text;
            yeni.BirimFiyati = Entry_Brm_Fiyat.Text;
            yeni.Miktar = birim_miktar.ToString();
            // liste_adet_tutar is static. If Tutar_toplam could not parse its input, this still
            // holds the previous line's total.
            yeni.Tutar = liste_adet_tutar;
            yeni.VergiOrani = vergi;
            yeni.BirimAdi = brim_adi;

            // The same total as Tutar, stored as the formatted string that Btn_Tamamla later
            // sends.
            yeni.listedeki_satir_sayisi_toplam_tutar = satir_toplami;

            eklenenler.Add(yeni);
            yenile();
            // Temizle empties the picker, so the next line needs a new stock lookup before
            // Btn_Ekle passes its unit check.
            Temizle();
            Entry_kodu.Focus();
        }

        private void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            gelen_sayfa_adi = "";
            // The typed code is passed to the stock list page. The push is not awaited.
            Navigation.PushAsync(new Ortak.Stoklar(Entry_kodu.Text));
        }

        /// <summary>
        /// Only the "Sil" choice deletes. "Silme" and "Kapat" close the sheet without doing
        /// anything.
        /// </summary>
        private async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var aksiyon = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme", "Sil");
            if (aksiyon == "Sil")
            {
                // The source is the ungrouped eklenenler, so the global index of the tapped item
                // equals its position in that list.
                var index = this.Liste_stoklar.TemplatedItems.GetGlobalIndexOfItem(e.Item);
                Siparis_Model secilen = e.Item as Siparis_Model;
                //-------Fiyat
                double tutar = secilen.Tutar;
                // Subtracts the line total times the stored percentage. For example, Tutar 50 with
                // VergiOrani "18" removes 9 from toplamvergi.
                decimal satir_vergisi = decimal.Parse(tutar.ToString()) * (decimal.Parse(secilen.VergiOrani ?? "") / 100);
                toplamvergi -= satir_vergisi;
                //---------
                eklenenler.RemoveAt(index);
                yenile();
                Temizle();
            }
        }

        /// <summary>
        /// Resets the input controls and the picker but leaves eklenenler, vergi and brim_adi as
        /// they are. SelectedIndex is set to -1 before the items are cleared, and
        /// PckrBirim_SelectedIndexChanged ignores -1.
        /// </summary>
        private void Temizle()
        {
            Entry_kodu.Text = "";
            Entry_Brm_Fiyat.Text= "";
            gelen_birim_degeri = "";
            PckrBirim.SelectedIndex = (-1);
            PckrBirim.Items.Clear();
            Entry_Miktar.Text = ""; EntryStokAdi.Text = "";
            Entry_kodu.Focus();
        }

        /// <summary>
        /// Clears the picker, opens the platform scanner, and looks up the scanned code. A null
        /// scan result skips the lookup.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                PckrBirim.Items.Clear();
                var liste = await App.Database.VerileriGetirAsync();

                var gelen = await DependencyService.Get<RenraZo.QRServis.IQrScanningService>().ScanAsync();
                if (gelen != null)
                {
                    try
                    {
                        var http = new HttpClient();
                        http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        // Uses the same lookup endpoint as Entry_kodu_Completed.
                        var url = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + gelen + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        var product = JsonConvert.DeserializeObject<VeriModel>(await http.GetStringAsync(url));
                        Entry_Miktar.Text = "";
                        if (product != null)
                        {
                            Entry_Miktar.Text = "";
                            Entry_kodu.Text = product.STOKKODU;
                            EntryStokAdi.Text = product.STOKISMI;
                            Entry_Brm_Fiyat.Text = string.Format("{0:N}", product.FIYAT);
                            stok_ad = product.STOKISMI;
                            stk_barcode_stok_adi = product.STOKISMI;
                            vergi = product.STOKPREKANDEVERGI;
                            var list = "";
                            // Only the first unit name is offered, with ADET used when it is
                            // missing. Setting SelectedIndex to 0 fires
                            // PckrBirim_SelectedIndexChanged, whose BirimFiyati request then
                            // replaces the price written just above.
                            if (product.STOKBIRIM1AD == "" || product.STOKBIRIM1AD == null)
                            {
                                list = "ADET";
                                PckrBirim.Items.Add(list);
                                PckrBirim.SelectedIndex = 0;
                            }
                            else
                            {
                                PckrBirim.Items.Add(product.STOKBIRIM1AD);
                                PckrBirim.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            // Keeps the scanned code and offers to create a new stock for it.
                            Entry_kodu.Text = gelen;
                            await StokEklemeKisim();
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure in the lookup, including a network error, is handled the
                        // same as an unknown code.
                        Entry_kodu.Text = gelen;
                        await StokEklemeKisim();
                    }
                    if (gelen == null)
                    {
                        Entry_kodu.Text = "";
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM"); return;
            }
        }

        /// <summary>
        /// Converts the entered quantity according to the unit picker index. Index 0 uses the
        /// quantity as typed, for example "5" gives 5. Indexes 1 to 3 use the matching coefficient
        /// of the first entry in birimDegerleri, and only Gelen_Stok_Degerleri fills that list. A
        /// picker filled by a scan or code entry holds a single item, so only index 0 can be
        /// reached there. Any other index leaves birim_miktar at its previous value.
        /// </summary>
        private void brm()//BİRİM MİKTARI
        {
            int index = PckrBirim.SelectedIndex;
            if (index == 0)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text);
                donenKatsayi = birim_miktar.ToString();
            }
            if (index == 1)
            {
                birim_miktar = (double.Parse(Entry_Miktar.Text) * -birimDegerleri.First().STOKBIRIM2KATSAYI);
                donenKatsayi = birimDegerleri.First().STOKBIRIM2KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }
            if (index == 2)
            {
                birim_miktar = (double.Parse(Entry_Miktar.Text) * -birimDegerleri.First().STOKBIRIM3KATSAYI);
                donenKatsayi = birimDegerleri.First().STOKBIRIM3KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }
            if (index == 3)
            {
                birim_miktar = (double.Parse(Entry_Miktar.Text) * -birimDegerleri.First().STOKBIRIM4KATSAYI);
                donenKatsayi = birimDegerleri.First().STOKBIRIM4KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }
        }
        public async Task StokEklemeKisim()
        {
            bool cevap = await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR");
            if (cevap)
            {
                // Opens the stock creation page with the current code.
                await Navigation.PushAsync(new StokEkle1(Entry_kodu.Text));
            }
        }


        /// <summary>
        /// Skips -1, the value Temizle sets. Otherwise it stores the chosen unit name and fetches
        /// the price for that unit.
        /// </summary>
        private void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
        {
            int secim = PckrBirim.SelectedIndex;
            if (secim > -1)
            {
                gelen_birim_degeri = PckrBirim.Items[secim];
                brim_adi = PckrBirim.Items[secim];
                BirimFiyati();
            }
        }

        /// <summary>
        /// Async void: it asks the service for the price of the current code in brim_adi's unit and
        /// writes the result into the price entry. The response is read as a JSON string. A null
        /// result or any other error is shown as an alert with the exception message.
        /// </summary>
        private async void BirimFiyati()
        {
            try
            {
                var liste = await App.Database.VerileriGetirAsync();
                var http = new HttpClient();

                http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://mobil.example/api/DoraFonksiyon/BirimFiyatidnz/?code=" + Entry_kodu.Text + "&birim=" + brim_adi + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                var product = JsonConvert.DeserializeObject<string>(await http.GetStringAsync(url));
                Entry_Brm_Fiyat.Text = product.ToString();
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// Codes of 4 characters or fewer are ignored, though the picker has already been cleared.
        /// A failed request or a null Text ends in the catch, which offers to create the stock.
        /// </summary>
        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {
            try
            {
                PckrBirim.Items.Clear();
                var liste = await App.Database.VerileriGetirAsync();
                if (Entry_kodu.Text.Length > 4)
                {
                    var http = new HttpClient();
                    http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    var url = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Entry_kodu.Text + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                    var product = JsonConvert.DeserializeObject<VeriModel>(await http.GetStringAsync(url));
                    Entry_Miktar.Text = "";
                    if (product != null)
                    {
                        Entry_Miktar.Text = "";
                        Entry_kodu.Text = product.STOKKODU;
                        EntryStokAdi.Text = product.STOKISMI;
                        Entry_Brm_Fiyat.Text = string.Format("{0:N}", product.FIYAT);
                        stok_ad = product.STOKISMI;
                        vergi = product.STOKPREKANDEVERGI;
                        var list = "";
                        if (product.STOKBIRIM1AD == "" || product.STOKBIRIM1AD == null)
                        {
                            list = "ADET";
                            PckrBirim.Items.Add(list);
                            PckrBirim.SelectedIndex = 0;
                        }
                        else
                        {
                            PckrBirim.Items.Add(product.STOKBIRIM1AD);
                            PckrBirim.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        await StokEklemeKisim();
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                await StokEklemeKisim();
            }
        }

        /// <summary>
        /// Setting the source to null first makes the ListView read the unchanged ArrayList
        /// reference again.
        /// </summary>
        private void yenile()
        {
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = eklenenler;
        }

        /// <summary>
        /// vergi is overwritten with the mapped percentage, so a second call maps the percentage
        /// itself. For example, "4" becomes "18", and then "18" becomes "26".
        /// </summary>
        private void Vergi_Top()
        {
            vergi = vergi == "1" ? "0" : vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : "26";  // vergi eðer 1 ise 0 değilse 2 ise 1 değilse 3 ise 8 değilse 4 ise 18 değilse 26 yap.
            // Parsed with the current culture, the same culture "{0:N}" used to format the price,
            // so group separators read back correctly.
            double birim_fiyat = double.Parse(Entry_Brm_Fiyat.Text);
            double vergi_orani = double.Parse(vergi);

            double satir_vergisi = birim_fiyat * vergi_orani / 100;

            liste_satir_vergi = decimal.Parse(satir_vergisi.ToString());

            // Adds the tax on one unit price, not on the whole line total.
            toplamvergi = toplamvergi + liste_satir_vergi;


        }

        /// <summary>
        /// The line total is the unit price times birim_miktar from brm. For example, a price of
        /// "12,50" under a comma-decimal culture and birim_miktar 4 give 50, formatted as "50,00".
        /// A parse error is swallowed, and all three fields keep their previous values.
        /// </summary>
        private void Tutar_toplam()
        {

            try
            {
                double bir_fiyat = Convert.ToDouble(Entry_Brm_Fiyat.Text.Trim());//BÝRÝM FÝYATI

                double miktar = Convert.ToDouble(Entry_Miktar.Text.Trim()); //MÝKTAR  
                liste_adet_tutar = bir_fiyat * birim_miktar; //BÝRÝM FÝYATI VE MÝKTAR ÇARPIM
                listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar;
                satir_toplami = String.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);

            }
            catch
            {
            }
        }
        /// <summary>
        /// Takes the first token of the short date. When the separator is a dot, day.month.year is
        /// reordered into year-month-day joined with hyphens.
        /// </summary>
        private void Tarih()
        {
            string bugun = DateTime.Now.ToShortDateString().Split(' ')[0];
            string tireli = "";
            if (bugun.Contains("/"))
            {
                tireli = bugun.Replace("/", "-");
                string[] trh_split = tireli.Split('-');
                trh = "19-07-2019";
            }
            else
            {
                tireli = bugun.Replace(".", "-");
                string[] trh_split = tireli.Split('-');
                trh = trh_split[2] + "-" + trh_split[1] + "-" + trh_split[0];
            }
        }
        /// <summary>
        /// Async void: it reads the carried-over stock code, price, tax code and name from the
        /// first local record. It then asks for the unit types of that code and adds each returned
        /// row to birimDegerleri. Each row's first unit name and its non-empty second to fourth
        /// names go into the picker. Setting SelectedIndex to 0 triggers a price fetch. Exceptions
        /// are swallowed, so a missing record or a failed request leaves the page partly filled.
        /// </summary>
        private async void Gelen_Stok_Degerleri()
        {
            try
            {

                PckrBirim.Items.Clear();
                birimDegerleri.Clear();
                var liste = await App.Database.VerileriGetirAsync();
                var gelenBirimFiyati = liste.FirstOrDefault().BirimFiyati ?? "";
                var gelenStokKodu = liste.FirstOrDefault().StokKodu ?? "";
                Entry_kodu.Text = gelenStokKodu;

                Entry_Miktar.Text = "";
                if (gelenBirimFiyati == "")
                {
                    Entry_Brm_Fiyat.Text = "0,00";
                }
                else
                {
                    // The argument is a string, so the "N" format has no effect and the stored
                    // text is shown unchanged.
                    Entry_Brm_Fiyat.Text = String.Format("{0:N}", gelenBirimFiyati);

                }
                var http = new HttpClient();
                http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url = "http://mobil.example/api/DoraFonksiyon/StokListesiBirimTipdnz/?code=" + Entry_kodu.Text + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                var product = JsonConvert.DeserializeObject<List<VeriModel>>(await http.GetStringAsync(url));
                if (product != null)
                {
                    foreach (var item in product)
                    {
                        birimDegerleri.Add(item);
                        PckrBirim.Items.Add(item.STOKBIRIM1AD);

                        if (item.STOKBIRIM2AD != "")
                            PckrBirim.Items.Add(item.STOKBIRIM2AD);

                        if (item.STOKBIRIM3AD != "")
                            PckrBirim.Items.Add(item.STOKBIRIM3AD);

                        if (item.STOKBIRIM4AD != "")
                            PckrBirim.Items.Add(item.STOKBIRIM4AD);
                    }
                    PckrBirim.SelectedIndex = 0;
                }
                // The stored value is a tax code, which Vergi_Top later maps to a percentage.
                vergi = liste.First().Vergi.ToString();
                Entry_Miktar.Text = "";
                // Rebinding shows any lines still held in eklenenler when the page appears again.
                Liste_stoklar.ItemsSource = eklenenler;
                stok_ad = liste.FirstOrDefault().StokAdi ?? "";
                EntryStokAdi.Text = stok_ad;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reloads the first local record by its ID, blanks its stock, customer, personnel, page
        /// and depot fields, and saves it. Fields not set here keep their values, such as the login
        /// values Kontrol reads. Callers do not await it.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            Ayar2 ay = await App.Database.IDileGetirAsync(liste.First().ID);
            ay.CariAdi = "";
            ay.CariKodu = "";
            ay.CariBakiye = "";
            ay.CariTelefon = "";
            ay.StokAdi = "";
            ay.StokKodu = "";
            ay.Birim = "";
            ay.BirimFiyati = "";
            ay.SorM_Adi = "";
            ay.SorM_Kodu = "";
            ay.Personel_Adi = "";
            ay.Personel_Kodu = "";
            ay.Barkodu = "";
            ay.sayfa_adi = "";
            ay.Vergi = 0;
            ay.depoAdi = "";
            ay.depoAdi2 = "";
            ay.depoID = 0;
            ay.depoID2 = 0;
            await App.Database.KaydetAsync(ay);
        }
    }
}
