/*
 * Records a return (iade) from items gathered on the earlier return pages and shows its subtotal,
 * tax and grand total. The constructor starts a background session check, takes the item list and
 * fills the totals. The confirm button then sends a series of web-service GET requests in order:
 * look up the document number, post either a current-account movement (with tax totals) or a
 * dispatch detail, post one stock movement per item, then add optional description lines. On
 * success it clears the state shared with Iade2, resets the local settings row and returns to the
 * root page.
 */
using RenraZo.Modull;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace RenraZo.Satis.Iade
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Iade3 : ContentPage
	{
		public double top_tutar;
		/// <summary>
		/// Holds subtotal plus tax as computed at load, so the discount handler always subtracts
		/// from this base rather than from the already discounted text.
		/// </summary>
		public decimal? gnlToplam = 0;
		/// <summary>
		/// Copied from the static Iade1.irsaliyemi once, when the page instance is created.
		/// </summary>
		public bool irsaliyemii = Iade1.irsaliyemi;
		/// <summary>
		/// Replaced by the constructor argument, and each element is cast to Siparis_Model when
		/// posting, so the list must contain only that type.
		/// </summary>
		public ArrayList _veriler = new ArrayList();

		/// <summary>
		/// Filled from the settings row on confirm, and used as the series for the description
		/// requests.
		/// </summary>
		public string terminal_serisi = "";

		public Iade3(ArrayList list)
		{
			InitializeComponent();

			// Kontrol is async void and not awaited, so the session check runs while the
			// constructor goes on to fill the totals and wire the buttons.
			Kontrol();

			_veriler = list;
			Hesaplama_Plansiz();
			BtnOnay.Clicked += BtnOnay_Clicked;
			BtnCikiss.Clicked += BtnCikiss_Clicked;
			BtnIptal.Clicked += BtnIptal_Clicked;
		}

		/// <summary>
		/// Fetches the account's panel records and compares each OnlineKod with the one stored
		/// locally. Any mismatch shows an alert and then ends the process.
		/// </summary>
		private async void Kontrol()
		{
			List<Ayar2> Degerler = await App.Database.VerileriGetirAsync();

			HttpClient GelenClient = new HttpClient();
			GelenClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
			string GelenURL = "http://service.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + Degerler.First().login_kul_adi +
				 "&kul_sifre=" + Sifrele.DBTencrypt(Degerler.First().login_sifre) + "&veriTabaniYolu=" + Sifrele.DBTencrypt("203.0.113.10") +
				 "&databaseAdi=panel_db&user=panel_user&sifre=" + Sifrele.DBTencrypt("YOUR_PANEL_DB_PASSWORD");

			var content = await GelenClient.GetStringAsync(GelenURL);
			List<YonetimPanel> post = Newtonsoft.Json.JsonConvert.DeserializeObject<List<YonetimPanel>>(content);
			foreach (YonetimPanel Gelen in post)
			{
				if (Gelen.OnlineKod != Degerler.First().OnlineKod)
				{
					await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
					System.Diagnostics.Process.GetCurrentProcess().Kill();
				}
			}
		}

		private async void BtnIptal_Clicked(object sender, EventArgs e)
		{
			// Pushes a fresh Iade2 onto the stack rather than popping back to the existing one.
			await Navigation.PushAsync(new Iade2(""));
		}

		private async void BtnCikiss_Clicked(object sender, EventArgs e)
		{
			await this.BackButtonPressed();
		}

		private async void BtnOnay_Clicked(object sender, EventArgs e)
		{
			// Disabled to block double submission, and re-enabled on both the success path and the
			// catch path.
			BtnOnay.IsEnabled = false;
			Acr.UserDialogs.UserDialogs.Instance.ShowLoading("İade işleminiz gerçekleştiriliyor...", Acr.UserDialogs.MaskType.Clear);

			List<Ayar2> liste = await App.Database.VerileriGetirAsync();

			terminal_serisi = liste.First().TerminalSeri ?? "";

			string sonevrakserino = "";
			double cha_vergi1 = 0, cha_vergi2 = 0, cha_vergi3 = 0, cha_vergi4 = 0;
			string fat_uuid = "";

			HttpClient client3 = new HttpClient();
			client3.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

			try
			{
				// Every entry sends a request, but only the last response survives in
				// sonevrakserino; the branch picks evrakTip 4 when Irsaliyemi is exactly "false",
				// otherwise 1.
				foreach (SprModell data in Iade1.sayfa_bilgileri)
				{
					string gelen;
					if (((await App.Database.VerileriGetirAsync()).First().Irsaliyemi) == "false")
					{
						gelen = "http://service.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?&tip=1&cins=0&evrakTip=4&evraknoSeri=" + data.EvrakSeri + "&evraknoSira=" + data.EvrakSira + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
					}
					else
					{
						gelen = "http://service.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=1&cins=0&evrakTip=1&evraknoSeri=" + data.EvrakSeri + "&evraknoSira=" + data.EvrakSira + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
					}
					sonevrakserino = await client3.GetStringAsync(gelen);
				}

				// Strips the JSON quote characters, so a response of "\"42\"" becomes 42 for use
				// as EvrakNoSira.
				sonevrakserino = sonevrakserino.Replace('"', ' ').Trim();

				string evraktip;

				// Only the exact string "false" takes the current-account path; any other value,
				// including the empty string left by VeritabaniTemizle, takes the dispatch path.
				if ((await App.Database.VerileriGetirAsync()).First().Irsaliyemi == "false")
				{
					HttpClient client2 = new HttpClient();
					client2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

					foreach (Siparis_Model item in _veriler)
					{
						string vergi_kodu = await client2.GetStringAsync("http://service.example/api/DoraFonksiyon/ToptanVergi/?stokKodu=" + item.StokKodu + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "");
						vergi_kodu = vergi_kodu.Replace(@"\", " ");
						vergi_kodu = vergi_kodu.Replace('"', ' ').Trim();

						// Each stock code's tax class adds a share of the item's Tutar to one
						// bucket: for example, Tutar 50 with code "3" adds 50 * 8 / 100 = 4 to
						// cha_vergi3. Unknown codes add nothing.
						if (vergi_kodu == "1")
						{
							cha_vergi1 = cha_vergi1 + item.Tutar * 0 / 100;
						}
						else if (vergi_kodu == "2")
						{
							cha_vergi2 = cha_vergi2 + item.Tutar * 1 / 100;
						}
						else if (vergi_kodu == "3")
						{
							cha_vergi3 = cha_vergi3 + item.Tutar * 8 / 100;
						}
						else if (vergi_kodu == "4")
						{
							cha_vergi4 = cha_vergi4 + item.Tutar * 18 / 100;
						}
					}

					evraktip = "63";

					// The break at the end means only the first page-info entry is used.
					foreach (SprModell data in Iade1.sayfa_bilgileri)
					{

						List<Ayar2> Ayar = await App.Database.VerileriGetirAsync();

						HttpClient client5 = new HttpClient();
						client5.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

						var WebServis = "http://service.example/api/DoraFonksiyon/CariHesapSonEvrakNo/?evrakTip=63" + "&evraknoSeri=" + data.EvrakSeri + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

						// Fetches the next sequence number for type 63 in this series;
						// Convert.ToInt32 throws if the trimmed response is not numeric, and the
						// outer catch then shows the message.
						var autoincrement = Convert.ToInt32((await client5.GetStringAsync(WebServis)).Replace('"', ' '));

						// Meblag is the subtotal exactly as displayed, so it keeps the "N"
						// format's group separators.
						string url28 = "http://service.example/api/DoraFonksiyon/CariHesapHareketleriKayit/?CariKod=" + liste.First().CariKodu + "&Tarih=" + data.Tarih + "&Evraktip=" + evraktip + "&Meblag=" + Entry_Ara_Toplam.Text + "&DovizKur=1&Aciklama=&EvrakNoSeri=" + data.EvrakSeri + "&EvrakNoSira=" + autoincrement + "&CariCinsi=6&CariTip=0&BelgeTarihi=" + data.Tarih + "&ChaDCins=0&ChaKarsiDCinsi=0&Cha_Vergi1=" + cha_vergi1 + "&Cha_Vergi2=" + cha_vergi2 + "&Cha_Vergi3=" + cha_vergi3 + "&Cha_Vergi4=" + cha_vergi4 + "&NormalIade=1&HareketGuid=" + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
							 "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

						// The response is kept as fat_uuid and passed to every stock movement
						// below; on the dispatch path it stays empty.
						fat_uuid = await client3.GetStringAsync(url28);
						break;
					}
				}

				else
				{
					// Adds a type-13 dispatch detail for the first entry only, numbered with the
					// sequence fetched earlier.
					foreach (SprModell data in Iade1.sayfa_bilgileri)
					{
						string e_irsaliye = "http://service.example/api/DoraFonksiyon/EIrsaliyeDetayEkle/?&evrakTip=13&evrakNoSeri=" + data.EvrakSeri + "&evrakNoSira=" + sonevrakserino + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

						await client3.GetStringAsync(e_irsaliye);

						break;
					}
				}

				// As above, only the first page-info entry is used, and one stock movement is
				// posted for each item.
				foreach (SprModell data in Iade1.sayfa_bilgileri)
				{
					string evrak_sira = data.EvrakSira + "";

					foreach (Siparis_Model item in _veriler)
					{
						// Evraktip 13 with Tip 0 when Irsaliyemi is "true", otherwise Evraktip 4
						// with Tip 1; all three depot fields use the same settings depot.
						string depo_no = liste.FirstOrDefault().depoID.ToString() ?? "";
						string sonuc = "";

						string url = "http://service.example/api/DoraFonksiyon/StokHareketKaydet/?DBCno=0&Tarih=" + data.Tarih
						+ "&DBCno=0&StokKod=" + item.StokKodu + "&Evraktip=" + (liste.First().Irsaliyemi == "true" ? 13 : 4) + "&Miktar=" + item.Miktar + "&NormalIade=1&EvrakNoSeri=" + data.EvrakSeri + "&EvrakNoSira=" + sonevrakserino + "&Cins=0&Tip=" + (liste.First().Irsaliyemi == "true" ? 0 : 1) + "&CariKodu=" + data.CariKod + "&BelgeNo=" + data.BelgeNo + "&OdemeOP=0&DepoNo=" + depo_no + "&SrmMerkezi=" + liste.First().SorM_Kodu + "&GirisDepoId=" + depo_no + "&CikisDepoId=" + depo_no + "&Tutar=" + item.Tutar + "&siparistipi=plansiz" + "&HareketGuid=" + sonuc + "&sth_evraknoSira=" + evrak_sira + "&fat_uuid=" + fat_uuid + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";

						sonuc = await client3.GetStringAsync(url);

					}
					break;
				}

				// Description failures are swallowed by this inner catch, so the return still
				// counts as saved.
				try
				{
					HttpClient client4 = new HttpClient();
					client4.DefaultRequestHeaders.Add("User-Agent", "Mozilla");

					string aciklama1 = "", aciklama2 = "", aciklama3 = "";

					aciklama1 = EntryAciklama1.Text ?? "";
					aciklama2 = EntryAciklama2.Text ?? "";
					aciklama3 = EntryAciklama3.Text ?? "";

					string evrak_sira_url = "http://service.example/api/DoraFonksiyon/EvrakAciklamaEvrakNo/?evrakseri=" + terminal_serisi + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
					// The returned document sequence is inserted into the next URL unchanged,
					// while the user's text is escaped with Uri.EscapeDataString.
					var veri = await client4.GetStringAsync(evrak_sira_url);

					string gelen1 = "http://service.example/api/DoraFonksiyon/EvrakAciklamaEklemePro/?evraktip=" + (liste.First().Irsaliyemi == "true" ? 13 : 4) + "&evrakseri=" + terminal_serisi + "&evraksira=" + veri + "&acik1=" + Uri.EscapeDataString(aciklama1) + "&acik2=" + Uri.EscapeDataString(aciklama2) + "&acik3=" + Uri.EscapeDataString(aciklama3) + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre + "";
					await client4.GetStringAsync(gelen1);
				}
				catch { }

				await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");

				// Clearing the static Iade2 state here keeps the next return from starting with
				// the lines and tax of this one.
				_veriler.Clear();

				Iade2.stok_bilgileri.Clear();
				Iade2.toplamvergi = 0;
				Iade2.liste_satir_vergi = 0;
				// Not awaited, so navigation to the root can happen before the reset row is saved.
				VeritabaniTemizle();

				BtnOnay.IsEnabled = true;
				Acr.UserDialogs.UserDialogs.Instance.HideLoading();
				await Navigation.PopToRootAsync();
			}
			catch (Exception ex)
			{
				BtnOnay.IsEnabled = true;
				Acr.UserDialogs.UserDialogs.Instance.HideLoading();
				await DisplayAlert("Uyarı", ex.Message, "TAMAM");
			}
		}

		private void Hesaplama_Plansiz()
		{
			decimal? araToplam = 0M;
			foreach (Siparis_Model siparislerModel in Iade2.stok_bilgileri)
				araToplam = araToplam + decimal.Parse(siparislerModel.listedeki_satir_sayisi_toplam_tutar);
			Entry_Ara_Toplam.Text = string.Format("{0:N}", araToplam);
			Entry_KDV.Text = string.Format("{0:N}", Iade2.toplamvergi);
			Entry_Genel_Toplam.Text = string.Format("{0:N}", araToplam + Iade2.toplamvergi);
			this.gnlToplam = araToplam + Iade2.toplamvergi;
		}

		public async System.Threading.Tasks.Task BackButtonPressed()
		{
			// Only "EVET" clears the items and leaves; "HAYIR" stays on the page.
			if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
			{
				_veriler.Clear();

				await Navigation.PopToRootAsync();
			}
		}

		/// <summary>
		/// Blanks the customer, stock, cost-centre and staff selections on the first settings row,
		/// sets the depot back to 1 and Irsaliyemi to "", then saves the row.
		/// </summary>
		private async void VeritabaniTemizle()
		{
			List<Ayar2> liste = await App.Database.VerileriGetirAsync();
			var ayar = await App.Database.IDileGetirAsync(liste.First().ID);

			ayar.CariAdi = "";
			ayar.CariKodu = "";
			ayar.CariBakiye = "";
			ayar.CariTelefon = "";
			ayar.StokAdi = "";
			ayar.StokKodu = "";
			ayar.Birim = "";
			ayar.BirimFiyati = "";
			ayar.SorM_Adi = "";
			ayar.SorM_Kodu = "";
			ayar.Personel_Adi = "";
			ayar.Personel_Kodu = "";
			ayar.Barkodu = "";
			ayar.Vergi = 0;
			ayar.depoID = 1;
			ayar.depoAdi = "";
			ayar.Irsaliyemi = "";
			await App.Database.KaydetAsync(ayar);
		}
		private void Entry_Iskonto_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				// Values of "0" or empty restore the undiscounted grand total.
				if (Entry_Iskonto.Text != "0" && Entry_Iskonto.Text != "")
				{
					var iskonto = (Convert.ToDecimal(Entry_Iskonto.Text) / 100);
					// The discount percent applies to subtotal plus tax, parsed back from the
					// displayed text: 10 with 150.00 and 27.00 removes 17.70, giving 159.30.
					// Unparseable input hits the empty catch and leaves the total unchanged.
					decimal EksilecekTutar = (decimal.Parse(Entry_Ara_Toplam.Text) + decimal.Parse(Entry_KDV.Text)) * iskonto;

					Entry_Genel_Toplam.Text = string.Format("{0:N}", (gnlToplam - EksilecekTutar));
				}
				else
				{
					Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam);
				}

			}
			catch
			{ }
		}
	}
}
