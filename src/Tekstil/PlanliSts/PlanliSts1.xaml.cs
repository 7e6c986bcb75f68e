/*
 * Lists orders fetched from a web API and lets the user pick one to continue with on PlanliSts2.
 * Listele reads connection settings from the local database, asks the API for a total count, then
 * fetches the rows in pages of ten and filters each page by the depot and customer text boxes.
 * OnAppearing pre-fills those boxes from the stored settings and from Depos.depo_adi, and the
 * text-change handlers call Listele again. Tapping a row writes the customer and depot back to the
 * settings row and into static fields, which the next page reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using RenraZo.Depolar;
using RenraZo.Ortak;
using RenraZo.Modull;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Tekstil.PlanliSts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlanliSts1 : ContentPage
	{
		public string sayfa_adi = "PlanliSts1";
		public string gelen_sayfa_adi = "";
		public ArrayList giden_veriler = new ArrayList();
		/// <summary>
		/// Static, so these selection values outlive this page instance and are set in
		/// Liste_Cariler_ItemTapped just before PlanliSts2 is pushed.
		/// </summary>
		public static string secilen_cari = "";
		public static string secilen_cari_kod = "";
		public static string depoo = "";
		public static string evrakSeri = "";
		public static string evrakNo = "";
		public ArrayList eklenen = new ArrayList();

		public PlanliSts1 ()
		{
			InitializeComponent ();
			// Index 0 is the only picker choice for which Listele fetches anything, so the page
			// starts in the listing mode.
			PickerPlanlisatis.SelectedIndex = 0;
			eklenen.Clear();
			BtnTemizle.Clicked += BtnTemizle_Clicked;
			BtnListele.Clicked += BtnListele_Clicked;
			BtnDepo.Clicked += BtnDepo_Clicked;
			BtnCari.Clicked += BtnCari_Clicked;
			BtnTemizle.Clicked += BtnTemizle_Clicked;
			BtnIleri.Clicked += BtnIleri_Clicked;
			BtnCikis.Clicked += BtnCikis_Clicked;
		}

		void BtnCikis_Clicked(object sender, EventArgs e)
		{
			Navigation.PushAsync(new AnaMenuu());
		}
		

		void BtnListele_Clicked(object sender, EventArgs e)
		{
		   
		   
			Listele();
		    
		}

		/// <summary>
		/// Every call builds a new local list and assigns it to the list view, replacing whatever
		/// was shown before. All API calls pass the path, user and password from the first settings
		/// row.
		/// </summary>
		private async void  Listele()
		{
		    List<Ayar2> liste = await App.Database.VerileriGetirAsync();

		    if (PickerPlanlisatis.SelectedIndex == 0)


		    {
		        indi.IsRunning = true;

		        try
		        {
		         

		            // Clearing the source first empties the view while the pages are being
		            // downloaded.
		            Liste_Cariler.ItemsSource = null;

		            var eklenen = new ArrayList();
		          
		            HttpClient client = new HttpClient();
		            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
		           
		            string sayi = await client.GetStringAsync(
		                "http://mobil.sirket.example/api/DoraFonksiyon/AlinanSiparisListesiSayisi/?veriTabaniYolu=" +
		                liste.First().VeriTabaniYolu + "&databaseAdi=MikroDB_V16_MYSTOK" + "&user=" +
		                liste.First().KullanicAdi + "&sifre=" +
		                liste.First().Sifre);
		            // The API returns the count as a quoted JSON string; replacing the quotes with
		            // spaces leaves something like " 37 ", which int.Parse accepts because it
		            // allows leading and trailing whitespace.
		            int yeniliste_sayisi = int.Parse(sayi.Replace('"',' '));
		            int yenisira = 0;
		            int sayac = 1;
		            // Pages are ten rows wide. A count of 37 gives i = 0, 10, 20, 30, so there are
		            // four requests with yenisira 0, 10, 20 and 30.
		            for (int i = 0; i < yeniliste_sayisi; i = i + 10)
		            {
		                
		                var json = await client.GetStringAsync("http://mobil.sirket.example/api/DoraFonksiyon/AlinanSiparisListesiGetir/?yenisira=" + yenisira + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=MikroDB_V16_MYSTOK" +
		                                   "&user=" +
		                                   liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre);
		                var contents = JsonConvert.DeserializeObject<List<PlanliClass>>(json);
		                List<PlanliClass>
		                    resul = new List<PlanliClass>();
		                // The branch depends on which boxes hold text: depot only, customer only,
		                // both, or both exactly "". If one box is null and the other is "", no
		                // branch matches and resul stays empty for that page. Matching is a
		                // case-insensitive substring test on the trimmed input.
		                if (EntryDepo.Text != "" && EntryDepo.Text != null && (EntryCari.Text == "" || EntryCari.Text == null))
		                {
		                    resul = contents
		                        .Where(x => x.DepoAdi.ToUpper()
		                            .Contains(EntryDepo.Text.Trim().ToUpper()))
		                        .Select(x => new PlanliClass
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
		                else if (EntryCari.Text != "" && EntryCari.Text != null && (EntryDepo.Text == "" || EntryDepo.Text == null))
		                {
		                    resul = contents
		                        .Where(x => x.CariAdi.ToUpper().Trim()
		                            .Contains(EntryCari.Text.Trim().ToUpper()))
		                        .Select(x => new PlanliClass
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
		                else if (EntryCari.Text != "" && EntryCari.Text != null && EntryDepo.Text != "" && EntryDepo.Text != null)
		                {
		                    resul = contents
		                        .Where(x => x.CariAdi.ToUpper()
		                                       .Contains(EntryCari.Text.Trim().ToUpper()) &&
		                                   x.DepoAdi.ToUpper().Contains(EntryDepo.Text.Trim().ToUpper()))
		                        .Select(x => new PlanliClass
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
		                    // With both boxes empty, every row of the page is kept.
		                    resul = contents
		                        .Select(x => new PlanliClass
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
		    
		                            FirmaNo = x .FirmaNo
		                        }).Distinct().ToList();
		                }

		                // This must advance in step with i so that each request asks for the next
		                // block of ten.
		                yenisira = yenisira + 10;
		                foreach (PlanliClass rs in resul)
		                {
		                    // The depot number is captured before rakam is reused below as a
		                    // temporary for the running counter.
		                    int rakam = rs.DepoNumarasi;
		                    SprModell sp = new SprModell();

		                    sp.EvrakSira = rs.EvrakSira;
		                    sp.CariKod = rs.MusteriKodu;
		                    sp.CariUnvan = rs.CariAdi;
		                    sp.EvrakSeri = rs.EvrakSeri;
		                    sp.DovizCinsi = rs.DovizCinsi.ToString();
		                    sp.DovizKuru = rs.DovizKuru.ToString();
		                    // A payment plan of 0 is shown as cash ("Peşin"); any other value is
		                    // shown as "Ödemeli".
		                    sp.OdemePlani = rs.OdemePlani == 0 ? "Peşin" : "Ödemeli";
		                    sp.DepoAdi = rs.DepoAdi;
		                    sp.DepoId = rakam.ToString();
		                    // The date goes to a string and is parsed back, then shown as
		                    // day.month.four-digit year. A value that DateTime.Parse cannot read
		                    // throws and ends the whole listing.
		                    sp.Tarih = DateTime.Parse(rs.SiparisTarihi.ToString()).ToString("dd.MM.yyyy");
		                    sp.FirmaAdi = rs.FirmaAdi;
		                    sp.FirmaNo = rs.FirmaNo.ToString();
		                    sp.SiparisToplami = rs.SiparisTutari.ToString();
		                    // sayac runs across all pages rather than restarting on each one, so
		                    // rows are numbered 1, 2, 3 and so on in download order.
		                    sp.EklemeID = sayac;
		                    rakam = sayac;
		                    sayac = rakam + 1;

		                    eklenen.Add(sp);
		                }
		            }

		            // The spinner is stopped and the list is shown only after every page has been
		            // fetched.
		            indi.IsRunning = false;

		            Liste_Cariler.ItemsSource = eklenen;
		        }
		        catch (Exception e)
		        {
		            EntryDepo.Text = e.Message;
		        }
		    }
		    else
		    {
		        // Any picker index other than 0 just clears the list.
		        Liste_Cariler.ItemsSource = null;
		    }
        }
		void BtnIleri_Clicked(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Runs again whenever the user returns from the depot or customer page, so the boxes pick
		/// up a depot chosen there through the static Depos.depo_adi.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			var ayar = (await App.Database.VerileriGetirAsync()).First();
			// Null values become "" so that the both-empty branch of Listele can match.
			EntryCari.Text = ayar.CariAdi != null ? ayar.CariAdi : "";
			EntryDepo.Text = Depos.depo_adi != null ? Depos.depo_adi : "";
		}

		void PickerPlanlisatis_SelectedIndexChanged (object sender, EventArgs e)
		{
		}

		void EntryDepo_TextChanged (object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			// Each keystroke starts a new, unawaited listing.
			Listele();
		}

		void EntryCari_TextChanged (object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			Listele();
		}

		/// <summary>
		/// The tapped item is a SprModell built in Listele. Its DepoId string came from
		/// DepoNumarasi, so int.Parse gets back the original number.
		/// </summary>
		async void Liste_Cariler_ItemTapped (object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			SprModell seciliItem = e.Item as SprModell;
			var liste = await App.Database.VerileriGetirAsync();
			// Only the first settings row is updated: it is reloaded by its ID, changed and saved
			// before navigating.
			var ayar = await App.Database.IDileGetirAsync(liste.First().ID);
			ayar.CariKodu = seciliItem.CariKod;
			ayar.depoID = int.Parse(seciliItem.DepoId);
			ayar.depoAdi = seciliItem.DepoAdi;
			await App.Database.KaydetAsync(ayar);

			secilen_cari = seciliItem.CariUnvan;
			secilen_cari_kod = seciliItem.CariKod;
			depoo = seciliItem.DepoAdi;
			evrakSeri = seciliItem.EvrakSeri;
			evrakNo = seciliItem.EvrakSira.ToString();

			// PlanliSts2 is pushed after the static fields are set, so it sees this selection.
			Navigation.PushAsync (new PlanliSts2());
		}

		void BtnCari_Clicked (object sender, EventArgs e)
		{
			// The current customer text is handed to the customer page as its starting value.
			Navigation.PushAsync (new Ortak.Cariler (EntryCari.Text));
		}

		void BtnDepo_Clicked (object sender, EventArgs e)
		{
			Navigation.PushAsync (new Depolar.Depos ());
		}

	

		void BtnTemizle_Clicked (object sender, EventArgs e)
		{
			Temizle ();
		}

		/// <summary>
		/// Resetting the boxes to "" fires their text-change handlers, which then list without
		/// filters.
		/// </summary>
		void Temizle ()
		{
			PickerPlanlisatis.SelectedIndex = 0;
			EntryDepo.Text = "";
			EntryCari.Text = "";
		}
	}
}
