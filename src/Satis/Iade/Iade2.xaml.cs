/*
 * Collects stock lines, each with a unit, quantity, price and VAT, into a static list and passes
 * that list to Iade3. A stock is found by a camera scan, by a typed code, or from the stock fields
 * saved in the local Ayar2 record, which Gelen_Stok_Degerleri reads when the page reappears after
 * Stoklar. Every lookup calls an HTTP API with connection values taken from that record. Btn_Ekle
 * runs brm, Tutar_toplam and Vergi_Top in that order to build a Siparis_Model. The VAT running
 * total lives in the static toplamvergi and shrinks when a line is deleted. After each add or
 * finish, the saved stock fields are blanked.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RenraZo.Modull;
using System.Diagnostics;
using RenraZo.QRServis;
using RenraZo.Ortak;
using RenraZo.StokEkleme;

namespace RenraZo.Satis.Iade
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Iade2 : ContentPage
    {
        /// <summary>
        /// Unit models from Gelen_Stok_Degerleri; brm reads the unit 2 to 4 coefficients from the
        /// first entry. The scan and code paths never fill it.
        /// </summary>
        public List<VeriModel> birimDegerleri = new List<VeriModel>();
        /// <summary>
        /// Coefficient of the chosen unit as text. It is "1" for the base unit and is copied,
        /// without its minus sign, into Siparis_Model.Birim.
        /// </summary>
        public string donenKatsayi = "1";
        public string stok_ad = "";
        public string gelen_birim_degeri = "";
        public string gelen_sayfa_adi = "";
        /// <summary>
        /// Signed quantity worked out by brm. Both Tutar_toplam and Vergi_Top multiply by it, so
        /// brm must run first.
        /// </summary>
        public double birim_miktar;
        /// <summary>
        /// Static, so the lines outlive this page instance and are shared with any new Iade2.
        /// Btn_Tamamla hands this same list to Iade3.
        /// </summary>
        public static ArrayList stok_bilgileri = new ArrayList();
        /// <summary>
        /// Line amount written by Tutar_toplam and copied into Siparis_Model.Tutar. Being static,
        /// it keeps the last value if a later parse fails.
        /// </summary>
        public static double liste_adet_tutar = 0;
        public double listedeki_satir_sayisi_toplam_tutar = 0;
        public string brim_adi = "";
        /// <summary>
        /// Holds the stock's VAT code until Vergi_Top replaces it with the matching percentage.
        /// </summary>
        public string vergi = "";
        public string satir_toplami = "";
        public string barkod_kod = "";
        /// <summary>
        /// Running VAT of all lines. Vergi_Top adds to it, and deleting a row subtracts that row's
        /// share.
        /// </summary>
        public static decimal?  toplamvergi = 0;
        public static decimal?  liste_satir_vergi = 0;
        public string trh = "";
        public static string Text_stok_degeri = "";
        /// <summary>
        /// gele_sayfa decides what OnAppearing does. "PlansizSatis2" starts with an empty form;
        /// anything else reloads the saved stock.
        /// </summary>
        public Iade2(string gele_sayfa)
        {
            InitializeComponent();
            Entry_kodu.Focus();
            gelen_sayfa_adi = gele_sayfa;

            Btn_Temizle.Clicked += Btn_Temizle_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
            Btn_Ekle.Clicked += Btn_Ekle_Clicked;
            Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Kontrol is async void and is not awaited, so the rest of OnAppearing runs while the
            // check is still in progress.
            Kontrol();
            Tarih();
            Entry_kodu.Focus();
            Liste_stoklar.ItemsSource = stok_bilgileri;
            // Btn_Stok_Sec clears gelen_sayfa_adi before it opens Stoklar, so on return this test
            // fails and the saved stock is loaded.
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
        /// Fetches the panel records for the stored login. If any record's OnlineKod differs from
        /// the local one, it shows a warning and kills the process. A failed request is not caught
        /// here.
        /// </summary>
        private async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            string genel_url = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi="
                 + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") + "&databaseAdi=sample_paneldb&user=sampleuser&sifre=" + Sifrele.DBTencrypt("<DB_PASSWORD>");

            var Result = await client.GetStringAsync(genel_url);

            var gelen = Result;
            List<YonetimPanel> Readers = JsonConvert.DeserializeObject<List<YonetimPanel>>(gelen);
            foreach (var item in Readers)
            {

                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();

                }
            }
        }
        /// <summary>
        /// VeritabaniTemizle is not awaited, so Iade3 is pushed while the saved stock fields are
        /// still being blanked.
        /// </summary>
        private void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {


            VeritabaniTemizle();
            Navigation.PushAsync(new Iade3(stok_bilgileri));
        }

        /// <summary>
        /// The checks run in a fixed order: stock code, then a numeric quantity, then a selected
        /// unit. Only the first failing check shows its alert.
        /// </summary>
        private async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
         
            if (Entry_kodu.Text == "")
            {
                await DisplayAlert("UYARI", "Lütfen Stok Seçiniz", "TAMAM");
            }
            else if (Entry_Miktar.Text == "" || !double.TryParse(Entry_Miktar.Text, out _))
            {
                await DisplayAlert("UYARI", "Lütfen Miktar Giriniz", "TAMAM");
            }
            else if (PckrBirim.SelectedIndex == -1)
            {
                await DisplayAlert("UYARI", "Birim Seçiniz", "TAMAM");
            }
            else
            {
                // Must come before Tutar_toplam and Vergi_Top, because both use the birim_miktar
                // set here.
                brm();

                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                Tutar_toplam();
                //==============
                try
                {
                    // Its decimal.Parse of the price is the step that can reject the entry.
                    // Returning here adds no line, though Tutar_toplam has already updated the
                    // amount fields.
                    Vergi_Top();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("UYARI", ex.Message, "TAMAM");
                    return;
                }
                //================
                Siparis_Model kys = new Siparis_Model();


                kys.StokAdi = EntryStokAdi.Text;
                kys.StokKodu = Entry_kodu.Text;
                kys.BirimFiyati = Entry_Brm_Fiyat.Text;
                kys.VergiOrani = vergi;
                // Warehouse is always "1"; the customer code and user name come from the stored
                // settings record.
                kys.DepoNumarasi = "1";
                kys.MusteriKod = liste.First().CariKodu;
                kys.BirimAdi = brim_adi;
                kys.KayitTarihi = trh;
                kys.Tarih = trh;
                // A negative coefficient loses its sign here. For example "-12" becomes " 12",
                // then "12".
                kys.Birim = donenKatsayi.Replace('-', ' ').TrimStart();
                kys.Miktar = (birim_miktar).ToString();
                kys.KullaniciAdi = liste.First().CariAdi;
                kys.Tutar = liste_adet_tutar;
                kys.listedeki_satir_sayisi_toplam_tutar = satir_toplami;
                stok_bilgileri.Add(kys);

                // The rebind, form reset and clearing of the stored stock fields leave the page
                // ready for the next entry.
                yenile();
                Temizle();
                VeritabaniTemizle();
                Entry_kodu.Focus();






            }
        }
        /// <summary>
        /// Maps the picker index to a quantity: index 0 uses the amount as typed, and indexes 1 to
        /// 3 multiply it by the negated unit 2, 3 or 4 coefficient. For example, 2 with a
        /// coefficient of 12 gives -24. Indexes 1 to 3 exist only when Gelen_Stok_Degerleri filled
        /// the picker, because the scan and code paths add a single item.
        /// </summary>
        private void brm()
        {
            int secilen_brm_index = PckrBirim.SelectedIndex;

            if (secilen_brm_index == 0)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text);
                donenKatsayi = "1";
            }
            if (secilen_brm_index == 1)
            {
                birim_miktar = double.Parse((Entry_Miktar.Text)) * (-birimDegerleri.First().STOKBIRIM2KATSAYI);
                donenKatsayi = (birimDegerleri.First().STOKBIRIM2KATSAYI).ToString();
                // Indexes 1 to 3 store the first picker item as the unit name, not the selected
                // one.
                brim_adi = PckrBirim.Items[0];
            }
            if (secilen_brm_index == 2)
            {
                birim_miktar = double.Parse((Entry_Miktar.Text)) * (-birimDegerleri.First().STOKBIRIM3KATSAYI);
                donenKatsayi = (birimDegerleri.First().STOKBIRIM3KATSAYI).ToString();
                brim_adi = PckrBirim.Items[0];
            }
            if (secilen_brm_index == 3)
            {
                birim_miktar = double.Parse((Entry_Miktar.Text)) * (-birimDegerleri.First().STOKBIRIM4KATSAYI);
                donenKatsayi = (birimDegerleri.First().STOKBIRIM4KATSAYI).ToString();
                brim_adi = PckrBirim.Items[0];
            }
        }
        private void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            // Makes OnAppearing take the reload path when Stoklar is closed.
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Ortak.Stoklar(Entry_kodu.Text));
        }
        private void Btn_Temizle_Clicked(object sender, EventArgs e)
        {
            VeritabaniTemizle();
            Temizle();
        }
        /// <summary>
        /// Rows are deleted only when "Sil" is chosen; "Silme" and "Kapat" leave the list
        /// unchanged.
        /// </summary>
        private async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {


            if (await DisplayActionSheet("Detaylar", "Kapat", null, new[] { "Silme", "Sil" }) == "Sil")
            {


                // The row's position in the templated list is used as the index into
                // stok_bilgileri, because the list is bound to that ArrayList.
                var index = Liste_stoklar.TemplatedItems.GetGlobalIndexOfItem(e.Item);
                Siparis_Model secilen = e.Item as Siparis_Model;
                //=========
                double tutar = secilen.Tutar;
                // Removes this row's VAT from the total, Tutar × rate / 100. For example, 200 at
                // rate 18 gives 36. VergiOrani holds the rate saved when the line was added.
                decimal satir_vergi = decimal.Parse(tutar.ToString())  * (decimal.Parse(secilen.VergiOrani) / 100);
                toplamvergi = toplamvergi - satir_vergi;
                //============

                stok_bilgileri.RemoveAt(index);
                yenile();
                Temizle();



            }
        }
        /// <summary>
        /// Resets the form fields and the picker, and leaves stok_bilgileri and toplamvergi as they
        /// are.
        /// </summary>
        private void Temizle()
        {
            Entry_kodu.Text = "";
            Entry_Brm_Fiyat.Text = "";
            EntryStokAdi.Text = "";
            gelen_birim_degeri = "";

            // The index is set to -1 before the items are cleared, and
            // PckrBirim_SelectedIndexChanged ignores -1, so no price request is made.
            PckrBirim.SelectedIndex = -1;
            PckrBirim.Items.Clear();

            Entry_Miktar.Text = "";
            Entry_kodu.Focus();
        }
        //==============================================
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                PckrBirim.Items.Clear();

                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
 

                // Returns the scanned text, or null when nothing was read. A scanner failure falls
                // through to the outer catch and shows the "Okunmadı" alert.
                var result = await DependencyService.Get<IQrScanningService>().ScanAsync();
                
                if (result != null)
                {
                    try
                    {
                        HttpClient client = new HttpClient();
                        client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        string genel_url = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code="
                             + Uri.EscapeDataString(result) + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;

                        var Result = await client.GetStringAsync(genel_url);
                        var gelen = Result;

                        // A null result means the code is unknown, and so does an exception here.
                        // Both cases put the raw scan into the code field and offer to add a new
                        // stock.
                        VeriModel stok = JsonConvert.DeserializeObject<VeriModel>(gelen);
                        Entry_Miktar.Text = "";

                        if (stok != null)
                        {
                            Entry_Miktar.Text = "";
                            // The scan path shows STOKKODU, whereas Entry_kodu_Completed shows
                            // STOKBARKODNO.
                            Entry_kodu.Text = stok.STOKKODU;
                            Entry_Brm_Fiyat.Text = string.Format("{0:N}", stok.FIYAT);
                            EntryStokAdi.Text = stok.STOKISMI;
                            vergi = stok.STOKPREKANDEVERGI;
                            string bos = "";
                            // Only the base unit is offered, named "ADET" when the stock has no
                            // unit 1 name, so brm's coefficient indexes cannot be selected.
                            if (stok.STOKBIRIM1AD == "" || stok.STOKBIRIM1AD == null)
                            {
                                bos = "ADET";
                                PckrBirim.Items.Add(bos);
                                PckrBirim.SelectedIndex = 0;
                            }
                            else
                            {
                                PckrBirim.Items.Add(stok.STOKBIRIM1AD);
                                PckrBirim.SelectedIndex = 0;
                            }


                        }
                        else
                        {
                            Entry_kodu.Text = result;
                            await StokEklemeKisim();
                        }

                    }
                    catch (Exception ex)
                    {

                        Entry_kodu.Text = result;

                        await StokEklemeKisim();


                    }

                    // The returned stock list is not used here.
                    await App.Database.VerileriGetirStoklarAsync();
                    if (result == null)
                    {
                        Entry_kodu.Text = "";

                    }

                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }

        }
        /// <summary>
        /// On a real selection, stores the unit name and asks the server for that unit's price,
        /// which replaces the price shown.
        /// </summary>
        private void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
        {
            int secilen_deger_degeri = PckrBirim.SelectedIndex;
            if(secilen_deger_degeri> -1)
            {
                gelen_birim_degeri = PckrBirim.Items[secilen_deger_degeri];

                brim_adi = PckrBirim.Items[secilen_deger_degeri];
                BirimFiyati();


            }

        }
        private async void BirimFiyati()
        {
            try
            {
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // The server returns a JSON string, which is written into the price field as is.
                // Any error, including a failed request, is shown as an alert.
                string genel_url = "http://mobil.example/api/DoraFonksiyon/BirimFiyatidnz/?code="
                     + Uri.EscapeDataString(Entry_kodu.Text ?? "") + "&birim=" + brim_adi + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre; ;
                var Result = await client.GetStringAsync(genel_url);
                var gelen = Result;
                String birimFyt = JsonConvert.DeserializeObject<string>(gelen);
                Entry_Brm_Fiyat.Text = birimFyt.ToString();
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
        /// <summary>
        /// Offers to create a stock for the current code. On "EVET" it opens StokEkle1 with that
        /// code and waits for the push to finish.
        /// </summary>
        public async System.Threading.Tasks.Task StokEklemeKisim()
        {


            if (await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PushAsync(new StokEkle1(Entry_kodu.Text));
            }

        }
        /// <summary>
        /// Looks up the typed code the same way as a scan. A missing stock and any error, even a
        /// network one, both lead to the add-stock prompt.
        /// </summary>
        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {
            try
            {
                PckrBirim.Items.Clear();

                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
              


                 HttpClient client = new HttpClient();

                    
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    string genel_url = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code="
                         + Uri.EscapeDataString(Entry_kodu.Text) + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;


                    var Result = await client.GetStringAsync(genel_url);
                    var gelen = Result;

                    VeriModel stok = JsonConvert.DeserializeObject<VeriModel>(gelen);
                    Entry_Miktar.Text = "";

                    if (stok != null)
                    {
                        Entry_Miktar.Text = "";
                        Entry_kodu.Text = stok.STOKBARKODNO;
                        EntryStokAdi.Text = stok.STOKISMI;
                        Entry_Brm_Fiyat.Text = string.Format("{0:N}", stok.FIYAT);
                        stok_ad = stok.STOKISMI;
                        vergi = stok.STOKPREKANDEVERGI;
                        string bos = "";

                        if (stok.STOKBIRIM1AD == "" || stok.STOKBIRIM1AD == null)
                        {
                            bos = "ADET";
                            PckrBirim.Items.Add(bos);
                            PckrBirim.SelectedIndex = 0;
                        }
                        else
                        {
                            PckrBirim.Items.Add(stok.STOKBIRIM1AD);
                            PckrBirim.SelectedIndex = 0;
                        }
                                                           

                       
                    }
                    else
                    {
                        await StokEklemeKisim();
                    }


                }

             catch (Exception ex)
            {
                await StokEklemeKisim();
            }


        }
        //=============================== Stok Fonksiyonları =================================================

        private void yenile()
        {
            // ArrayList sends no change notifications. Setting null first makes rebinding the same
            // instance show the added or removed rows.
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stok_bilgileri;
        }
       
        //==============================================
        private void Vergi_Top()
        {

            // Parsed before vergi is mapped, so an exception here leaves the code untouched.
            decimal fiyat = decimal.Parse(Entry_Brm_Fiyat.Text);
            // vergi is the stock's VAT code (1-4): its rate applies to the line total. Turned into the rate once the price is read,
            // so that an Ekle refused for its price leaves the code for the next one.
            vergi = vergi == "1" ? "0" : vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : vergi;
            // Line VAT is price × quantity × rate / 100. For example, 10.00 × 3 × 18 / 100 = 5.40,
            // which is then added to toplamvergi. A negative birim_miktar gives a negative amount.
            liste_satir_vergi =  fiyat * (decimal)birim_miktar * decimal.Parse(vergi.ToString())  / 100;


            toplamvergi +=  liste_satir_vergi ;
        }
        private void Tutar_toplam()
        {
            try
            {
                // Any parse failure is swallowed, and the previous amount values remain.
                var liste_birim_fyata = Convert.ToDouble((Entry_Brm_Fiyat.Text).Trim());
                var liste_mktr = Convert.ToDouble((Entry_Miktar.Text).Trim());

                // Amount is price × signed quantity. For example, 12.50 × 4 = 50, formatted with N
                // as two decimals in the current culture.
                liste_adet_tutar = liste_birim_fyata * birim_miktar;
                listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar;
                satir_toplami = string.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);
            }
            catch
            {
            }


        }
        //==============================================
        private void Tarih()
        {
                    // The invariant culture keeps the literal dots, so bugun is dd.MM.yyyy.
                    string bugun = DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture).Split(' ')[0];

                    string tarih_metni = "";

                    if (bugun.Contains("/"))
                    {
                        tarih_metni = bugun.Replace("/", "-");

                    tarih_metni.Split('-');

                    trh = "18-07-2019";
            }
                    else
                    {
                        // Dots become dashes and the parts are reversed, so dd.MM.yyyy is stored
                        // as yyyy-MM-dd in trh.
                        tarih_metni = bugun.Replace(".", "-");

                        string[] tarih = tarih_metni.Split('-');
                        trh = tarih[2] + '-' + tarih[1] + '-' + tarih[0];
            }
           
        }
        //==============================================================================================
        private async void VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            var ayar = await App.Database.IDileGetirAsync(liste.First().ID);
            ayar.StokAdi = "";
            ayar.StokKodu = "";
            ayar.Birim = "";
            ayar.BirimFiyati = "";
            await App.Database.KaydetAsync(ayar);
        }
        /// <summary>
        /// Rebuilds the form from the settings record: code, price, VAT and name. The unit list
        /// comes from the server and is kept in birimDegerleri for brm. Any failure is swallowed
        /// and leaves the form partly filled.
        /// </summary>
        private async void Gelen_Stok_Degerleri()
        {
            Liste_stoklar.ItemsSource = stok_bilgileri;
            try
            {
                PckrBirim.Items.Clear();
                birimDegerleri.Clear();
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();

                var birim_deg = liste.FirstOrDefault().BirimFiyati ?? "";

                Entry_kodu.Text = liste.FirstOrDefault().StokKodu ?? "";
                Entry_Miktar.Text = "";

                if (birim_deg == "")
                {
                    Entry_Brm_Fiyat.Text = "0,00";
                }
                else
                {
                    // birim_deg is a string, so the N format leaves it unchanged.
                    Entry_Brm_Fiyat.Text = string.Format("{0:N}", birim_deg);
                }


                HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    string genel_url = "http://mobil.example/api/DoraFonksiyon/StokListesiBirimTipdnz/?code="
                         + Uri.EscapeDataString(Entry_kodu.Text) + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;

                    var Result = await client.GetStringAsync(genel_url);
                    var gelen = Result;

                    List<VeriModel> birimler = JsonConvert.DeserializeObject<List<VeriModel>>(gelen);
                    if (birimler != null)
                    {
                        foreach (var z in birimler)
                        {
                            birimDegerleri.Add(z);
                            // Unit 1 is always added; units 2 to 4 are added only when their names
                            // are not empty. Picker order therefore follows the unit numbers that
                            // brm relies on.
                            PckrBirim.Items.Add(z.STOKBIRIM1AD);
                            if (z.STOKBIRIM2AD != "") PckrBirim.Items.Add(z.STOKBIRIM2AD);
                            if (z.STOKBIRIM3AD != "") PckrBirim.Items.Add(z.STOKBIRIM3AD);
                            if (z.STOKBIRIM4AD != "") PckrBirim.Items.Add(z.STOKBIRIM4AD);
                        }
                        // Set to 0 only when a unit list came back; otherwise the picker stays
                        // empty and Ekle asks for a unit.
                        PckrBirim.SelectedIndex = 0;

                    }

                //==============================================================
                vergi = liste.First().Vergi.ToString();


                //===========================

                Entry_Miktar.Text = "";
                Liste_stoklar.ItemsSource = stok_bilgileri;
                
                stok_ad = liste.FirstOrDefault().StokAdi ?? "";
                EntryStokAdi.Text = stok_ad;

            }
            catch
            {
            }




        }

    }

}
