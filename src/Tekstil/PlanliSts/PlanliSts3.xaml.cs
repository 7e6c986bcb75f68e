/*
 * Lists stock rows for one document and lets the user record quantities against them. The
 * constructor resets shared state and starts an asynchronous load that fills stokList, using the
 * document series and number held by PlanliSts1. OnAppearing copies the stock last chosen on
 * SevkStok_Renk into the entries and refills PickerRenk and PickerBeden. Btn_Ekle_Clicked turns
 * the entered code and picker positions into a BedenNumarasi, finds the matching row, updates it
 * and adds that line's tax to the static PlanliSatis3.toplamvergi. Btn_Tamamla_Clicked hands the
 * same stokList to PlanliSatis4.
 */
using Acr.UserDialogs;
using RenraZo.Depolar;
using RenraZo.Modull;
using RenraZo.Satis.PlanliSatis;
using System;
using System.Globalization;
using System.Net.Http;
using RenraZo.Satis;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections;
using Newtonsoft.Json;
using System.Linq;

namespace RenraZo.Tekstil.PlanliSts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanliSts3 : ContentPage
    {
        /// <summary>
        /// Tax code text from the ToptanVergi call in Btn_Ekle_Clicked, with quotes replaced and
        /// trimmed; Vergi_Top reads it right after it is set.
        /// </summary>
        public string vergi = "";
        public static string gelen_birim_degeri = "";
        public string satir_toplami = "";

        public static string sayfa_adiii = "PlanliSts3";
        /// <summary>
        /// Static, so it is shared by every instance; the constructor clears it and yenile binds it
        /// to the list.
        /// </summary>
        public static ArrayList stok_bilgileri = new ArrayList();
        public ArrayList onceki_Sayfa_bilgileri = new ArrayList();
        string gelenStokKodu = "";
        string gelenMiktar = "";
        public string barkod_kod = "";
        string p_stokKodu = "";
        public object gelenBirimFiyat = "";
        string p_stokBarkod = "";
        public string trh = "";
        public static double liste_adet_tutar = 0;
        public double listedeki_satir_sayisi_toplam_tutar = 0;
        public static decimal? toplamvergi = 0;
        public static decimal? liste_satir_vergi = 0;
        public bool irsaliyemi;
        string barkodd = "";
        public double stokMiktari;

        public string gelenEvrakNo = "";
        public string gelenEvrakSeri = "";

        /// <summary>
        /// Working rows: filled by Secilen_Stoklar, updated in place by Btn_Ekle_Clicked and passed
        /// as the same object to PlanliSatis4.
        /// </summary>
        public List<Modull.Stoklar> stokList = new List<Modull.Stoklar>();

        public PlanliSts3()
        {
            InitializeComponent();
            Temizle();
            Liste_stoklar.ItemsSource = null;
            stok_bilgileri.Clear();
            // Resetting the shared total here means each new page starts its tax sum from zero.
            PlanliSatis3.toplamvergi = 0;
            // Async void, so the constructor returns before the rows arrive; an add pressed before
            // then finds no row and is refused.
            Secilen_Stoklar();

            Btn_Temizle.Clicked += Btn_Temizle_Clicked;
            Btn_Stok_Sec.Clicked += Btn_Stok_Sec_Clicked;
            Btn_Ekle.Clicked += Btn_Ekle_Clicked;
            Btn_Tamamla.Clicked += Btn_Tamamla_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Tarih();
            Entry_kodu.Text = Depolar.Sevk_StokListesi.stok_kodu ?? "";
            EntryStokAdi.Text = Depolar.Sevk_StokListesi.stok_adi ?? "";

            // Overwrites both entries just set from Sevk_StokListesi with the SevkStok_Renk
            // values; its body has no await, so it finishes before Combobox_Doldur starts.
            Stok_Listesi();

            // Runs on every appearance, so returning from SevkStok_Renk reloads both pickers and
            // resets them to the first item.
            Combobox_Doldur();

        }

        private async void Combobox_Doldur()
        {



            // Connection settings come from the first stored record; liste.First() inside the try
            // throws when none is stored, and the catch shows the alert.
            var liste = await App.Database.VerileriGetirAsync();



            try
            {


                var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var renkUrl =
                    $"http://service.example/api/PritevioFonksiyon/RenkIsimleri/?veriTabaniYolu=" +
                    liste.First().VeriTabaniYolu + "&databaseAdi=" +
                    "MikroDB_V16_MYSTOK" + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

                // The JSON array's Adi values fill PickerRenk in server order; Btn_Ekle_Clicked
                // treats position i as number i + 1, so this order ties a position to a server
                // number.
                var renkCevabi = await client.GetStringAsync(renkUrl);

                var renkler = JsonConvert.DeserializeObject<List<Modull.SprModell>>(renkCevabi);
                PickerRenk.Items.Clear();
                foreach (var yaz in renkler)
                {

                    if (yaz.Adi.Trim() != "")
                    {
                        PickerRenk.Items.Add(yaz.Adi);
                    }
                }
                PickerRenk.SelectedIndex = 0;
           
                var bedenUrl =
                   $"http://service.example/api/PritevioFonksiyon/BedenIsimleri/?veriTabaniYolu=" +
                    liste.First().VeriTabaniYolu + "&databaseAdi=" +
                    "MikroDB_V16_MYSTOK" + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

                // Same handling as the first call, for PickerBeden.
                var bedenCevabi = await client.GetStringAsync(bedenUrl);

                var bedenler = JsonConvert.DeserializeObject<List<Modull.SprModell>>(bedenCevabi);
                PickerBeden.Items.Clear();
                foreach (var yaz2 in bedenler)
                {
                    if (yaz2.Adi.Trim() != "")
                    {
                        PickerBeden.Items.Add(yaz2.Adi);
                    }
                }
                PickerBeden.SelectedIndex = 0;


            }
            catch (Exception ex)
            {
                // A failure in either call lands here, so PickerRenk may be filled while
                // PickerBeden is not.
                await DisplayAlert("UYARI", "Tanımlı renk veya beden bulunamamıştır.", "TAMAM");
            }

        }



        private async void Btn_Tamamla_Clicked(object sender, EventArgs e)
        {

            // The tax total is not passed here; it travels through the static
            // PlanliSatis3.toplamvergi.
            await Navigation.PushAsync(new PlanliSatis4(this.stokList));

        }

        private async void Btn_Ekle_Clicked(object sender, EventArgs e)
        {

            var liste = await App.Database.VerileriGetirAsync();


            // Only empty or literal "0" is refused here; other non-numeric text reaches
            // double.Parse later and is reported by the second catch.
            if (Entry_Miktar.Text.Trim() == "" || Entry_Miktar.Text.Trim() == "0")
            {
                await DisplayAlert("UYARI", "Miktar giriniz.", "TAMAM");
                return;
            }
       
            // Used as the barcode for the lookups below and as the value matched against Barkod or
            // kod.
            barkodd = (Entry_kodu.Text ?? "").Trim();
            // Tries to set both pickers from the barcode; any failure is swallowed and the user's
            // selection stays.
            try
            {

                   var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var renkUrl =
                    $"http://service.example/api/PritevioFonksiyon/BarkodRenkNoGetir/?barkod="+barkodd +"&veriTabaniYolu=" +
                    liste.First().VeriTabaniYolu + "&databaseAdi=" +
                    "MikroDB_V16_MYSTOK" + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

                var renkCevabi = await client.GetStringAsync(renkUrl);



               var renkno = renkCevabi;
                // The service returns a JSON string, so quotes become spaces; int.Parse accepts
                // surrounding whitespace, so a quoted 3 becomes " 3 ", parses as 3 and selects
                // index 2.
                renkno =   renkno.Replace('"', ' ');
              

                var bedenUrl =
                   $"http://service.example/api/PritevioFonksiyon/BarkodBedenNoGetir/?barkod=" + barkodd + "&veriTabaniYolu=" +
                    liste.First().VeriTabaniYolu + "&databaseAdi=" +
                    "MikroDB_V16_MYSTOK" + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

                var bedenCevabi = await client.GetStringAsync(bedenUrl);

                var bedenosr = bedenCevabi;
                bedenosr = bedenosr.Replace('"', ' ');

                PickerRenk.SelectedIndex = int.Parse(renkno) - 1;
               PickerBeden.SelectedIndex = int.Parse(bedenosr) - 1;

            }
            catch { }



            try
            {
                var client = new HttpClient();

                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

                // Sends positions + 1, the inverse of the - 1 applied above.
                var url =
                    $"http://service.example/api/PritevioFonksiyon/BedenNoGetir/?renk=" + (PickerRenk.SelectedIndex + 1) + "&beden=" + (PickerBeden.SelectedIndex + 1) + "&veriTabaniYolu=" +
                    liste.First().VeriTabaniYolu + "&databaseAdi=" +
                    "MikroDB_V16_MYSTOK" + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

                var response = await client.GetStringAsync(url);




                var bedenosrg =response;
                bedenosrg = bedenosrg.Replace('"', ' ').Trim();



                // A row matches only when BedenNumarasi equals the returned value and the code
                // equals its Barkod or kod; the first match wins.
                var stok = stokList.FirstOrDefault(x => x.BedenNumarasi == (bedenosrg) && (x.Barkod==barkodd || x.kod==barkodd));

                if (stok == null)
                {
                    await DisplayAlert("UYARI", "Stok listesinde olmayan bir ürün eklenemez.", "TAMAM");
                    return;
                }
                // The whole entered quantity must fit: kalanmiktar 3 with 4 entered is refused and
                // nothing changes.
                if (stok.kalanmiktar < double.Parse(Entry_Miktar.Text.Trim()))
                    {
                        await DisplayAlert("UYARI", "Miktar kalan miktardan fazla olamaz.", "TAMAM");
                        return;
                    }
                // Tutar uses the newest price times the running total: planned 10, adding 4 at 2.5
                // gives completed 4, kalan 6, Tutar 10; adding 3 at 3 gives completed 7, kalan 3,
                // Tutar 21.
                stok.birimfiyat =  (double.Parse(Entry_Brm_Fiyat.Text.Trim()));
                stok.tamamlananmiktar = stok.tamamlananmiktar + double.Parse(Entry_Miktar.Text.Trim());
                stok.Tutar = (double.Parse(Entry_Brm_Fiyat.Text)) * (stok.tamamlananmiktar);
                stok.planlananmiktar = stok.planlananmiktar;
                stok.kalanmiktar = stok.planlananmiktar - stok.tamamlananmiktar;
                // Looked up by stock kod, with MainPage.veritabaniAdi as the database name.
                vergi = (await client.GetStringAsync("http://service.example/api/DoraFonksiyon/ToptanVergi/?stokKodu=" + stok.kod + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre)).Replace('"', ' ').Trim();
                // Must precede Temizle, which empties the price and quantity entries Vergi_Top
                // reads; only the quantity just added is taxed.
                Vergi_Top();
            
                Liste_stoklar.ItemsSource = null;
                // Null then a new copy forces a redraw; this keeps stokList order, not the kod
                // order used on load.
                Liste_stoklar.ItemsSource = stokList.ToList();

                Temizle();
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }

        }

        private async void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
        {
            // When this page closes, OnAppearing reads its static stok_kodu, stok_adi and
            // birim_fiyat.
            await Navigation.PushAsync(new SevkStok_Renk(Entry_kodu.Text));

        }

        private void Btn_Temizle_Clicked(object sender, EventArgs e)
        {
            Temizle();
        }
        private async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
        {
         
        }
       
        private void Tarih()
        {
            // Day 5 of month 03 formats as "5.03.year", becomes "5-03-year" and splits to [5, 03,
            // year], so trh is "year-03-5" with the day unpadded.
            string[] ayir = DateTime.Now.ToString("d.MM.yyyy", CultureInfo.InvariantCulture).Split(' ').First().Replace(".", "-").Split('-');

            trh = ayir[2] + "-" + ayir[1] + "-" + ayir[0];
        }
        

        private void Vergi_Top()
        {

            // vergi is the stock's VAT code (1-4): its rate applies to the line total; PlanliSatis4 shows and posts it.
            string oran = vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : "0";
            // Price 10, quantity 3 and vergi "4" give 10 * 3 * 18 / 100 = 5.4.
            liste_satir_vergi = ((decimal.Parse(Entry_Brm_Fiyat.Text)) * decimal.Parse(Entry_Miktar.Text) * decimal.Parse(oran) / 100);

            // The sum lives on PlanliSatis3, not this class's toplamvergi, and grows with each add
            // until the constructor resets it.
            PlanliSatis3.toplamvergi = PlanliSatis3.toplamvergi + liste_satir_vergi;
        }

        private void Tutar_toplam()
        {

            // E.g. 2.5 * 4 * 1 = 10; satir_toplami then holds it in the current culture's N
            // format.
            liste_adet_tutar = (double.Parse(Entry_Brm_Fiyat.Text.Trim())) * (double.Parse(Entry_Miktar.Text.Trim())) * (double.Parse(gelen_birim_degeri));

            listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar;

            satir_toplami = string.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);


        }
        private void yenile()
        {
            // Nulling first makes the ListView rebind even when the same ArrayList is assigned
            // again.
            Liste_stoklar.ItemsSource = null;
            Liste_stoklar.ItemsSource = stok_bilgileri;
        }
        /// <summary>
        /// Not handled; Btn_Ekle_Clicked reads SelectedIndex when it builds its lookup.
        /// </summary>
        private void PickerRenk_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void PickerBeden_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Clears the four entries only; picker selections stay.
        /// </summary>
        private void Temizle()
        {
            Entry_kodu.Text = "";
            Entry_Brm_Fiyat.Text = "";
            Entry_Miktar.Text = "";
            EntryStokAdi.Text = "";

        }

        private async void Secilen_Stoklar()
        {
            var liste = await App.Database.VerileriGetirAsync();
            string tipp = "0";
            string cinss = "0";

            // Read from PlanliSts1 statics at construction, so they must be set before this page
            // is created.
            gelenEvrakNo = PlanliSts1.evrakNo;
            gelenEvrakSeri = PlanliSts1.evrakSeri;

            try
            {

                var client = new HttpClient();

                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                var url =
                    $"http://service.example/api/PritevioFonksiyon/SK_StokListesiRenkBeden/?tip=" + tipp + "&cins=" + cinss + "&evrakseri=" + gelenEvrakSeri + "&evraksira=" + gelenEvrakNo + "&veriTabaniYolu=" +
                    liste.First().VeriTabaniYolu + "&databaseAdi=" +
                    "MikroDB_V16_MYSTOK" + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

          

                var response = await client.GetStringAsync(url);

                var sonuc = JsonConvert.DeserializeObject<List<Modull.SprModell>>(response);
                // Each row starts with nothing completed, so kalanmiktar equals MIKTAR and Tutar
                // is zero.
                foreach (var yaz2 in sonuc)
                {
                    Modull.Stoklar stokBilgileri = new Modull.Stoklar();
                    stokBilgileri.ad = yaz2.STOKADI;
                    stokBilgileri.kod = yaz2.STOKKOD;
                   
               
                    stokBilgileri.birimfiyat =Convert.ToDouble((yaz2.BIRIMFIYAT.Replace('.', ',')));
                    stokBilgileri.planlananmiktar = yaz2.MIKTAR;
                    stokBilgileri.tamamlananmiktar = 0;
                    stokBilgileri.kalanmiktar = (stokBilgileri.planlananmiktar - stokBilgileri.tamamlananmiktar);
                    stokBilgileri.Tutar = stokBilgileri.birimfiyat * stokBilgileri.tamamlananmiktar;
                    stokBilgileri.Guid = yaz2.SIPARISGUID.ToString();
                    stokBilgileri.Renk = yaz2.Renk;
                    stokBilgileri.Beden = yaz2.Beden;
                    stokBilgileri.Barkod = yaz2.BedenBarkod;
                    stokBilgileri.BedenNumarasi = yaz2.BedenNumarasi;
                    stokList.Add(stokBilgileri);
                }



                Liste_stoklar.ItemsSource = null;
                // Leaves barkodd holding the last row's barcode; Btn_Ekle_Clicked overwrites it
                // before use.
                foreach (var d in stokList)
                {

                    barkodd = d.Barkod;

                }
                Liste_stoklar.ItemsSource = stokList.OrderBy(x=>x.kod).ToList();
            }
            catch (Exception ex)
            {
                // Rows added before a failure stay in stokList but are not bound.
                await DisplayAlert("UYARI", "HATA", "TAMAM");
            }

          
        }

        private async void Stok_Listesi()
        {
            try
            {


                EntryStokAdi.Text = Depolar.SevkStok_Renk.stok_adi ?? "";
                Entry_kodu.Text = Depolar.SevkStok_Renk.stok_kodu ?? "";
                gelenBirimFiyat = (Depolar.SevkStok_Renk.birim_fiyat ?? "");
                Entry_Miktar.Text = "";
                // A string ignores the N specifier, so the stored birim_fiyat text is shown
                // unchanged.
                Entry_Brm_Fiyat.Text = string.Format("{0:N}", gelenBirimFiyat.ToString());

                p_stokKodu = Depolar.SevkStok_Renk.stok_kodu ?? "";
                gelenMiktar = stokMiktari.ToString();
            }
            catch (Exception ex)
            {
                await DisplayAlert("UYARI", ex.Message, "TAMAM");
            }
        }
    }
}
