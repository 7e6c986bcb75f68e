/*
 * Shows the totals for an order being confirmed and, on confirmation, sends each order line to a
 * remote web API. The constructor stores the passed lines, wires the buttons and calls Hesaplama,
 * which fills the subtotal, tax and grand total from TekstilUrunEkle's static data. On
 * confirmation the handler reads connection settings from the local database and fetches the last
 * document number, adding one to it. It then posts the lines in order, feeding each response into
 * the next request. On success, shared static state is cleared or flagged for other pages.
 */
using RenraZo.Modull;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Tekstil.AlinanSiparisTekstil
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TekstilOnay : ContentPage
	{
        public List<Siparis_Model> veriler;
        /// <summary>
        /// Static, so every page instance shares it; it is cleared only after a successful
        /// confirmation.
        /// </summary>
        public static List<UrunEklemeClass> urunListesi = new List<UrunEklemeClass>();

        public string donen_guid_degeri = "";
        public static string yenisiparis;

      
        public static string Iskontor;
        public static string yeniurun;
        public double top_tutar;
        public static string sayfa_adii = "";
        public static string gelen_sayfa_adi = "";
        /// <summary>
        /// Subtotal plus tax, set by Hesaplama; the discount handler recomputes the shown total
        /// from this.
        /// </summary>
        public decimal? gnlToplam = 0;
        public ArrayList _veriler = new ArrayList();
        public ArrayList stoklar = new ArrayList();


        public TekstilOnay(ArrayList array)
		{
			InitializeComponent();
            this._veriler = array;
            BtnIptal.Clicked += BtnIptal_Clicked;
            BtnCikiss.Clicked += BtnCikiss_Clicked;
            BtnOnay.Clicked += BtnOnay_Clicked;
            Hesaplama();
        }

        private async void BtnOnay_Clicked(object sender, EventArgs e)
        {
            var liste = await App.Database.VerileriGetirAsync();
            // Zero is formatted with the same "{0:N}" pattern and culture as Hesaplama uses, so an
            // empty order matches exactly.
            if (Entry_Ara_Toplam.Text == string.Format("{0:N}", 0))
            {
               await DisplayAlert("UYARI", "Lütfen Stok Ekleyin", "TAMAM");
            }
            else
            {
                // Null becomes "0"; an empty entry stays "".
                Iskontor = Entry_Iskonto.Text != null ? Entry_Iskonto.Text.Trim() : "0";

                var EvrakSira = 0;


                var siparis_tipi = "a";
                // Only the exact value "Verilen" gives "v"; null or anything else keeps "a".
                if ((TektstilMenu.verilen_siparis ?? "") == "Verilen")
                {
                    siparis_tipi = "v";
                }
                try
                {

                    HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                    // Replacing the quotes and backslashes that serialization adds leaves only
                    // spaces around the digits, which Int32.Parse accepts. For example, a reply of
                    // 41 becomes " 41 ", so EvrakSira is 42. Non-numeric text throws and ends in
                    // the catch below.
                    var sonEvrakNo = JsonConvert.SerializeObject(await client.GetStringAsync("http://mobil.example/api/DoraFonksiyon/sonEvrakNo" + "/" + "?evrakNo=DBTW&siparisTipi=" + siparis_tipi + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=MikroDB_V16_MYSTOK&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre)).Replace('"', ' ').Replace("\\", " ");
                    EvrakSira = Int32.Parse(sonEvrakNo) + 1;

                    // Empty for the first line; afterwards it holds the previous call's response.
                    var structure_guid = "";

                    var plasiyer_kod = TekstilCari.plasiyer_kodu ?? "";
                    if (plasiyer_kod == "")
                    {
                        // A null or empty salesperson code falls back to "1".
                        plasiyer_kod = "1";
                    }

                    var SatirNo = 0;

                    foreach (Siparis_Model item in _veriler)
                    {
                        // Every line shares EvrakSira, Iskonto and siparis_tipi; only SatirNo
                        // (from 0) and the item fields differ.
                        var url = "http://mobil.example/api/DoraFonksiyon/UrunListEkle/" + "?SiparisGuid=" + structure_guid + "&BirimFiyat=" + item.BirimFiyati + "&KullaniciAdi=" + item.KullaniciAdi + "&Tutar=" + item.listedeki_satir_sayisi_toplam_tutar + "&MusteriKod=" + item.MusteriKod + "&StokKodu=" + item.StokKodu + "&KayitTarihi=" + item.KayitTarihi + "&Tarih=" + item.Tarih + "&Birim=" + item.Birim + "&UrunAdi=" + item.StokAdi + "&Miktar=" + item.Miktar + "&Fiyat=23&BirimAdi=" + item.BirimAdi + "&VergiOrani=" + item.VergiOrani + "&EvrakSeri=DBTW&Iskonto=" + Iskontor + "&EvrakSira=" + EvrakSira + "&BelgeNo=25&SatirNo=" + SatirNo + "&PlasiyerKodu=" + plasiyer_kod + "&SiparisTutar=35&DepoNumarasi=" + liste.First().depoID + "&SiparisTipi=" + siparis_tipi + "&Barkod=23&ID=35&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=MikroDB_V16_MYSTOK&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
                        // Each response becomes the next line's SiparisGuid, so the lines must be
                        // sent one after another.
                        structure_guid = await client.GetStringAsync(url);
                        SatirNo = SatirNo + 1;
                    }
                    // Reached only if every line was sent; a failure skips the clearing and flags,
                    // so the lines remain.
                    urunListesi.Clear();
                    await DisplayAlert("UYARI", "Siparişiniz Eklendi", "OK");
                    yenisiparis = "1";
                    yeniurun = "1";
                    _veriler.Clear();
                    await Navigation.PushAsync(new TekstilCari());
                }
                catch (Exception hata)
                {
                    // Lines sent before the failure are not undone here.
                    await DisplayAlert("UYARI", hata.Message, "OK");

                }
            }
        }

        private async void BtnCikiss_Clicked(object sender, EventArgs e)
        {
              await BackButtonPressed();
        }

        private void Entry_Iskonto_TextChanged(object sender, TextChangedEventArgs e)
        {
            

            try
            {
                // Example: gnlToplam 200 and text "10" give carpan 0.1, discount 20, shown 180.
                // Non-numeric text throws and the empty catch keeps the previous total.
                if (Entry_Iskonto.Text != "0" && Entry_Iskonto.Text != "")
                {
                    var carpan = Convert.ToDecimal(Entry_Iskonto.Text) / 100;
                    var topgenel = gnlToplam * carpan; 
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", (gnlToplam - topgenel));
                }
                else
                {
                    // The value is turned into a string first, so "N" has no effect and the
                    // decimal's default form is shown.
                    Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam.ToString());
                }

                   
           

            }
            catch { }
        }

        private void BtnIptal_Clicked(object sender, EventArgs e)
        {

        }
        public async Task BackButtonPressed()
        {
            // Only "EVET" clears the lines and opens the main menu; "HAYIR" leaves the page as it
            // is.
            bool secim = await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR");
            if (secim)
            {
                _veriler.Clear();
                await Navigation.PushAsync(new AnaMenuu());
            }
           
        }

        #region OnayPageHesaplama
        private void Hesaplama()
        {
            decimal? toplam = 0;
            // Sums the static TekstilUrunEkle.stok_bilgileri lines, not the array passed to the
            // constructor. Example: lines of 100 and 50 with a tax of 27 show 150, 27 and 177.
            // Unparsable text throws out of the constructor.
            foreach (Siparis_Model item in TekstilUrunEkle.stok_bilgileri)
            {
                decimal? urunlerim = decimal.Parse(item.listedeki_satir_sayisi_toplam_tutar);


                toplam = toplam + urunlerim;

            }
            Entry_Ara_Toplam.Text = string.Format("{0:N}", toplam);
            Entry_KDV.Text = string.Format("{0:N}", TekstilUrunEkle.toplamvergi);
            Entry_Genel_Toplam.Text = string.Format("{0:N}", toplam + TekstilUrunEkle.toplamvergi);
            gnlToplam = toplam + TekstilUrunEkle.toplamvergi;

        }
        #endregion
    }
}
