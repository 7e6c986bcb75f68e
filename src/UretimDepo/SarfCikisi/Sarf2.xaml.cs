/*
 * Runs a Xamarin.Forms page that builds a list of stock lines and posts them to a web API as
 * consumption movements. A stock is chosen by typing a code, scanning a barcode or opening the
 * stock list page. Each lookup fills the code, name, price, tax code and unit picker, and changing
 * the unit fetches that unit's price. The add button converts the quantity through brm, works out
 * the amount and tax, and appends a Siparis_Model to eklenenler, which feeds Liste_stoklar.
 * Completing sends one request for each pair of header entry and line, then blanks the saved
 * settings row through VeritabaniTemizle and returns to the root page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenraZo.Modull;
using RenraZo.QRServis;
using RenraZo.StokEkleme;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Newtonsoft.Json;
using RenraZo.Ortak;
using SQLite;
using System.Net.Http;

namespace RenraZo.UretimDepo.SarfCikisi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sarf2 : ContentPage
    {
        /// <summary>
        /// Unit rows from the unit-type lookup. brm reads the coefficients of the first entry, so
        /// this list must be filled before a unit other than the first is chosen.
        /// </summary>
        public List<VeriModel> birimDegerleri = new List<VeriModel>();
        /// <summary>
        /// Set by brm to the entered quantity for the first unit, or to the chosen unit's
        /// coefficient for the others.
        /// </summary>
        public string donenKatsayi = "1";
        /// <summary>
        /// Static, so the amount of the last added line is shared by every instance of the page.
        /// Tutar_toplam sets it and it is copied into Siparis_Model.Tutar.
        /// </summary>
        public static double liste_adet_tutar = 0;
        public double listedeki_satir_sayisi_toplam_tutar;
        /// <summary>
        /// Running tax total, static like the amount above. Vergi_Top adds to it and the delete
        /// handler subtracts from it.
        /// </summary>
        public static decimal? toplamvergi = 0;
        public static decimal? liste_satir_vergi = 0;
        public string stok_ad = "";
        public string gelen_birim_degeri = "";
        public string gelen_sayfa_adi = "";
        public string brim_adi = "";
        public string stk_barcode_stok_adi = "";
        /// <summary>
        /// Holds the tax code from the stock lookup until Vergi_Top replaces it with the percentage
        /// that code maps to.
        /// </summary>
        public string vergi = "";
        public string satir_toplami = "";
        public string barkod_kod = "";
        public static string Text_stok_degeri = "";
        /// <summary>
        /// Header entries passed in by the caller. Tamamla enumerates them as SprModell, so an
        /// element of any other type makes that cast throw.
        /// </summary>
        public ArrayList stok_bilgileri = new ArrayList();
        /// <summary>
        /// Added lines, stored as Siparis_Model. ArrayList raises no change notifications, which is
        /// why yenile rebinds the list view after each change.
        /// </summary>
        public ArrayList eklenenler = new ArrayList();
        /// <summary>
        /// Quantity after unit conversion by brm. Tutar_toplam multiplies the price by this value,
        /// not by the raw entry text.
        /// </summary>
        public double birim_miktar;
        public string trh ="";
        /// <summary>
        /// Clears the form before the caller's list and page name are stored. Handlers are wired
        /// here, while loading the data waits for OnAppearing.
        /// </summary>
        public Sarf2(ArrayList lst, string ad)
        {
            InitializeComponent();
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

        private async void Btn_Cikis_Clicked(object sender, EventArgs e)
        {
            await BackButtonPressed();
        }
        private void Btn_temizle_Clicked(object sender, EventArgs e)
        {
            Temizle();
        }

        //*****************************************Sayfa Geçişlerinde Kullanıcı Girişi Kontrolü***********************************//
        private async void Kontrol()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
            var url = "http://mobil.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi="
            + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre)+"&veriTabaniYolu="+ Sifrele.DBTencrypt("203.0.113.10") +"&databaseAdi=DB_NAME"+"&user=DB_USER"+"&sifre="+Sifrele.DBTencrypt("DB_PASSWORD");
            var result = await client.GetStringAsync(url);
            List<YonetimPanel> test = JsonConvert.DeserializeObject<List<YonetimPanel>>(result);
            // Any returned record whose OnlineKod differs from the locally saved one means another
            // device has logged in to the account, so the process is killed after the alert is
            // closed.
            foreach (var item in test)
            {
                if (item.OnlineKod != liste.First().OnlineKod)
                {
                    await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// Runs on every appearance, including returns from pages pushed from here, so the form is
        /// reloaded from the saved settings row each time. Kontrol is not awaited and runs
        /// alongside the loading.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Kontrol();
            
                Entry_kodu.Focus();
                Tarih();         
                // The picker is emptied before Gelen_Stok_Degerleri refills it with the units of
                // the saved stock code.
                PckrBirim.Items.Clear();
                Gelen_Stok_Degerleri();
            
        }
        public async Task BackButtonPressed()
        {
            // Only after confirmation are the selection fields in the settings row blanked and the
            // navigation stack popped to the root.
            if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
            {
                VeritabaniTemizle();
                await Navigation.PopToRootAsync();
            }
        }
        //******************************************Kayıt Tamamla*******************************************//
        private async void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {
            try
            {
               
                // Disabled at once so repeated taps cannot post the lines twice. Every exit path
                // below enables it again.
                Btn_Tamamla.IsEnabled = false;
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();

                // An empty line list stops here with a warning and sends nothing.
                if (eklenenler.Count == 0)
                {
                    await this.DisplayAlert("Uyarı", "Ürün Ekleyiniz.", "TAMAM");
                    Btn_Tamamla.IsEnabled = true;
                    return;
                }
                string fat_uuid = "";
                // One request is sent per pair of header entry and added line. For example, two
                // header entries and three lines post six movements, each with the header's
                // series, sequence, document number and date and the line's code, quantity and
                // formatted total.
                foreach (SprModell item in stok_bilgileri)
                {
                    foreach (Siparis_Model satir in eklenenler)
                    {

                        UserDialogs.Instance.ShowLoading("Sarf Çıkışı Yapılıyor...", MaskType.Clear);
                        string sequence = item.EvrakSira.ToString();
                        HttpClient client = new HttpClient();
                        client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        string jsonSonuc = "";
                        // The warehouse id from settings is sent as both the entry and the exit
                        // depot. Connection values come from the saved settings row and
                        // MainPage.veritabaniAdi.
                        var url = "http://mobil.example/api/DoraFonksiyon/StokHareketKaydet/?&DBCno=" + "0" + "&StokKod=" + satir.StokKodu + "&Evraktip=" +
                        "0" + "&Miktar=" + satir.Miktar + "&NormalIade=" + "0" + "&EvrakNoSeri=" + item.EvrakSeri + "&EvrakNoSira=" +
                        item.EvrakSira + "&Cins=" + "5" + "&Tip=" + "1" + "&CariKodu=" + "" + "&BelgeNo=" + item.BelgeNo +
                        "&OdemeOP=" + "0" + "&DepoNo=" + "1" + "&SrmMerkezi=" + "" + "&Tarih=" + item.Tarih + "&GirisDepoId=" + liste.First().depoID + "&CikisDepoId=" + liste.First().depoID + "&Tutar=" + satir.listedeki_satir_sayisi_toplam_tutar + "&HareketGuid=" + jsonSonuc + "&sth_evraknoSira=" + sequence + "&fat_uuid=" + fat_uuid +
                                                          "&veriTabaniYolu="+liste.First().VeriTabaniYolu+"&databaseAdi="+MainPage.veritabaniAdi+"&user="+liste.First().KullanicAdi+"&sifre="+liste.First().Sifre;

                        // The response body is not inspected. Only an exception, such as the one
                        // GetStringAsync throws on a non-success status, moves control to the
                        // catch.
                        jsonSonuc = await client.GetStringAsync(url);

                    }
                }

                await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");

                // The lists are cleared only after every request has returned.
                stok_bilgileri.Clear();
                eklenenler.Clear();
                
                VeritabaniTemizle();
                Btn_Tamamla.IsEnabled = true;
                UserDialogs.Instance.HideLoading();
                await Navigation.PopToRootAsync();

            }
            catch (Exception)
            {
                // Restores the button and hides the loader. eklenenler and stok_bilgileri are left
                // as they were.
                Btn_Tamamla.IsEnabled = true;
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Uyarı", "Kayıt İşlemi Başarısız!", "TAMAM");

            }


        }

        //*******************************************Ekle******************************************************//
        private async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {
            // Checks run in the order code, quantity, unit, and each one stops at the first
            // missing value.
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
            // The order matters: brm sets birim_miktar, Tutar_toplam uses it for the amount, and
            // Vergi_Top turns vergi into a percentage before it is stored in VergiOrani. For
            // example, price 12.5 and quantity 4 on the first unit give birim_miktar 4 and amount
            // 50, shown through {0:N}.
            brm();
            Tutar_toplam();
            Vergi_Top();
            Siparis_Model model = new Siparis_Model();
            model.StokAdi = EntryStokAdi.Text;
            model.StokKodu = Entry_kodu.Text;
            model.BirimFiyati = Entry_Brm_Fiyat.Text;
            model.Miktar = birim_miktar.ToString();
            model.Tutar = liste_adet_tutar;
            model.VergiOrani = vergi;
            model.BirimAdi = brim_adi;
            model.listedeki_satir_sayisi_toplam_tutar = satir_toplami;
            // After the add, the list is rebound and the form cleared. Temizle also empties the
            // picker, so the next stock must be looked up again.
            eklenenler.Add(model);
            yenile();
            Temizle();
            Entry_kodu.Focus();
        }
        //*******************************************Stok Sec******************************************************//
        private void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            // Clears the page name, then pushes the stock list page with the typed code as its
            // starting value. The push is not awaited.
            gelen_sayfa_adi = "";
            Navigation.PushAsync(new Ortak.Stoklar(Entry_kodu.Text));
        }
        //********************************************Listelerde tıklanan veriyi silme *********************************//
        private async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only "Sil" deletes. "Silme" and "Kapat" close the sheet without any change.
            string action = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme", "Sil");
            if (action == "Sil")
            {
                // The position taken from the list view's templated items is used to remove the
                // entry from eklenenler. This relies on ItemsSource being that same list in the
                // same order.
                int nereden = Liste_stoklar.TemplatedItems.GetGlobalIndexOfItem(e.Item);
                Siparis_Model deger = e.Item as Siparis_Model;

                double tutar = deger.Tutar;
                // Takes the line's tax back out as amount times VergiOrani / 100. For example,
                // amount 50 at rate 18 subtracts 9 from toplamvergi.
                decimal satir_vergisi = decimal.Parse(tutar.ToString()) * (decimal.Parse(deger.VergiOrani ?? "") / 100);
                toplamvergi -= satir_vergisi;
                eklenenler.RemoveAt(nereden);
                yenile();
                Temizle();
            }
        }
        //*******************************************Temizle******************************************************//
        private void Temizle()
        {
            // Resets only the entry fields and the picker. eklenenler and the totals are kept.
            Entry_kodu.Text = "";
            Entry_Brm_Fiyat.Text = "";
            gelen_birim_degeri = "";
            PckrBirim.SelectedIndex = -1;
            PckrBirim.Items.Clear();
            Entry_Miktar.Text = "";
            EntryStokAdi.Text = "";
            Entry_kodu.Focus();
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                PckrBirim.Items.Clear();
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                string result = await DependencyService.Get<IQrScanningService>().ScanAsync();

                // A null scan result skips the lookup and leaves the form as it is.
                if (result != null)
                {
                    try
                    {
                        HttpClient request = new HttpClient();
                        request.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                        var uri = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + result+"&veriTabaniYolu="+liste.First().VeriTabaniYolu+"&databaseAdi="+MainPage.veritabaniAdi+"&user="+liste.First().KullanicAdi+"&sifre="+liste.First().Sifre;
                        var content = await request.GetStringAsync(uri);
                        var model = JsonConvert.DeserializeObject<VeriModel>(content);
                        Entry_Miktar.Text = "";
                        if (model != null)
                        {
                            Entry_Miktar.Text = "";
                            Entry_kodu.Text = (model.STOKKODU);
                            EntryStokAdi.Text = (model.STOKISMI);
                            // Shows the list price from the lookup. Setting SelectedIndex to 0
                            // below raises PckrBirim_SelectedIndexChanged, whose BirimFiyati call
                            // replaces this with the price for that unit.
                            Entry_Brm_Fiyat.Text = string.Format("{0:N}", (model.FIYAT));
                            stok_ad = model.STOKISMI;
                            stk_barcode_stok_adi = model.STOKISMI;
                            vergi = model.STOKPREKANDEVERGI;
                            // Only one unit is offered on this path: STOKBIRIM1AD, or "ADET" when
                            // that name is empty or null.
                            if (model.STOKBIRIM1AD == "" || model.STOKBIRIM1AD == null)
                            {
                                string veri = "ADET";
                                PckrBirim.Items.Add(veri);
                                PckrBirim.SelectedIndex = 0;
                            }
                            else
                            {
                                PckrBirim.Items.Add(model.STOKBIRIM1AD);
                                PckrBirim.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            // When the code is unknown or the lookup fails, the scanned text stays
                            // in the code entry and the user is offered a new stock with that
                            // code.
                            Entry_kodu.Text = (result);
                            await StokEklemeKisim();
                        }

                    }
                    catch(Exception)
                    {
                        Entry_kodu.Text = (result);
                        await StokEklemeKisim();
                    }
                    await App.Database.VerileriGetirStoklarAsync();

                    if (result == null)
                    {
                        Entry_kodu.Text = "";
                        return;
                    }
                }
            }
            catch(Exception)
            {
                // The outer catch covers failures of the scanner service or of reading the
                // settings row.
                await this.DisplayAlert("Barkod", "Okunmadı", "TAMAM");
            }

        }
        //*****************************Birime uygun hesaplama*****************************************//
        private void brm()
        {
            // Index 0 uses the entered quantity as it is. Indexes 1 to 3 scale it by the
            // coefficient of units 2 to 4 from the first birimDegerleri entry. double.Parse throws
            // on non-numeric text, and the add handler has no catch around this call.
            var secilen_index = PckrBirim.SelectedIndex;
            if (secilen_index == 0)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text);
                donenKatsayi = birim_miktar.ToString();
            }

            if (secilen_index == 1)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text) * -birimDegerleri.First().STOKBIRIM2KATSAYI;
                donenKatsayi = birimDegerleri.First().STOKBIRIM2KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }

            if (secilen_index == 2)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text) * -birimDegerleri.First().STOKBIRIM3KATSAYI;
                donenKatsayi = birimDegerleri.First().STOKBIRIM3KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }

            if (secilen_index == 3)
            {
                birim_miktar = double.Parse(Entry_Miktar.Text) * -birimDegerleri.First().STOKBIRIM4KATSAYI;
                donenKatsayi = birimDegerleri.First().STOKBIRIM4KATSAYI.ToString();
                brim_adi = PckrBirim.Items[0];
            }

        }
        //*******************************************Stok Ekleme Sorma***************************************//
        public async Task StokEklemeKisim()
        {
            // On "EVET" the stock creation page is pushed with the current code. Returning from it
            // runs OnAppearing again.
            if (await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR"))
            {
                await Navigation.PushAsync(new StokEkle1(Entry_kodu.Text));
            }
        }
        //****************************************Birim Değiştiğinde Stok Fiyat İşlemi******************************//
        private void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1, as after clearing the picker, is ignored. Any real selection stores
            // the unit name and fetches its price.
            var deger = PckrBirim.SelectedIndex;
            if (deger > -1)
            {
                gelen_birim_degeri = PckrBirim.Items[deger];
                brim_adi = PckrBirim.Items[deger];
                BirimFiyati();
            }
        }
        //***********************************************Birim Changed vs Bunda Fiyat Kısmı*************************//
        private async void BirimFiyati()
        {
            try
            {
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                HttpClient request = new HttpClient();
                request.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                // Asks for the price of this code in the chosen unit. The body is parsed as a JSON
                // string, and any error is shown to the user as its message.
                var uri = "http://mobil.example/api/DoraFonksiyon/BirimFiyatidnz/?code=" + Entry_kodu.Text + "&birim="
                + brim_adi+"&veriTabaniYolu="+liste.First().VeriTabaniYolu+"&databaseAdi="+MainPage.veritabaniAdi+"&user="+liste.First().KullanicAdi+"&sifre="+liste.First().Sifre;
                var content = await request.GetStringAsync(uri);
                var birimFiyati = JsonConvert.DeserializeObject<string>(content);
                Entry_Brm_Fiyat.Text = birimFiyati.ToString();
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }

        private async void Entry_kodu_Completed(object sender, EventArgs e)
        {

            try
            {
                PckrBirim.Items.Clear();
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                // Codes of four characters or fewer are ignored without a message; only the picker
                // has been cleared.
                if (Entry_kodu.Text.Length > 4)
                {
                    HttpClient request = new HttpClient();
                    request.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    var uri = "http://mobil.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Entry_kodu.Text+"&veriTabaniYolu="+liste.First().VeriTabaniYolu+"&databaseAdi="+MainPage.veritabaniAdi+"&user="+liste.First().KullanicAdi+"&sifre="+liste.First().Sifre;
                    var content = await request.GetStringAsync(uri);
                    var model = JsonConvert.DeserializeObject<VeriModel>(content);
                    Entry_Miktar.Text = "";
                    if (model != null)
                    {
                        Entry_Miktar.Text = "";
                        Entry_kodu.Text = (model.STOKKODU);
                        EntryStokAdi.Text = (model.STOKISMI);
                        Entry_Brm_Fiyat.Text = string.Format("{0:N}", (model.FIYAT));
                        stok_ad = model.STOKISMI;
                        vergi = model.STOKPREKANDEVERGI;
                        if (model.STOKBIRIM1AD == "" || model.STOKBIRIM1AD == null)
                        {
                            string veri = "ADET";
                            PckrBirim.Items.Add(veri);
                            PckrBirim.SelectedIndex = 0;
                            return;
                        }
                        PckrBirim.Items.Add(model.STOKBIRIM1AD);
                        PckrBirim.SelectedIndex = 0;
                    }
                    else
                    {
                        // A null model offers stock creation and leaves the typed code in place.
                        await StokEklemeKisim();
                    }

                }

            }
            catch (Exception)
            {
                // Any error, a network failure included, also ends in the offer to create the
                // stock.
                await this.StokEklemeKisim();
            }
        }
        /// <summary>
        /// Setting null first forces the ListView to read the ArrayList again, since the list
        /// itself sends no change events.
        /// </summary>
        private void yenile()
        {
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = eklenenler;
        }

        private void Vergi_Top()
        {
            // Maps the tax code to a percentage: "1" to 0, "2" to 1, "3" to 8, "4" to 18, and any
            // other value to 26.
            vergi = vergi == "1" ? "0" : vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : "26";

            // Tax is taken from the unit price. For example, price 100 with code "4" gives 100 *
            // 18 / 100 = 18, which is added to the running total.
            double birim_fiyat = double.Parse(Entry_Brm_Fiyat.Text);
            double vergi_orani = double.Parse(vergi);
            double satir_vergisi = (birim_fiyat * vergi_orani) / 100;
            liste_satir_vergi = decimal.Parse(satir_vergisi.ToString());
            toplamvergi = toplamvergi + liste_satir_vergi;

        }

        private void Tutar_toplam()
        {
            try
            {
                // A parse failure is swallowed, so the previous amount and satir_toplami remain
                // and are copied into the new line.
                var fiyat_degeri = Convert.ToDouble(Entry_Brm_Fiyat.Text.Trim());
                var miktar = Convert.ToDouble(Entry_Miktar.Text.Trim());
                liste_adet_tutar = fiyat_degeri * birim_miktar;
                listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar;
                satir_toplami = string.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);
            }
            catch
            { }
        }

        private void Tarih()
        {
            // Keeps the date part of the short date string. The branch is chosen by the separator
            // the current culture uses.
            string bugun = DateTime.Now.ToShortDateString().Split(' ')[0];
            string tireli = "";
            if (bugun.Contains("/"))
            {
                tireli = bugun.Replace('/', '-');
                string[] trh_split = tireli.Split('-');
                trh = "18-07-2019";
            }
            else
            {
                // For a dot-separated date such as dd.MM.yyyy, the parts are reversed into
                // yyyy-MM-dd in trh.
                tireli = bugun.Replace('.', '-');
                string[] trh_split = tireli.Split('-');
                trh = trh_split[2] + "-" + trh_split[1] + "-" + trh_split[0];
            }

        }
        private async void Gelen_Stok_Degerleri()
        {
            try
            {
                // Picker and unit list are emptied first, so units of an earlier stock do not
                // remain.
                PckrBirim.Items.Clear();
                birimDegerleri.Clear();
                List<Ayar2> liste = await App.Database.VerileriGetirAsync();
                // Member access on FirstOrDefault throws when the settings table is empty. The
                // empty catch below swallows that and leaves the form partly filled.
                var gelenBirimFiyati = liste.FirstOrDefault().BirimFiyati ?? "";

                Entry_kodu.Text = liste.FirstOrDefault().StokKodu ?? "";
                Entry_Miktar.Text = "";
                // An empty stored price shows "0,00". Otherwise the stored string is shown, since
                // {0:N} leaves a string argument unchanged.
                if (gelenBirimFiyati == "")
                {
                    Entry_Brm_Fiyat.Text = ("0,00");
                }
                else
                {
                    Entry_Brm_Fiyat.Text = (string.Format("{0:N}", gelenBirimFiyati));
                }

                HttpClient request = new HttpClient();
                request.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                // Fetches the unit rows for the code. Each row always adds unit 1 and adds units 2
                // to 4 when their names are not empty strings.
                var uri = "http://mobil.example/api/DoraFonksiyon/StokListesiBirimTipdnz/?code=" + Entry_kodu.Text+"&veriTabaniYolu="+liste.First().VeriTabaniYolu+"&databaseAdi="+ MainPage.veritabaniAdi+ "&user=" + liste.First().KullanicAdi+"&sifre=" + liste.First().Sifre;
                var content = await request.GetStringAsync(uri);
                var model = JsonConvert.DeserializeObject<List<VeriModel>>(content);
                if (model != null)
                {
                    foreach (var item in model)
                    {
                        // With a single row, picker positions 0 to 3 line up with the unit slots
                        // brm reads. A null name is still added, because only the empty string is
                        // left out.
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
                    // Selecting the first unit raises the selection handler, which fetches that
                    // unit's price and replaces the stored price shown above.
                    PckrBirim.SelectedIndex = 0;
                }
                // Stores the saved tax code for Vergi_Top to map when a line is added.
                vergi = liste.First().Vergi.ToString();
                Entry_Miktar.Text = "";
                Liste_stoklar.ItemsSource = eklenenler;
                stok_ad = liste.FirstOrDefault().StokAdi ?? "";
                EntryStokAdi.Text = stok_ad;



            }
            catch
            { }

        }
        /// <summary>
        /// Blanks the stock, customer, unit, price, personnel, barcode and page fields and zeroes
        /// Vergi in the saved settings row, then saves it. Callers do not await this async void
        /// method, so their navigation can continue before the save finishes.
        /// </summary>
        private async void VeritabaniTemizle()
        {
            List<Ayar2> liste = await App.Database.VerileriGetirAsync();
            // Loads the full record by the ID of the first settings row, so that this same record
            // is the one saved back.
            var bak = await App.Database.IDileGetirAsync(liste.First().ID);
            bak.CariAdi = "";
            bak.CariKodu = "";
            bak.CariBakiye = "";
            bak.CariTelefon = "";
            bak.StokAdi = "";
            bak.StokKodu = "";
            bak.Birim = "";
            bak.BirimFiyati = "";
            bak.SorM_Adi = "";
            bak.SorM_Kodu = "";
            bak.Personel_Adi = "";
            bak.Personel_Kodu = "";
            bak.Barkodu = "";
            bak.sayfa_adi = "";
            bak.Vergi = 0; 
            await App.Database.KaydetAsync(bak);
        }
    }
}
