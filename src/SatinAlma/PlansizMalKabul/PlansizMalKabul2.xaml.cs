/*
 * Runs the second step of an unplanned goods receipt: the user picks or scans a stock, chooses a
 * unit and enters a quantity, and each added line goes into the static stok_bilgileri list that
 * the ListView shows and that Btn_Tamamla hands to PlansizMalKabul3. Stock details come either
 * from the local App.Database record or from the remote API by code or barcode, and choosing a
 * unit fetches that unit's price. Adding a line runs brm, Tutar_toplam and Vergi_Top in that
 * order, each writing fields the next one reads.
 */
using Syncfusion.XForms.Buttons;
using System;
using System.Net.Http;
using Xamarin.Forms;
using System.Collections;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using RenraZo.Modull;
using Newtonsoft.Json;
using RenraZo.QRServis;
using Acr.UserDialogs;
using System.Threading.Tasks;
using System.Linq;

namespace RenraZo.SatinAlma.PlansizMalKabul
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlansizMalKabul2 : ContentPage
    {
        /// <summary>
        /// Quantity converted by brm into the stock's base unit; this, not the typed Entry_Miktar
        /// value, is what the line total, the tax and Miktar are computed from.
        /// </summary>
        public double birim_miktar = 0;
        /// <summary>
        /// Unit rows filled only by Gelen_Stok_Degerleri; brm reads the coefficients of the first
        /// row, so picking a unit other than index 0 needs this list to be non-empty.
        /// </summary>
        public List<VeriModel> birimDegerleri = new List<VeriModel>();
        /// <summary>
        /// Text of the coefficient chosen in brm, kept as text because the added line stores it
        /// with any minus sign stripped.
        /// </summary>
        public string donenKatsayi = "1";
        public string stok_ad = "";
        /// <summary>
        /// Static, so the added lines survive leaving and re-creating this page and are shared by
        /// every instance until removed one by one.
        /// </summary>
        public static ArrayList stok_bilgileri = new ArrayList();
        public string gelen_birim_degeri = "";
        /// <summary>
        /// Static line total (unit price times birim_miktar) written by Tutar_toplam and copied
        /// into the next added line's Tutar.
        /// </summary>
        public static double liste_adet_tutar = 0;
        public double listedeki_satir_sayisi_toplam_tutar;
        /// <summary>
        /// Static running tax of all added lines: Vergi_Top adds to it and the Sil action subtracts
        /// from it.
        /// </summary>
        public static decimal? toplamvergi = 0;
        public static decimal? liste_satir_vergi = 0;
        public string gelen_sayfa_adi = "";
        public string brim_adi = "";
        /// <summary>
        /// Holds the stock's tax code as received, and after Vergi_Top the percentage rate that
        /// code maps to.
        /// </summary>
        public string vergi = "";
        public string satir_toplami = "";
        public static string Text_stok_degeri = "";
        public string barkod_kod = "";
        /// <summary>
        /// Record date in year-month-day order with dashes, built by Tarih and written to both date
        /// fields of each line.
        /// </summary>
        public string trh = "";
        public PlansizMalKabul2(string gele_sayfa)
        {
            InitializeComponent();
            // The handlers for the remaining controls are not subscribed in this constructor.
            Entry_kodu.Focus();
            EntryStokAdi.Text = "";
            gelen_sayfa_adi = gele_sayfa;
            Btn_Temizle.Clicked += Btn_Temizle_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
            Btn_Ekle.Clicked += Btn_Ekle_Clicked;
            Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();
            Kontrol();
            Entry_kodu.Focus();
            Tarih();
            Liste_stoklar.ItemsSource = stok_bilgileri;
            // Coming from PlansizSatis2 starts with an empty form; any other value, including the
            // empty one set by Btn_Stok_Sec, loads the stock stored in the local database.
            if (gelen_sayfa_adi == "PlansizSatis2")
            {
                Temizle();
            }
            else
            {
                Gelen_Stok_Degerleri();
            }

        }
        /// <summary>
        /// Not awaited by OnAppearing, so the form is filled while the session check runs. Each
        /// record returned must carry the same OnlineKod as the locally stored login; a mismatch
        /// means another device has logged in, and the process is killed after the alert.
        /// </summary>
        private async void Kontrol()
        {
            var veriler = await App.Database.VerileriGetirAsync();
            var client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

            var uri =
                "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + veriler.First().login_kul_adi + "" +
                "&kul_sifre=" + Sifrele.DBTencrypt(veriler.First().login_sifre) + "&veriTabaniYolu=" +
                Sifrele.DBTencrypt("203.0.113.10") +
                "&databaseAdi=example_db&user=example_user&sifre=" +
                Sifrele.DBTencrypt("<DB_PASSWORD>");

            var json = await client.GetStringAsync(uri);
            List<YonetimPanel> deger = JsonConvert.DeserializeObject<List<YonetimPanel>>(json);
            foreach (var item in deger)
            {
                if (item.OnlineKod != veriler.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    var cc = System.Diagnostics.Process.GetCurrentProcess();
                    cc.Kill();
                }
            }

        }
        /// <summary>
        /// VeritabaniTemizle is async void and not awaited, so the stored stock fields are being
        /// cleared while the next page is pushed with the static list.
        /// </summary>
        void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            Navigation.PushAsync(new PlansizMalKabul3(stok_bilgileri));
        }
        /// <summary>
        /// Checks the code, the quantity and the unit in that order and shows an alert for the
        /// first one that is missing; only when all three are present is a line built.
        /// </summary>
        async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
            if (Entry_kodu.Text == "")
            {

                await DisplayAlert("UYARI", "Lütfen Stok Seçiniz", "TAMAM");
            }
            else
            {
                if (Entry_Miktar.Text == "")
                {

                    await DisplayAlert("UYARI", "Lütfen Miktar Giriniz", "TAMAM");

                }
                else
                {
                    if (PckrBirim.SelectedIndex == -1)
                    {

                        await DisplayAlert("UYARI", "Birim Seçiniz", "TAMAM");

                    }
                    else
                    {
                        // Order matters: brm sets birim_miktar, Tutar_toplam multiplies it by the
                        // price, and Vergi_Top computes the tax from the same quantity. If
                        // Vergi_Top throws, nothing is added, but the line total has already been
                        // overwritten.
                        brm();
                        var veriler = await App.Database.VerileriGetirAsync();
                        Tutar_toplam();
                        try
                        {
                            Vergi_Top();
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("UYARI", ex.Message, "TAMAM");
                            return;
                        }
                        // VergiOrani gets the rate Vergi_Top has just converted, not the code.
                        // Birim turns a coefficient such as "-12" into "12" by replacing the dash
                        // with a space and trimming the start.
                        Siparis_Model urunler = new Siparis_Model
                        {
                            StokAdi = EntryStokAdi.Text,
                            StokKodu = Entry_kodu.Text,
                            BirimFiyati = Entry_Brm_Fiyat.Text,
                            VergiOrani = vergi,
                            DepoNumarasi = "1",
                            MusteriKod = veriler.First().CariKodu,
                            BirimAdi = brim_adi,
                            KayitTarihi = trh,
                            Tarih = trh,
                            Birim = donenKatsayi.Replace('-', ' ').TrimStart(),
                            Miktar = birim_miktar.ToString(),
                            KullaniciAdi = veriler.First().CariAdi,
                            Tutar = liste_adet_tutar,
                            listedeki_satir_sayisi_toplam_tutar = satir_toplami
                        };

                        stok_bilgileri.Add(urunler);
                        // Resets ItemsSource so the ListView shows the added line, because
                        // ArrayList raises no change notifications.
                        yenile();
                        Temizle();
                        VeritabaniTemizle();
                        Entry_kodu.Focus();
                    }

                }
            }
        }
        /// <summary>
        /// Picker index 0 is the base unit: the quantity is kept as typed and the coefficient is 1.
        /// Indexes 1 to 3 use the second to fourth unit coefficients of the first birimDegerleri
        /// row, multiplied by -1. For example, with a coefficient of -12 and a quantity of 3,
        /// birim_miktar is 3 × 12 = 36.
        /// </summary>
        private void brm()
        {

            int brm = PckrBirim.SelectedIndex;
            if (brm == 0)
            {

                birim_miktar = double.Parse(Entry_Miktar.Text);
                donenKatsayi = "1";
            }
            if (brm == 1)
            {

                birim_miktar = (double.Parse(Entry_Miktar.Text)) * ((-1) * birimDegerleri.First().STOKBIRIM2KATSAYI);
                donenKatsayi = birimDegerleri.First().STOKBIRIM2KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }
            if (brm == 2)
            {

                birim_miktar = ((double.Parse(Entry_Miktar.Text)) * (-1)) * birimDegerleri.First().STOKBIRIM3KATSAYI;
                donenKatsayi = birimDegerleri.First().STOKBIRIM3KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }
            if (brm == 3)
            {

                birim_miktar = ((double.Parse(Entry_Miktar.Text)) * (-1)) * birimDegerleri.First().STOKBIRIM4KATSAYI;
                donenKatsayi = birimDegerleri.First().STOKBIRIM4KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }
        }
        void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            // Clearing the page name makes OnAppearing load the chosen stock from the local
            // database when the picker page returns.
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Ortak.Stoklar(Entry_kodu.Text));
        }

        void Btn_Temizle_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            Temizle();
            Entry_kodu.Focus();
        }


        /// <summary>
        /// Only the Sil choice deletes; Silme, Kapat or dismissing the sheet leaves the list as it
        /// is.
        /// </summary>
        async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var secim = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme", "Sil");
            switch (secim)
            {
                case "Sil":
                    var index = Liste_stoklar.TemplatedItems.GetGlobalIndexOfItem(e.Item);
                    var item = e.Item as RenraZo.Modull.Siparis_Model;
                    double tutar = item.Tutar;
                    // Recomputes the line's tax as Tutar × rate / 100, the same product Vergi_Top
                    // added, since Tutar is price × birim_miktar. For example, Tutar 90 at rate 18
                    // subtracts 16.2 from toplamvergi.
                    decimal vergi_top = (decimal.Parse(tutar.ToString())) * (decimal.Parse(item.VergiOrani) / 100);
                    toplamvergi = toplamvergi - vergi_top;
                    // The global index from the templated items is used as the position in the
                    // static list the ListView is bound to.
                    stok_bilgileri.RemoveAt(index);
                    yenile();
                    Temizle();
                    break;
                default:
                    break;
            }
        }
        void yenile()
        {
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stok_bilgileri;
        }
        /// <summary>
        /// Clearing the picker items also drops the unit choice, so the next stock has to refill
        /// them before Ekle passes the unit check.
        /// </summary>
        void Temizle()
        {

            Entry_kodu.Text = "";

            Entry_Brm_Fiyat.Text = "";
            EntryStokAdi.Text = "";
            gelen_birim_degeri = "";
            PckrBirim.SelectedIndex = -1;
            PckrBirim.Items.Clear();
            Entry_Miktar.Text = "";
        }


        /// <summary>
        /// Scans a barcode through the platform IQrScanningService and looks it up on the server. A
        /// cancelled scan returns null and does nothing, and a scan failure shows the Okunmadı
        /// alert.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {

            try
            {
                string result = null;

                PckrBirim.Items.Clear();
                var veriler = await App.Database.VerileriGetirAsync();

                result = await DependencyService.Get<IQrScanningService>().ScanAsync();

                if (result != null)
                {
                    try
                    {

                        HttpClient client = new HttpClient();
                        client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                        string uri = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?" +
                            "code=" + Uri.EscapeDataString(result) + "&veriTabaniYolu=" + veriler.First().VeriTabaniYolu +
                            "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + veriler.First().KullanicAdi + "&sifre=" + veriler.First().Sifre + "";

                        var json = await client.GetStringAsync(uri);
                        // A null result or any exception in the lookup puts the raw scanned text
                        // into the code field and offers to create a new stock with that code.
                        var deger = JsonConvert.DeserializeObject<VeriModel>(json);
                        Entry_Miktar.Text = "";
                        if (deger != null)
                        {
                            Entry_Miktar.Text = "";
                            Entry_kodu.Text = deger.STOKKODU;
                            Entry_Brm_Fiyat.Text = string.Format("{0:N}", deger.FIYAT);
                            EntryStokAdi.Text = deger.STOKISMI;

                            vergi = deger.STOKPREKANDEVERGI;
                            string hicbiri = "";
                            // Only one unit is offered here, the first unit name or ADET when
                            // there is none; birimDegerleri is not filled on this path, so brm can
                            // only take the base-unit branch.
                            if (deger.STOKBIRIM1AD == "" || deger.STOKBIRIM1AD == null)
                            {
                                hicbiri = "ADET";
                                PckrBirim.Items.Add(hicbiri);
                                // Setting the index fires PckrBirim_SelectedIndexChanged, which
                                // fetches the unit price and overwrites the FIYAT value just
                                // shown.
                                PckrBirim.SelectedIndex = 0;
                            }
                            else
                            {
                                PckrBirim.Items.Add(deger.STOKBIRIM1AD);
                                PckrBirim.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            Entry_kodu.Text = result;
                            await StokEklemeKisim();
                        }

                    }
                    catch (Exception)
                    {
                        Entry_kodu.Text = result;
                        await StokEklemeKisim();

                    }
                    await App.Database.VerileriGetirStoklarAsync();
                    if (result == null)
                    {
                        Entry_kodu.Text = "";
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }
        }

        /// <summary>
        /// A cleared picker reports -1, which is ignored so that no price lookup runs for an empty
        /// unit.
        /// </summary>
        void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
        {
            int SelectedIndex = PckrBirim.SelectedIndex;
            if (SelectedIndex > -1)
            {
                gelen_birim_degeri = PckrBirim.Items[SelectedIndex];
                brim_adi = PckrBirim.Items[SelectedIndex];
                BirimFiyati();

            }
        }
        /// <summary>
        /// Asks the server for the price of the current code in the unit named by brim_adi and
        /// shows the returned JSON string as received. Any failure, including an empty response,
        /// shows the exception message and keeps the old price.
        /// </summary>
        private async void BirimFiyati()
        {
            try
            {
                var veriler = await App.Database.VerileriGetirAsync();
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                string uri = "http://mobil.example/api/DoraFonksiyon/BirimFiyatidnz/?" +
                    "code=" + Uri.EscapeDataString(Entry_kodu.Text) + "&birim=" + brim_adi + "&veriTabaniYolu=" + veriler.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi +
                    "&user=" + veriler.First().KullanicAdi + "&sifre=" + veriler.First().Sifre + "";
                var json = await client.GetStringAsync(uri);
                var deger = JsonConvert.DeserializeObject<string>(json);
                Entry_Brm_Fiyat.Text = deger.ToString();
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// Opens StokEkle1 with the current code only if the user answers EVET.
        /// </summary>
        public async Task StokEklemeKisim()
        {
            if (await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PushAsync(new StokEkleme.StokEkle1(Entry_kodu.Text));
            }
        }
        /// <summary>
        /// Only codes longer than 4 characters are looked up. As with a scan, a miss or any
        /// exception offers to create the stock instead, but the typed code stays in the field.
        /// </summary>
        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {
            try
            {
                PckrBirim.Items.Clear();
                var veriler = await App.Database.VerileriGetirAsync();

                if (Entry_kodu.Text.Length > 4)
                {
                    HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                    string uri = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?" +
                        "code=" + Uri.EscapeDataString(Entry_kodu.Text) + "&veriTabaniYolu=" + veriler.First().VeriTabaniYolu +
                        "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + veriler.First().KullanicAdi + "&sifre=" + veriler.First().Sifre + "";

                    var json = await client.GetStringAsync(uri);
                    var deger = JsonConvert.DeserializeObject<VeriModel>(json);
                    Entry_Miktar.Text = "";
                    if (deger != null)
                    {
                        Entry_Miktar.Text = "";
                        Entry_kodu.Text = deger.STOKKODU;
                        EntryStokAdi.Text = deger.STOKISMI;
                        Entry_Brm_Fiyat.Text = string.Format("{0:N}", deger.FIYAT);
                        // Besides the scan path, this also keeps the name in stok_ad.
                        stok_ad = deger.STOKISMI;
                        vergi = deger.STOKPREKANDEVERGI;
                        string hicbiri = "";
                        if (deger.STOKBIRIM1AD == "" || deger.STOKBIRIM1AD == null)
                        {
                            hicbiri = "ADET";
                            PckrBirim.Items.Add(hicbiri);
                            PckrBirim.SelectedIndex = 0;
                        }
                        else
                        {
                            PckrBirim.Items.Add(deger.STOKBIRIM1AD);
                            PckrBirim.SelectedIndex = 0;
                        }

                    }
                    else
                    {
                        await StokEklemeKisim();
                    }
                }
            }
            catch (Exception)
            {
                await StokEklemeKisim();
            }

        }

        /// <summary>
        /// Parsing the price first means a bad price throws before vergi is converted. The line tax
        /// is price × birim_miktar × rate / 100; for example, price 2.50, quantity 36 and rate 18
        /// give 16.2.
        /// </summary>
        private void Vergi_Top()
        {
            decimal _birimfiy = (decimal.Parse(Entry_Brm_Fiyat.Text));
            // vergi is the stock's VAT code (1-4): its rate applies to the line total. Turned into the rate once the price is read,
            // so that an Ekle refused for its price leaves the code for the next one.
            vergi = vergi == "1" ? "0" : vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : vergi;
            decimal _vergi = (decimal.Parse(vergi));
            // Uses birim_miktar, not the typed quantity, so the tax follows the unit conversion
            // done by brm.
            liste_satir_vergi = ((_birimfiy) * (decimal)birim_miktar * _vergi) / 100;
            toplamvergi = toplamvergi + liste_satir_vergi;
        }

        /// <summary>
        /// Any parse failure is swallowed, which leaves the previous line total and satir_toplami
        /// in place for the line about to be added. For example, price 2.50 and birim_miktar 36
        /// give 90, formatted with the current culture's number format.
        /// </summary>
        private void Tutar_toplam()
        {
            try
            {
                double birim_fiyati = 0;
                double miktar_degeri = 0;
                birim_fiyati = Convert.ToDouble(Entry_Brm_Fiyat.Text.Trim());
                miktar_degeri = Convert.ToDouble(Entry_Miktar.Text.Trim());
                liste_adet_tutar = birim_fiyati * birim_miktar;
                listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar; //Liste_stok_satırı tutarı
                satir_toplami = string.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);

            }
            catch { }
        }

        /// <summary>
        /// With the invariant culture and a dotted pattern, the result is split on dashes and
        /// reversed, so day.month.year becomes year-month-day.
        /// </summary>
        private void Tarih()
        {
            string dt = DateTime.Now.ToString("dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture).Split(' ')[0];
            string db = "";
            if (dt.Contains("/"))
            {
                db = dt.Replace("/", "-");
                string[] parcala = db.Split('-');
                if (parcala.Length == 2)
                {
                    trh = "18-07-2019";

                }
                else
                {
                    trh = "18-07-2019";

                }
            }
            else
            {
                db = dt.Replace(".", "-");
                string[] parcala = db.Split('-');
                trh = parcala[2] + "-" + parcala[1] + "-" + parcala[0];
            }



        }
        /// <summary>
        /// Fills the form from the first record in the local database, then asks the server for the
        /// stock's unit rows. All exceptions are swallowed, so a failed lookup leaves the picker
        /// empty and Ekle then refuses the line for lack of a unit.
        /// </summary>
        async void Gelen_Stok_Degerleri()
        {
            Liste_stoklar.ItemsSource = stok_bilgileri;
            try
            {
                PckrBirim.Items.Clear();
                birimDegerleri.Clear();
                var veriler = await App.Database.VerileriGetirAsync();


                var birimfiyat = (veriler.FirstOrDefault().BirimFiyati ?? "");
                Entry_kodu.Text = veriler.FirstOrDefault().StokKodu ?? "";
                Entry_Miktar.Text = "";
                if (birimfiyat == "")
                {
                    // The stored price is a string, so the N format leaves a non-empty value
                    // unchanged.
                    Entry_Brm_Fiyat.Text = "0,00";
                }
                else
                {
                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", (birimfiyat));
                }
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                string uri = "http://mobil.example/api/DoraFonksiyon/StokListesiBirimTipdnz/?" +
                    "code=" + Uri.EscapeDataString(Entry_kodu.Text) + "&veriTabaniYolu=" + veriler.First().VeriTabaniYolu +
                   "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + veriler.First().KullanicAdi + "&sifre=" + veriler.First().Sifre + "";

                var json = await client.GetStringAsync(uri);
                var deger = JsonConvert.DeserializeObject<List<VeriModel>>(json);
                if (deger != null)
                {

                    foreach (var item in deger)
                    {
                        birimDegerleri.Add(item);
                        // The first unit name is always added, and units 2 to 4 only when they are
                        // non-empty; brm reads picker indexes 1 to 3 as units 2 to 4.
                        PckrBirim.Items.Add(item.STOKBIRIM1AD);

                        if (item.STOKBIRIM2AD != "") { PckrBirim.Items.Add(item.STOKBIRIM2AD); }
                        if (item.STOKBIRIM3AD != "") { PckrBirim.Items.Add(item.STOKBIRIM3AD); }
                        if (item.STOKBIRIM4AD != "") { PckrBirim.Items.Add(item.STOKBIRIM4AD); }
                    }
                    PckrBirim.SelectedIndex = 0;
                }


                // Stores the tax code from the local record, which Vergi_Top later converts into a
                // rate.
                vergi = (veriler.First().Vergi).ToString();


                Entry_Miktar.Text = "";
                Liste_stoklar.ItemsSource = stok_bilgileri;
                stok_ad = veriler.FirstOrDefault().StokAdi ?? "";
                EntryStokAdi.Text = stok_ad;
            }
            catch { }

        }
        /// <summary>
        /// Clears the stock fields of the first stored record by reloading it by ID and saving it,
        /// so that a later Gelen_Stok_Degerleri finds no code, name or price.
        /// </summary>
        private async void VeritabaniTemizle()
        {

            var veriler = await App.Database.VerileriGetirAsync();

            var ayar = await App.Database.IDileGetirAsync(veriler.First().ID);

            ayar.StokAdi = "";
            ayar.StokKodu = "";
            ayar.Birim = "";
            ayar.BirimFiyati = "";
            await App.Database.KaydetAsync(ayar);

        }




    }

}
