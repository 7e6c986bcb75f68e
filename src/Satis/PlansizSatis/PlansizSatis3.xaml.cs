/*
 * Shows the totals of an unplanned sale and, when confirmed, saves it to a remote HTTP API through
 * a chain of GET requests. The constructor fills the subtotal, tax and grand total fields from
 * static state kept by PlansizSatis2. It also starts a check that ends the app if the account's
 * online code on the server differs from the one stored locally. On confirm, the page reads the
 * local settings row and fetches the last document numbers. It then posts either a customer
 * account movement with summed taxes or a dispatch header, chosen by the Irsaliyemi setting,
 * followed by one stock movement per line and the document notes. After a successful save, or when
 * the user confirms leaving, the shared lists and the local settings row are cleared and
 * navigation returns to the root page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using RenraZo.Modull;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.Satis.PlansizSatis
{
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PlansizSatis3 : ContentPage
{
public double top_tutar;

/// <summary>
/// Grand total set by Hesaplama_Plansiz; Entry_Iskonto_TextChanged subtracts the discount from it,
/// so it must hold the undiscounted value.
/// </summary>
public decimal? gnlToplam;

public bool irsaliyemii;

/// <summary>
/// Holds Siparis_Model lines; the save loops cast each element to that type, so any other element
/// type throws InvalidCastException there.
/// </summary>
public ArrayList _veriler;

public string terminal_serisi;

/// <summary>
/// InitializeComponent must run before Hesaplama_Plansiz, which writes to the named Entry controls.
/// Kontrol is async void and is not awaited, so the constructor carries on while the session check
/// runs.
/// </summary>
public PlansizSatis3 (ArrayList list)
	{
		{
			{
				decimal sifir = default (decimal);
				gnlToplam = new decimal?(sifir);
			}
			irsaliyemii = PlansizSatis1.irsaliyemi;
			_veriler = new ArrayList();
			terminal_serisi = "";
			InitializeComponent ();
			Kontrol();
			_veriler = list;
			Hesaplama_Plansiz();
			BtnOnay.Clicked += BtnOnay_Clicked;
			BtnCikiss.Clicked += BtnCikiss_Clicked;
			BtnIptal.Clicked += BtnIptal_Clicked;
		}
	}
	/// <summary>
	/// Compares the OnlineKod of each record the server returns for the stored login with the
	/// locally stored OnlineKod. Any mismatch shows an alert and then ends the process. First()
	/// throws when the settings table is empty.
	/// </summary>
	private async void Kontrol()
	{
		global::System.Collections.Generic.List<global::RenraZo.Modull.Ayar2> dataAyar = await App.Database.VerileriGetirAsync();
		global::System.Net.Http.HttpClient client = new global::System.Net.Http.HttpClient();
		client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
		string link = "http://api.vendor.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + 
			global::System.Linq.Enumerable.First(dataAyar).login_kul_adi + 
			"&kul_sifre=" + 
			Sifrele.DBTencrypt(global::System.Linq.Enumerable.First(dataAyar).login_sifre) + 
			"&veriTabaniYolu=" + 
			Sifrele.DBTencrypt("203.0.113.10") + 
			"&databaseAdi=panel_db" + 
			"&user=panel_user" + 
			"&sifre=" + 
			Sifrele.DBTencrypt("<PANEL_DB_PASSWORD>");
		string veri_panel = await client.GetStringAsync(link);
		global::System.Collections.Generic.List<global::RenraZo.Modull.YonetimPanel> veriler = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::System.Collections.Generic.List<global::RenraZo.Modull.YonetimPanel>>(veri_panel);
		foreach (var item in veriler)
		{
			if (item.OnlineKod != global::System.Linq.Enumerable.First(dataAyar).OnlineKod)
			{
				await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
				global::System.Diagnostics.Process.GetCurrentProcess().Kill();
			}
		}
	}
	/// <summary>
	/// Pushes a fresh PlansizSatis2 onto the stack instead of popping back to the earlier instance.
	/// </summary>
	private async void BtnIptal_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new PlansizSatis2(""));
	}
	private async void BtnCikiss_Clicked(object sender, EventArgs e)
	{
		await BackButtonPressed();
	}
	/// <summary>
	/// Saves the sale: first the document numbers, then the header or account movement, then the
	/// lines, then the notes. Any exception inside the outer try leaves the page as it was and
	/// shows the message.
	/// </summary>
	private async void BtnOnay_Clicked(object sender, EventArgs e)
	{
		// Disabled so a second tap cannot start a parallel save; both the error path and the
		// success path turn it back on.
		BtnOnay.IsEnabled = false;
		UserDialogs.Instance.ShowLoading("İşlem kaydediliyor...", MaskType.Clear);
		List<Ayar2> dataAyar = await App.Database.VerileriGetirAsync();
		terminal_serisi = dataAyar.First().TerminalSeri == null ? "" : dataAyar.First().TerminalSeri;
		string sonevrakserino = "";
		string soncarievrak = "";
		double cha_vergi1 = 0;
		double cha_vergi2 = 0;
		double cha_vergi3 = 0;
		double cha_vergi4 = 0;
		string fat_uuid = "";
		HttpClient client = new HttpClient();
		client.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
		try
		{
			// Each entry overwrites sonevrakserino and soncarievrak, so only the last entry's
			// responses are kept.
			foreach (SprModell i in PlansizSatis1.sayfa_bilgileri)
			{
				// Irsaliyemi is stored as text; only the exact value "false" takes this branch,
				// and any other value, including the empty string written by VeritabaniTemizle,
				// takes the else branch.
				if ((await App.Database.VerileriGetirAsync()).First().Irsaliyemi == "false")
				{
					string link_evrak_plansiz_son_evraknumarası = "http://api.vendor.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?&tip=1&cins=0&evrakTip=4&evraknoSeri=" + 
						i.EvrakSeri + 
						"&evraknoSira=" + 
						i.EvrakSira + 
						"&veriTabaniYolu=" + 
						dataAyar.First().VeriTabaniYolu + 
						"&databaseAdi=" + 
						MainPage.veritabaniAdi + 
						"&user=" + 
						dataAyar.First().KullanicAdi + 
						"&sifre=" + 
						dataAyar.First().Sifre;
					sonevrakserino = await client.GetStringAsync(link_evrak_plansiz_son_evraknumarası);
				}
				else
				{
					string link_evrak_plansiz_son_evraknumarası = "http://api.vendor.example/api/DoraFonksiyon/StokHareketleriSonEvrakNo/?tip=1&cins=0&evrakTip=1&evraknoSeri=" + 
						i.EvrakSeri + 
						"&evraknoSira=" + 
						i.EvrakSira + 
						"&veriTabaniYolu=" + 
						dataAyar.First().VeriTabaniYolu + 
						"&databaseAdi=" + 
						MainPage.veritabaniAdi + 
						"&user=" + 
						dataAyar.First().KullanicAdi + 
						"&sifre=" + 
						dataAyar.First().Sifre;
					sonevrakserino = await client.GetStringAsync(link_evrak_plansiz_son_evraknumarası);
					string link_son_evraknumarası_carihareket = "http://api.vendor.example/api/DoraFonksiyon/CariHesapSonEvrakNo/?" + 
						"evrakTip=63" + 
						"&evraknoSeri=" + 
						i.EvrakSeri + 
						"&veriTabaniYolu=" + 
						dataAyar.First().VeriTabaniYolu + 
						"&databaseAdi=" + 
						MainPage.veritabaniAdi + 
						"&user=" + 
						dataAyar.First().KullanicAdi + 
						"&sifre=" + 
						dataAyar.First().Sifre;
					soncarievrak = await client.GetStringAsync(link_son_evraknumarası_carihareket);
				}
			}
			// The responses arrive as JSON strings, so quotes become spaces and are trimmed away:
			// "\"42\"" becomes "42".
			sonevrakserino = sonevrakserino.Replace('"', ' ').Trim();
			soncarievrak = soncarievrak.Replace('"', ' ').Trim();
			var evraktip = "";
			if ((await App.Database.VerileriGetirAsync()).First().Irsaliyemi == "false")
			{
				foreach (Siparis_Model item in _veriler)
				{
					string vergi_kontor;
					vergi_kontor = await new HttpClient { DefaultRequestHeaders = { { "User-Agent", "Mozilla" }, } }.GetStringAsync("http://api.vendor.example/api/DoraFonksiyon/ToptanVergi/?stokKodu=" + item.StokKodu + "&veriTabaniYolu=" + dataAyar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + dataAyar.First().KullanicAdi + "&sifre=" + dataAyar.First().Sifre);
					vergi_kontor = vergi_kontor.Replace("\\", " ");
					vergi_kontor = vergi_kontor.Replace('"', ' ').Trim();
					// Adds a share of the line amount by class code. For example, Tutar 200 with
					// code "3" adds 200*8/100 = 16 to cha_vergi3. Code "1" always adds 0, and
					// unknown codes add nothing.
					if (vergi_kontor == "1")
						cha_vergi1 += (item.Tutar * 0) / 100;
					else if (vergi_kontor == "2")
						cha_vergi2 += (item.Tutar * 1) / 100;
					else if (vergi_kontor == "3")
						cha_vergi3 += (item.Tutar * 8) / 100;
					else if (vergi_kontor == "4")
						cha_vergi4 += (item.Tutar * 18) / 100;
				}
				// Runs only for the first entry because of the break at the end of the body.
				foreach (SprModell i in PlansizSatis1.sayfa_bilgileri)
				{
					evraktip = "63";
					{
						HttpClient client_plans_2 = new HttpClient();
						client_plans_2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
						string evrakno_carihareket = "http://api.vendor.example/api/DoraFonksiyon/CariHesapSonEvrakNo/?" + 
							"evrakTip=63" + 
							"&evraknoSeri=" + 
							i.EvrakSeri + 
							"&veriTabaniYolu=" + 
							dataAyar.First().VeriTabaniYolu + 
							"&databaseAdi=" + 
							MainPage.veritabaniAdi + 
							"&user=" + 
							dataAyar.First().KullanicAdi + 
							"&sifre=" + 
							dataAyar.First().Sifre;
						string sonEvrakNo = await client_plans_2.GetStringAsync(evrakno_carihareket);
						// Convert.ToInt32 accepts surrounding whitespace, so "\"17\"" becomes " 17
						// " and parses to 17. Non-numeric text throws FormatException, which the
						// outer catch reports.
						int evrakno = Convert.ToInt32(sonEvrakNo.Replace('"', ' '));
						// Meblag is the subtotal as displayed in the N format, so it includes
						// neither the tax nor any discount typed by the user.
						string cari_hareket = "http://api.vendor.example/api/DoraFonksiyon/CariHesapHareketleriKayit/?CariKod=" + 
							dataAyar.First().CariKodu + 
							"&Tarih=" + 
							i.Tarih.ToString() + 
							"&Evraktip=" + 
							evraktip + 
							"&Meblag=" + 
							Entry_Ara_Toplam.Text + 
							"&DovizKur=1" + 
							"&Aciklama=" + 
							"&EvrakNoSeri=" + 
							i.EvrakSeri + 
							"&EvrakNoSira=" + 
							evrakno.ToString() + 
							"&CariCinsi=6" + 
							"&CariTip=0" + 
							"&BelgeTarihi=" + 
							i.Tarih + 
							"&ChaDCins=0" + 
							"&ChaKarsiDCinsi=0" + 
							"&Cha_Vergi1=" + 
							cha_vergi1.ToString() + 
							"&Cha_Vergi2=" + 
							cha_vergi2.ToString() + 
							"&Cha_Vergi3=" + 
							cha_vergi3.ToString() + 
							"&Cha_Vergi4=" + 
							cha_vergi4.ToString() + 
							"&NormalIade=0" + 
							"&HareketGuid=" + 
							"&veriTabaniYolu=" + 
							dataAyar.First().VeriTabaniYolu + 
							"&databaseAdi=" + 
							MainPage.veritabaniAdi + 
							"&user=" + 
							dataAyar.First().KullanicAdi + 
							"&sifre=" + 
							dataAyar.First().Sifre;
						// The response is kept as fat_uuid and sent with every stock movement
						// posted below.
						fat_uuid = await client.GetStringAsync(cari_hareket);
					}
					break;
				}
			}
			else
			{
				// Posts the header once, for the first entry only, using the trimmed sequence
				// number fetched earlier.
				foreach (SprModell i in PlansizSatis1.sayfa_bilgileri)
				{
					string link_ırsaliyecheader_kaydet = "http://api.vendor.example/api/DoraFonksiyon/EIrsaliyeDetayEkle/?" + 
						"&evrakTip=1" + 
						"&evrakNoSeri=" + 
						i.EvrakSeri + 
						"&evrakNoSira=" + 
						sonevrakserino + 
						"&veriTabaniYolu=" + 
						dataAyar.First().VeriTabaniYolu + 
						"&databaseAdi=" + 
						MainPage.veritabaniAdi + 
						"&user=" + 
						dataAyar.First().KullanicAdi + 
						"&sifre=" + 
						dataAyar.First().Sifre;
					await client.GetStringAsync(link_ırsaliyecheader_kaydet);
					break;
				}
			}
			// Only the first entry is processed because of the break at the end. Each order line
			// becomes one stock movement request.
			foreach (SprModell i in PlansizSatis1.sayfa_bilgileri)
			{
				// evraktip is reused here to carry the entry's EvrakSira, which is sent as
				// sth_evraknoSira.
				evraktip = i.EvrakSira.ToString();
				foreach (Siparis_Model item in _veriler)
				{
					string depono = dataAyar.FirstOrDefault().depoID.ToString() == null ? "" : dataAyar.FirstOrDefault().depoID.ToString();
					string link_evrak_irsaliyeli_detay_kaydet;
					string plans_kontrol = "";
					link_evrak_irsaliyeli_detay_kaydet = "http://api.vendor.example/api/DoraFonksiyon/StokHareketKaydet/?DBCno=0" + 
					"&Tarih=" + i.Tarih.ToString() + 
					"&DBCno=0" + 
					"&StokKod=" + item.StokKodu + 
					"&Evraktip=" + 
					(dataAyar.First().Irsaliyemi == "true" ? 1 : 4) + 
					"&Miktar=" + item.Miktar.ToString() + 
					"&NormalIade=0" + 
					"&EvrakNoSeri=" + i.EvrakSeri + 
					"&EvrakNoSira=" + sonevrakserino + 
					"&Cins=0" + 
					"&Tip=1" + 
					"&CariKodu=" + dataAyar.First().CariKodu + 
					"&BelgeNo=" + i.BelgeNo + 
					"&OdemeOP=" + i.OdemePlani + 
					"&DepoNo=" + depono + 
					"&SrmMerkezi=" + i.SorumluMerkezi + 
					"&GirisDepoId=" + depono + 
					"&CikisDepoId=" + depono + 
					"&Tutar=" + item.Tutar.ToString() + 
					"&siparistipi=plansiz" + 
					"&HareketGuid=" + plans_kontrol + 
					"&sth_evraknoSira=" + evraktip + 
					"&fat_uuid=" + fat_uuid + 
					"&veriTabaniYolu=" + dataAyar.First().VeriTabaniYolu + 
					"&databaseAdi=" + MainPage.veritabaniAdi + 
					"&user=" + dataAyar.First().KullanicAdi + 
					"&sifre=" + dataAyar.First().Sifre;
					plans_kontrol = await client.GetStringAsync(link_evrak_irsaliyeli_detay_kaydet);
				}
				// If fetching or saving the notes fails, the loop ends silently and the save is
				// still reported as successful.
				try
				{
					HttpClient client2 = new HttpClient();
					client2.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
					string aciklama1 = "";
					string aciklama2 = "";
					string aciklama3 = "";
					// Null entries become empty strings because Uri.EscapeDataString throws on
					// null.
					aciklama1 = EntryAciklama1.Text == null ? "" : EntryAciklama1.Text;
					aciklama2 = EntryAciklama2.Text == null ? "" : EntryAciklama2.Text;
					aciklama3 = EntryAciklama3.Text == null ? "" : EntryAciklama3.Text;
					string acklm_link = "http://api.vendor.example/api/DoraFonksiyon/EvrakAciklamaEvrakNo/?evrakseri=" + i.EvrakSeri + "&veriTabaniYolu=" + dataAyar.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + dataAyar.First().KullanicAdi + "&sifre=" + dataAyar.First().Sifre;
					string evrak_sira_result = await client2.GetStringAsync(acklm_link);
					string aciklama_kaydet = "http://api.vendor.example/api/DoraFonksiyon/EvrakAciklamaEklemePro/?" + 
					"evraktip=" + (dataAyar.First().Irsaliyemi == "true" ? 1 : 4) + 
					"&evrakseri=" + i.EvrakSeri + 
					"&evraksira=" + evrak_sira_result + 
					"&acik1=" + Uri.EscapeDataString(aciklama1) + 
					"&acik2=" + Uri.EscapeDataString(aciklama2) + 
					"&acik3=" + Uri.EscapeDataString(aciklama3) + 
					"&veriTabaniYolu=" + dataAyar.First().VeriTabaniYolu + 
					"&databaseAdi=" + MainPage.veritabaniAdi + 
					"&user=" + dataAyar.First().KullanicAdi + 
					"&sifre=" + dataAyar.First().Sifre;
					await client2.GetStringAsync(aciklama_kaydet);
				}
				catch
				{
					break;
				}
				break;
			}
		}
		catch (Exception exc)
		{
			// Restores the button and hides the loading mask; the lines and totals stay on the
			// page so the user can retry.
			BtnOnay.IsEnabled = true;
			UserDialogs.Instance.HideLoading();
			await DisplayAlert("Uyarı", exc.Message, "TAMAM");
			return;
		}
		// Clears the shared static lists and tax totals so the next sale starts empty.
		await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");
		_veriler.Clear();
		PlansizSatis2.stok_bilgileri.Clear();
		PlansizSatis2.toplamvergi = 0;
		PlansizSatis2.liste_satir_vergi = 0;
		// VeritabaniTemizle is async void and is not awaited, so PopToRootAsync can run before the
		// settings row is written.
		VeritabaniTemizle();
		BtnOnay.IsEnabled = true;
		UserDialogs.Instance.HideLoading();
		await Navigation.PopToRootAsync();
	}
	private void Hesaplama_Plansiz()
	{
		decimal? araToplam = 0;
		foreach (Siparis_Model item in PlansizSatis2.stok_bilgileri)
		{
			araToplam += decimal.Parse(item.listedeki_satir_sayisi_toplam_tutar);
		}
		Entry_Ara_Toplam.Text = string.Format("{0:N}", araToplam);
		Entry_KDV.Text = string.Format("{0:N}", PlansizSatis2.toplamvergi);
		Entry_Genel_Toplam.Text = string.Format("{0:N}", (araToplam + PlansizSatis2.toplamvergi));
		gnlToplam = (araToplam + PlansizSatis2.toplamvergi);
	}
	/// <summary>
	/// Only an "EVET" answer clears the lines and settings and returns to root; "HAYIR" leaves
	/// everything as it is.
	/// </summary>
	public async Task BackButtonPressed()
	{
		if (await DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
		{
			_veriler.Clear();
			VeritabaniTemizle();
			await Navigation.PopToRootAsync();
		}
	}
	/// <summary>
	/// Blanks the customer, stock, cost center, staff and barcode fields of the first settings row,
	/// resets depoID to 1 and clears Irsaliyemi. Login and connection fields are left untouched.
	/// </summary>
	private async void VeritabaniTemizle()
	{
		List<Ayar2> dataAyar = await App.Database.VerileriGetirAsync();
		Ayar2 veri = await App.Database.IDileGetirAsync(dataAyar.First().ID);
		veri.CariAdi = "";
		veri.CariKodu = "";
		veri.CariBakiye = "";
		veri.CariTelefon = "";
		veri.StokAdi = "";
		veri.StokKodu = "";
		veri.Birim = "";
		veri.BirimFiyati = "";
		veri.SorM_Adi = "";
		veri.SorM_Kodu = "";
		veri.Personel_Adi = "";
		veri.Personel_Kodu = "";
		veri.Barkodu = "";
		veri.Vergi = 0;
		veri.depoID = 1;
		veri.depoAdi = "";
		veri.Irsaliyemi = "";
		await App.Database.KaydetAsync(veri);
	}
	/// <summary>
	/// Treats the entry as a percentage of subtotal plus tax. For example, with subtotal 150, tax
	/// 27 and gnlToplam 177, the text "10" gives 0.10 and (150+27)*0.10 = 17.7, so the field shows
	/// 159.30. An empty entry or "0" shows gnlToplam again, and parse errors are swallowed, leaving
	/// the previous text.
	/// </summary>
	private void Entry_Iskonto_TextChanged(object sender, TextChangedEventArgs e)
	{
		try
		{
			if (Entry_Iskonto.Text != "0" && Entry_Iskonto.Text != "")
			{
				decimal iskonto = Convert.ToDecimal(Entry_Iskonto.Text) / 100;
				decimal _toplam = (decimal.Parse(Entry_Ara_Toplam.Text) + decimal.Parse(Entry_KDV.Text)) * iskonto;
				Entry_Genel_Toplam.Text = string.Format("{0:N}", (gnlToplam - _toplam));
			}
			else
			{
				Entry_Genel_Toplam.Text = string.Format("{0:N}", gnlToplam);
			}
		}
		catch
		{
		}
	}
}
}
