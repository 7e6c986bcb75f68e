/*
 * Runs a purchase-return entry page where the user picks a stock by typed code, barcode scan or
 * the Stoklar page, chooses a unit and a quantity, and adds lines to a static list that is later
 * handed to SatinIade3. Stock details, unit lists and unit prices come from a web service as JSON,
 * queried with connection values from the first local settings record. Adding a line must run brm,
 * then Tutar_toplam, then Vergi_Top, because the last two read the quantity that brm converts. Tax
 * is kept as a running static total that deleting a line subtracts from. A stock selection stored
 * in the settings record is read back through Gelen_Stok_Degerleri and blanked by
 * VeritabaniTemizle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenraZo.Modull;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static RenraZo.MainPage;

namespace RenraZo.SatinAlma.Iade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatinIade2 : ContentPage
    {
        /// <summary>
        /// gele_sayfa names the page that opened this one, and OnAppearing clears the form only
        /// when it is "SatinIade1". Button handlers are attached here, once per instance, so they
        /// are not added again each time the page reappears.
        /// </summary>
        public SatinIade2(string gele_sayfa)
        {

            InitializeComponent();
            gelen_sayfa_adi = gele_sayfa;
            Entry_kodu.Focus();
            Btn_Temizle.Clicked += Btn_Temizle_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
            Btn_Ekle.Clicked += Btn_Ekle_Clicked;
            Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Kontrol is async void and is not awaited, so the session check runs alongside the
            // rest of this method and can close the app after the form is already set up.
            Kontrol();
            Tarih();
            Entry_kodu.Focus();
            Liste_stoklar.ItemsSource = stok_bilgileri;
            // "SatinIade1" means a fresh entry from the previous step, so the form is emptied. Any
            // other value, including the "" set by Btn_Stok_Sec_Clicked, means the page is back
            // from the stock list and loads the stored selection.
            if (gelen_sayfa_adi == "SatinIade1")
            {
                Temizle();
            }
            else
            {
                Gelen_Stok_Degerleri();
            }
        }
        /// <summary>
        /// Fetches the account records for the stored login from the web service and compares each
        /// record's OnlineKod with the locally stored one. Any mismatch shows a warning and kills
        /// the process, so one differing record is enough to end the app.
        /// </summary>
        async void Kontrol()
        {

            List<Ayar2> BilgilerAc = await App.Database.VerileriGetirAsync();
            System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string adres = "http://mobil.service.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + BilgilerAc.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(BilgilerAc.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.21").ToString() + "&databaseAdi=panel_db&user=panel_user&sifre=" + Sifrele.DBTencrypt("<DB_PASSWORD>");
            var onlinekontrol = await client.GetStringAsync(adres);
            List<YonetimPanel> Hesaplar = Newtonsoft.Json.JsonConvert.DeserializeObject<List<YonetimPanel>>(onlinekontrol);
            foreach (var item in Hesaplar)
            {
                if (item.OnlineKod != BilgilerAc.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }
        /// <summary>
        /// Blanks the stored selection and opens SatinIade3 with the static line list.
        /// VeritabaniTemizle is not awaited, so its save may still be running while the next page
        /// opens.
        /// </summary>
        private void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            Navigation.PushAsync(new SatinIade3(stok_bilgileri));
        }
        private async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
            // Checks run in the order stock, quantity, unit, and only the first missing value is
            // reported.
            if (Entry_kodu.Text == "")
            {
                await DisplayAlert("UYARI", "Lütfen Stok Seçiniz", "TAMAM");
            }
            else if (Entry_Miktar.Text == "")
            {
                await DisplayAlert("UYARI", "Lütfen Miktar Giriniz", "TAMAM");
            }
            else if (PckrBirim.SelectedIndex == -1)
            {
                await DisplayAlert("UYARI", "Birim Seçiniz", "TAMAM");
            }
            else
            {
                // brm runs first because it converts the quantity into birim_miktar and sets
                // donenKatsayi and brim_adi, which Tutar_toplam, Vergi_Top and the model below all
                // read.
                brm();
                List<Ayar2> Bilgiler = await App.Database.VerileriGetirAsync();
                Tutar_toplam();
                // Only the tax step is guarded. If the price text does not parse as a decimal, the
                // message is shown and no line is added, and toplamvergi stays unchanged because
                // the sum comes after the parse.
                try
                {
                    Vergi_Top();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("UYARI", ex.Message, "TAMAM");
                    return;
                }
                Siparis_Model model = new Siparis_Model();
                {
                    model.StokAdi = EntryStokAdi.Text;
                    model.StokKodu = Entry_kodu.Text;
                    model.BirimFiyati = Entry_Brm_Fiyat.Text;
                    // At this point vergi holds the rate percentage, since Vergi_Top has already
                    // mapped the code; the delete handler relies on this when it reverses the tax.
                    model.VergiOrani = vergi;
                    model.DepoNumarasi = "1";
                    model.MusteriKod = Bilgiler.First().CariKodu;
                    model.BirimAdi = brim_adi;
                    model.KayitTarihi = trh;
                    model.Tarih = trh;
                    // Dashes become spaces and leading spaces are trimmed, so a factor string of
                    // "-12" is stored as "12" while "5" stays "5".
                    model.Birim = donenKatsayi.Replace('-', ' ').TrimStart();
                    model.Miktar = birim_miktar.ToString();
                    model.KullaniciAdi = Bilgiler.First().CariAdi;
                    model.Tutar = liste_adet_tutar;
                    model.listedeki_satir_sayisi_toplam_tutar = satir_toplami;
                };
                // The line goes into the static list, so it survives navigating away and back and
                // is shared by every instance of this page.
                stok_bilgileri.Add(model);
                yenile();
                Temizle();
                Entry_kodu.Focus();
            }
        }
        private void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            // Clearing the source name makes the next OnAppearing load the stock picked on the
            // Stoklar page instead of emptying the form.
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Ortak.Stoklar(Entry_kodu.Text));
        }
        private void Btn_Temizle_Clicked(object sender, EventArgs e)
        {
            // The stored selection is blanked as well, so a later return to this page does not
            // refill the cleared fields.
            VeritabaniTemizle();
            Temizle();
        }
        private async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only the "Sil" choice acts; "Silme", "Kapat" and dismissing the sheet change
            // nothing.
            var action = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme", "Sil");
            if (action == "Sil")
            {

                // The position comes from the list view's templated items and is used to remove
                // the same position from stok_bilgileri, which is the list's ItemsSource.
                int si = Liste_stoklar.TemplatedItems.GetGlobalIndexOfItem(e.Item);
                Siparis_Model modell = e.Item as Siparis_Model;
                var satir_toplami = modell.Tutar;
                // Reverses the tax this line added, computed as Tutar times VergiOrani over 100.
                // For example, Tutar 30 at rate 18 removes 5.4 from toplamvergi.
                decimal satir_vergi = decimal.Parse(satir_toplami.ToString()) * (decimal.Parse(modell.VergiOrani) / 100);
                toplamvergi = toplamvergi - satir_vergi;
                stok_bilgileri.RemoveAt(si);
                yenile();
                Temizle();
            }
        }
        void yenile()
        {
            // Setting null first forces the ListView to rebind, because an ArrayList raises no
            // change notifications when items are added or removed.
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stok_bilgileri;
        }
        void Temizle()
        {
            EntryStokAdi.Text = "";
            Entry_kodu.Text = "";
            Entry_Brm_Fiyat.Text = "";
            gelen_birim_degeri = "";
            // With the index set to -1 before the items are cleared,
            // PckrBirim_SelectedIndexChanged ignores the change and starts no price lookup.
            PckrBirim.SelectedIndex = -1;
            PckrBirim.Items.Clear();
            Entry_Miktar.Text = "";
            Entry_kodu.Focus();
        }

        /// <summary>
        /// Scans a barcode and looks it up the same way Entry_kodu_Completed does for a typed code.
        /// A null scan result leaves the form as it is.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                PckrBirim.Items.Clear();
                List<Ayar2> bilgiler = await App.Database.VerileriGetirAsync();
                var scanner = DependencyService.Get<RenraZo.QRServis.IQrScanningService>(DependencyFetchTarget.GlobalInstance);
                var result = await scanner.ScanAsync();
                if (result != null)
                {
                    try
                    {
                        System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                        client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        // Only the scanned code is escaped; the connection values are appended
                        // from the first settings record as they are stored.
                        string adress = "http://mobil.service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Uri.EscapeDataString(result ?? "") + "&veriTabaniYolu=" + bilgiler.First().VeriTabaniYolu + "&databaseAdi=" + veritabaniAdi + "&user=" + bilgiler.First().KullanicAdi + "&sifre=" + bilgiler.First().Sifre;
                        var json = await client.GetStringAsync(adress);
                        VeriModel degerler = Newtonsoft.Json.JsonConvert.DeserializeObject<VeriModel>(json);
                        Entry_Miktar.Text = "";
                        // A found stock fills the code, formatted price, name and tax code, and
                        // offers one unit: its first unit name, or "ADET" when that is empty.
                        // Setting SelectedIndex to 0 fires PckrBirim_SelectedIndexChanged, whose
                        // price lookup then replaces the price shown here.
                        if (degerler != null)
                        {
                            Entry_Miktar.Text = "";
                            Entry_kodu.Text = degerler.STOKKODU;
                            Entry_Brm_Fiyat.Text = String.Format("{0:N}", degerler.FIYAT);
                            EntryStokAdi.Text = degerler.STOKISMI;
                            vergi = degerler.STOKPREKANDEVERGI;
                            if (degerler.STOKBIRIM1AD == "" || degerler.STOKBIRIM1AD == null)
                            {
                                PckrBirim.Items.Add("ADET");
                                PckrBirim.SelectedIndex = 0;
                            }
                            else
                            {
                                PckrBirim.Items.Add(degerler.STOKBIRIM1AD);
                                PckrBirim.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            // When there is no match, the scanned code stays in the field and the
                            // user is asked whether to open StokEkle1 for it.
                            Entry_kodu.Text = result;
                            await StokEklemeKisim();
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure in the request or in parsing is treated like no match: the
                        // raw code is kept and the add-stock prompt is shown.
                        Entry_kodu.Text = result;
                        await StokEklemeKisim();
                    }
                    await App.Database.VerileriGetirStoklarAsync();
                }
            }
            catch (Exception)
            {
                // Reached when reading settings or scanning fails, including when no scanner
                // service is registered and scanner is null.
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }
        }
        /// <summary>
        /// On yes, opens StokEkle1 with the current code; on no, returns without touching the form.
        /// </summary>
        public async Task StokEklemeKisim()
        {
            var eklemek_istiyor_mu = await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR");
            if (eklemek_istiyor_mu == true)
            {

                await Navigation.PushAsync(new StokEkleme.StokEkle1(Entry_kodu.Text));
            }
            return;
        }
        private void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedIndex = PckrBirim.SelectedIndex;
            // -1 comes from Temizle or from an empty picker. Only a real selection stores the unit
            // name and refreshes the price.
            if (selectedIndex > -1)
            {
                gelen_birim_degeri = PckrBirim.Items[selectedIndex];
                brim_adi = PckrBirim.Items[selectedIndex];
                BirimFiyati();
            }
        }
        public double birim_miktar;

        /// <summary>
        /// Asks the web service for the price of the current code in the chosen unit. The JSON body
        /// is one string, shown as is. Errors become alerts because this async void method runs
        /// from the picker event.
        /// </summary>
        private async void BirimFiyati()
        {
            try
            {
                List<Ayar2> bilgiler = await App.Database.VerileriGetirAsync();
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string adress = "http://mobil.service.example/api/DoraFonksiyon/BirimFiyatidnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text ?? "") + "&birim=" + Uri.EscapeDataString(this.brim_adi ?? "") + "&veriTabaniYolu=" + bilgiler.First().VeriTabaniYolu + "&databaseAdi=" + veritabaniAdi + "&user=" + bilgiler.First().KullanicAdi + "&sifre=" + bilgiler.First().Sifre;
                var json = await client.GetStringAsync(adress);
                string fiyat = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(json);
                this.Entry_Brm_Fiyat.Text = fiyat;
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// Converts the entered quantity into birim_miktar for the chosen picker position. Position
        /// 0 uses the quantity as is and also stores it as donenKatsayi. Positions 1 to 3 multiply
        /// it by the negated factor of unit 2, 3 or 4 from the first birimDegerleri record, store
        /// that factor, and set brim_adi to the first picker item. For example, quantity 2 with
        /// factor 12 at position 1 gives -24. Higher positions keep the previous values.
        /// </summary>
        private void brm()
        {
            int selectedIndex = this.PckrBirim.SelectedIndex;
            if (selectedIndex == 0)
            {
                this.birim_miktar = double.Parse(this.Entry_Miktar.Text);
                this.donenKatsayi = birim_miktar.ToString();
            }
            if (selectedIndex == 1)
            {
                this.birim_miktar = double.Parse(this.Entry_Miktar.Text) * -birimDegerleri.First().STOKBIRIM2KATSAYI;
                this.donenKatsayi = birimDegerleri.First().STOKBIRIM2KATSAYI.ToString();
                this.brim_adi = this.PckrBirim.Items[0];
            }
            if (selectedIndex == 2)
            {
                this.birim_miktar = double.Parse(this.Entry_Miktar.Text) * -birimDegerleri.First().STOKBIRIM3KATSAYI;
                this.donenKatsayi = birimDegerleri.First().STOKBIRIM3KATSAYI.ToString();
                this.brim_adi = this.PckrBirim.Items[0];
            }
            if (selectedIndex == 3)
            {
                this.birim_miktar = double.Parse(this.Entry_Miktar.Text) * -birimDegerleri.First().STOKBIRIM4KATSAYI;
                this.donenKatsayi = birimDegerleri.First().STOKBIRIM4KATSAYI.ToString();
                this.brim_adi = this.PckrBirim.Items[0];
            }
        }
        /// <summary>
        /// Holds the unit records from the last unit-type reply, and brm reads only the first of
        /// them. donenKatsayi starts at "1" until brm sets it.
        /// </summary>
        public List<VeriModel> birimDegerleri = new List<VeriModel>();
        public string donenKatsayi = "1";
        public string stok_ad = "";
        public string gelen_birim_degeri = "";
        public string gelen_sayfa_adi = "";
        public string brim_adi = "";
        /// <summary>
        /// Holds the stock's tax code after a lookup, and the rate after Vergi_Top has mapped it.
        /// </summary>
        public string vergi = "";
        public string satir_toplami = "";
        public string barkod_kod = "";
        public string trh = "";

        /// <summary>
        /// Looks up the typed code. A match fills the form with a single unit, as the barcode path
        /// does; no match or any request error offers to add the stock. Settings are read outside
        /// the try, so a failure there does not lead to the add-stock prompt.
        /// </summary>
        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {
            List<Ayar2> bilgiler = await App.Database.VerileriGetirAsync();
            try
            {
                PckrBirim.Items.Clear();
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string adress = "http://mobil.service.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text ?? "") + "&veriTabaniYolu=" + bilgiler.First().VeriTabaniYolu + "&databaseAdi=" + veritabaniAdi + "&user=" + bilgiler.First().KullanicAdi + "&sifre=" + bilgiler.First().Sifre;
                var json = await client.GetStringAsync(adress);
                VeriModel degerler = Newtonsoft.Json.JsonConvert.DeserializeObject<VeriModel>(json);
                Entry_Miktar.Text = "";
                if (degerler != null)
                {
                    Entry_Miktar.Text = "";
                    Entry_kodu.Text = degerler.STOKKODU;
                    Entry_Brm_Fiyat.Text = String.Format("{0:N}", degerler.FIYAT);
                    EntryStokAdi.Text = degerler.STOKISMI;
                    vergi = degerler.STOKPREKANDEVERGI;
                    if (degerler.STOKBIRIM1AD == "" || degerler.STOKBIRIM1AD == null)
                    {
                        PckrBirim.Items.Add("ADET");
                        PckrBirim.SelectedIndex = 0;
                    }
                    else
                    {
                        PckrBirim.Items.Add(degerler.STOKBIRIM1AD);
                        PckrBirim.SelectedIndex = 0;
                    }
                }
                else
                {
                    await StokEklemeKisim();
                }
            }
            catch (Exception)
            {
                await StokEklemeKisim();
            }
        }
        private void Vergi_Top()
        {
            decimal fiyat = decimal.Parse(Entry_Brm_Fiyat.Text);
            // vergi is the stock's VAT code (1-4): its rate applies to the line total. Turned into the rate once the price is read,
            // so that an Ekle refused for its price leaves the code for the next one.
            vergi = vergi == "1" ? "0" : vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : vergi;
            // Line tax is the price times the converted quantity times the rate over 100. For
            // example, price 10, birim_miktar 3 and code "4" give 10 × 3 × 18 / 100 = 5.4, which
            // is added to the static total.
            liste_satir_vergi = fiyat * (decimal)birim_miktar * decimal.Parse(vergi) / 100;
            toplamvergi = toplamvergi + liste_satir_vergi;
        }
        /// <summary>
        /// Computes the line amount as the price times birim_miktar, not the raw quantity, along
        /// with its N-formatted text for the model. A parse failure is swallowed, so
        /// liste_adet_tutar and satir_toplami keep their values from the previous line.
        /// </summary>
        void Tutar_toplam()
        {
            try
            {
                double fiyat = Convert.ToDouble(Entry_Brm_Fiyat.Text.Trim());
                double adet = Convert.ToDouble(Entry_Miktar.Text.Trim());
                liste_adet_tutar = fiyat * birim_miktar;
                listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar;
                satir_toplami = String.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// These fields are static, so the line list and the tax total outlive the page instance.
        /// Temizle resets neither, and the tax total changes only when lines are added or deleted.
        /// </summary>
        public static ArrayList stok_bilgileri = new ArrayList();
        public static double liste_adet_tutar = 0;
        public double listedeki_satir_sayisi_toplam_tutar = 0;
        public static decimal? toplamvergi = 0;
        public static decimal? liste_satir_vergi = 0;
        /// <summary>
        /// Builds today's date into trh, which fills both date fields of each line. The
        /// day.month.year text has its dots replaced by dashes, is split on '-', and is put back
        /// together in reverse order as year-month-day.
        /// </summary>
        void Tarih()
        {
            string trh2 = DateTime.Now.ToString("dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture).Split(' ')[0];
            string tr = "";
            if (trh2.Contains("/"))
            {
                tr = trh2.Replace("/", "-");
                trh = "18-07-2019";
            }
            else
            {
                tr = trh2.Replace(".", "-");
                var datePart2 = tr.Split('-');
                trh = datePart2[2] + "-" + datePart2[1] + "-" + datePart2[0];
            }
        }
        public static string Text_stok_degeri = "";
        /// <summary>
        /// Loads the stock chosen on the Stoklar page. The code, price and name come from the first
        /// settings record, and the unit records come from the web service. All failures are
        /// swallowed, so a bad reply leaves the form partly filled.
        /// </summary>
        async void Gelen_Stok_Degerleri()
        {
            Liste_stoklar.ItemsSource = stok_bilgileri;
            try
            {
                PckrBirim.Items.Clear();
                birimDegerleri.Clear();
                List<Ayar2> bilgiler = await App.Database.VerileriGetirAsync();
                string fiyat = bilgiler.FirstOrDefault().BirimFiyati ?? "";
                Entry_kodu.Text = bilgiler.FirstOrDefault().StokKodu ?? "";
                Entry_Miktar.Text = "";
                if (fiyat == "")
                {
                    // An empty stored price shows a zero price text, so the field is not left
                    // blank.
                    Entry_Brm_Fiyat.Text = "0,00";
                }
                else
                {
                    Entry_Brm_Fiyat.Text = String.Format("{0:N}", fiyat);
                }
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                string adress = "http://mobil.service.example/api/DoraFonksiyon/StokListesiBirimTipdnz/?code=" + Uri.EscapeDataString(Entry_kodu.Text ?? "") + "&veriTabaniYolu=" + bilgiler.First().VeriTabaniYolu + "&databaseAdi=" + veritabaniAdi + "&user=" + bilgiler.First().KullanicAdi + "&sifre=" + bilgiler.First().Sifre;
                var json = await client.GetStringAsync(adress);
                List<VeriModel> degerler = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VeriModel>>(json);
                if (degerler != null)
                {
                    // Each record adds its first unit name and any non-empty second to fourth
                    // names to the picker. Selecting index 0 afterwards starts the unit price
                    // lookup.
                    foreach (var item in degerler)
                    {
                        birimDegerleri.Add(item);
                        PckrBirim.Items.Add(item.STOKBIRIM1AD);
                        if (item.STOKBIRIM2AD != "")
                        {
                            PckrBirim.Items.Add(item.STOKBIRIM2AD);
                        }
                        if (item.STOKBIRIM3AD != "")
                        {
                            PckrBirim.Items.Add(item.STOKBIRIM3AD);
                        }
                        if (item.STOKBIRIM4AD != "")
                        {
                            PckrBirim.Items.Add(item.STOKBIRIM4AD);
                        }
                    }
                    PckrBirim.SelectedIndex = 0;
                }
                // The tax code comes from the stored selection, not from the web reply.
                vergi = bilgiler.First().Vergi.ToString();
                Entry_Miktar.Text = "";
                Liste_stoklar.ItemsSource = stok_bilgileri;
                // The name is taken from settings only while the field is empty, so a name already
                // shown is kept.
                if (EntryStokAdi.Text == "")
                {
                    stok_ad = bilgiler.FirstOrDefault().StokAdi ?? "";
                    EntryStokAdi.Text = stok_ad;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Blanks the stored stock name, code, unit and price in the first settings record, fetched
        /// again by its ID and saved. A later return to this page then finds no selection to load.
        /// </summary>
        async void VeritabaniTemizle()
        {
            List<Ayar2> bilgiler = await App.Database.VerileriGetirAsync();
            var Bilgi = await App.Database.IDileGetirAsync(bilgiler.First().ID);
            Bilgi.StokAdi = "";
            Bilgi.StokKodu = "";
            Bilgi.Birim = "";
            Bilgi.BirimFiyati = "";
            await App.Database.KaydetAsync(Bilgi);
        }
    }

}
