using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using RenraZo.MasterPage;
using RenraZo.Modull;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;

namespace RenraZo.VerileriGuncelle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VeriGucelle : ContentPage
    {
        public List<VeriModel> veriler;

        public List<VeriModel> stklr;

        public string suanki_tarih = "";

        public VeriGucelle()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Tarih();
        }

        public async void cariekle()
        {

            try
            {
                List<Ayar2> listee = await App.Database.VerileriGetirAsync();
                var yenimi = await App.Database.VerileriGetirCariAsync();

                UserDialogs.Instance.ShowLoading("Cariler Güncelleniyor...", MaskType.Black);

                Uri urii = null;

                HttpClient hrClientt = new HttpClient();
                hrClientt.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                urii = new Uri("http://mobil-api.example/api/DoraFonksiyon/CariListele/?deger=&veriTabaniYolu=" + Uri.EscapeDataString(listee.First().VeriTabaniYolu ?? "") + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + Uri.EscapeDataString(listee.First().KullanicAdi ?? "") + "&sifre=" + Uri.EscapeDataString(listee.First().Sifre ?? "") + "");
                
                string jsoonn = await hrClientt.GetStringAsync(urii);
                veriler = JsonConvert.DeserializeObject<List<VeriModel>>(jsoonn);
                if (yenimi.Count != 0)
                {
                    await App.Database.SilCariAsync();
                }

                foreach (var item in veriler)
                {
                    CarilerKayit2 carii = new CarilerKayit2();
                    carii.CARIADI = item.CARIADI ?? "";
                    carii.CARIKODU = item.CARIKODU ?? "";
                    carii.CARITELEFON = item.CARITELEFON ?? "";
                    carii.BAKIYE = item.BAKIYE ?? "";
                    carii.CARISATISFIYATKODU = item.CARISATISFIYATKODU ?? "";
                    carii.Tarih = suanki_tarih;
                    carii.sk_kullanilanlar = 0;
                    await App.Database.KaydetCariAsync(carii);
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception e)
            {
                await this.DisplayAlert("UYARI", "Servera ulaşamadı lütfen kontrol edin!", "TAMAM");
                UserDialogs.Instance.HideLoading();
            }

        }

        void Tarih()
        {
            var tarih = DateTime.Now.ToShortDateString().ToString().Split()[0];
            string yenitarih = "";

            if (tarih.Contains("/"))
            {
                yenitarih = tarih.ToString().Replace("/", "-");
                var sonBol = yenitarih.Split('-');

                suanki_tarih = DateTime.Now.ToString("yyyy-MM-d", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                yenitarih = tarih.ToString().Replace(".", "-");
                var sonBol = yenitarih.Split('-');

                suanki_tarih = sonBol[2] + "-" + sonBol[1] + "-" + sonBol[0];
            }
        }

        private void TapGestureRecognizer_Tapped_CariRapor(object sender, EventArgs e)
        {
            cariekle();
        }

        private void TapGestureRecognizer_Tapped_StokRapor(object sender, EventArgs e)
        {
            stokekle();
        }

        private async void stokekle()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Stoklar Günceleniyor...", MaskType.Black);

                Uri urii = null;

                HttpClient hrClientt = new HttpClient();


                List<Ayar2> listee = await App.Database.VerileriGetirAsync();

                urii = new Uri("http://mobil-api.example/api/DoraFonksiyon/StokGetirDoraFullBirimFiyatiAlis/?code=&veriTabaniYolu=" + Uri.EscapeDataString(listee.First().VeriTabaniYolu ?? "") + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + Uri.EscapeDataString(listee.First().KullanicAdi ?? "") + "&sifre=" + Uri.EscapeDataString(listee.First().Sifre ?? "") + "");
                hrClientt.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
                
                string jsoonn = await hrClientt.GetStringAsync(urii);
                stklr = JsonConvert.DeserializeObject<List<VeriModel>>(jsoonn);


                List<StokVT2> yenistok = new List<StokVT2>();

                // The newest row of each stock is kept; the list goes back into date order before it is stored.
                var enyenistk = stklr.OrderBy(x => x.Tarihi).Reverse().ToList();

                
                foreach (var item in enyenistk)
                {
                    if (!yenistok.Select(x => x.StokKodu).Contains(item.StokKodu))
                    {
                        StokVT2 stoklar = new StokVT2();
                        stoklar.StokAdi = item.StokAdi ?? "";
                        stoklar.StokKodu = item.StokKodu ?? "";
                        stoklar.Birim = item.Birim ?? "";
                        stoklar.Vergi = item.Vergi;
                        stoklar.KalanStok = item.KalanStok ?? "";
                        stoklar.BirimFiyati = item.BirimFiyati ?? "";
                        stoklar.Barkodu = item.Barkodu ?? "";
                        stoklar.sk_kullanilanlar = 0;
                        stoklar.BirimFiyatiAlis = item.BirimFiyatiAlis;
                        
                        
                        yenistok.Add(stoklar);
                    }

                }
                yenistok.Reverse();
                await App.Database.SilStoklarAsync();
                var stklar2 = await App.Database.KaydetStoklarAsync2(yenistok);

                UserDialogs.Instance.HideLoading();
                await Navigation.PushModalAsync(new MasterDetail());

            }
            catch (Exception e)
            {
                await this.DisplayAlert("UYARI", "Servera ulaşamadı lütfen kontrol edin!", "TAMAM");
                UserDialogs.Instance.HideLoading();
            }

        }
    }
}
