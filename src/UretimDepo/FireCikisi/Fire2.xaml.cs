/*
 * Records a stock exit for a list of items. The user picks a stock by typed code, by barcode scan
 * or from the stock list page, then chooses a unit and a quantity and adds the line to an
 * in-memory list shown in a ListView. The stock code, price and tax code come from the locally
 * stored settings record and from HTTP lookups whose JSON replies are read into view models.
 * Picking a unit fetches that unit's price. Completing posts one stock movement request for each
 * pair of header entry and added line, blanks the stored record and returns to the root page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using RenraZo.Modull;
using RenraZo.Ortak;
using RenraZo.QRServis;
using RenraZo.StokEkleme;
using Newtonsoft.Json;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenraZo.UretimDepo.FireCikisi
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Fire2 : ContentPage
	{
		/// <summary>
		/// Quantity after unit conversion, set by brm and read by Tutar_toplam, so brm must run
		/// first.
		/// </summary>
		public double birim_miktar;
		/// <summary>
		/// Unit rows loaded by Gelen_Stok_Degerleri; brm reads the conversion coefficients only
		/// from the first row.
		/// </summary>
		public List<VeriModel> birimDegerleri = new List<VeriModel>();
		public string donenKatsayi = "1";
		public string stok_ad = "";
		public string gelen_birim_degeri = "";
		public string gelen_sayfa_adi = "";
		public string brim_adi = "";
		public string stk_barcode_stok_adi = "";
		public string vergi = "";
		public string satir_toplami = "";
		public string barkod_kod = "";
		/// <summary>
		/// Header entries passed in by the caller; Btn_Tamamla casts each one to SprModell, so any
		/// other element type fails the whole save.
		/// </summary>
		public ArrayList stok_bilgileri = new ArrayList();
		/// <summary>
		/// Added lines as Siparis_Model, bound directly as the ListView source; positions here
		/// match the list's item indexes.
		/// </summary>
		public ArrayList eklenenler = new ArrayList();
		public string trh = "";
		public double listedeki_satir_sayisi_toplam_tutar;
		/// <summary>
		/// These statics are shared by every instance of the page and keep their values after it
		/// closes, so the tax total carries over between visits.
		/// </summary>
		public static double liste_adet_tutar = 0;
		public static decimal? toplamvergi = new decimal();
		public static decimal? liste_satir_vergi = new decimal();
		public static string Text_stok_degeri = "";
		/// <summary>
		/// Temizle runs before the fields are assigned, so the page starts with empty inputs and an
		/// empty unit picker.
		/// </summary>
		public Fire2(ArrayList lst, string ad)
		{
			InitializeComponent();
			Temizle();
			Liste_stoklar.ItemsSource = null;
			stok_bilgileri = lst;
			gelen_sayfa_adi = ad;
			Entry_kodu.Focus();

			// Butonların komutlarını atadık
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

		/// <summary>
		/// Compares the server's online code for this login with the stored one; any mismatch means
		/// another device signed in, so the user is warned and the process is killed. OnAppearing
		/// does not await it, so it runs alongside the page load.
		/// </summary>
		private async void Kontrol()
		{
			var liste = await App.Database.VerileriGetirAsync();
			HttpClient http = new HttpClient();
			http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
			string urlyonetim = "http://mobil-api.example/api/DoraFonksiyon/YetkiKisimVeritabani2/?kul_adi=" + liste.First().login_kul_adi + "&kul_sifre=" + Sifrele.DBTencrypt(liste.First().login_sifre) + "&veriTabaniYolu=" +
						Sifrele.DBTencrypt("203.0.113.21") + "&databaseAdi=" + "ornek_yonetimdb" + "&user=" + "ornek_kullanici" + "&sifre=" + Sifrele.DBTencrypt("<YONETIM_DB_SIFRESI>");
			var listyonetim = JsonConvert.DeserializeObject<List<YonetimPanel>>(await http.GetStringAsync(urlyonetim));
			foreach (var itemYonetim in listyonetim)
			{
				if (itemYonetim.OnlineKod != liste.First().OnlineKod)
				{
					await DisplayAlert("UYARI", "Bu hesabınıza başka bir cihaz tarafından giriş yapıldı! Uygulamadan Çıkılacak...", "TAMAM");
					System.Diagnostics.Process.GetCurrentProcess().Kill();
				}
			}
		}

		/// <summary>
		/// Runs on first display and again on return from pushed pages such as the stock list, so
		/// the stock chosen there is reloaded from the stored record by Gelen_Stok_Degerleri.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			Kontrol();
			Entry_kodu.Focus();
			Tarih();
			PckrBirim.Items.Clear();
			Gelen_Stok_Degerleri();
		}

		public async Task BackButtonPressed()
		{
			if (await this.DisplayAlert("UYARI", "Çıkış Yapmak İstiyor musunuz!", "EVET", "HAYIR"))
			{
				// VeritabaniTemizle is not awaited, so the blanking save can finish after
				// navigation has started.
				VeritabaniTemizle();
				await Navigation.PopToRootAsync();
			}
		}


		/// <summary>
		/// The button stays disabled while requests run so a second tap cannot post the same lines
		/// twice; every exit path turns it back on.
		/// </summary>
		private async void Btn_Tamamla_Clicked(object sender, EventArgs e)
		{
			try
			{
				Btn_Tamamla.IsEnabled = false;
				var liste = await App.Database.VerileriGetirAsync();
				// With no added lines nothing is posted and the loading indicator is never shown.
				if (eklenenler.Count == 0)
				{
					Btn_Tamamla.IsEnabled = true;
					await DisplayAlert("Uyarı", "Ürün Ekleyiniz.", "TAMAM");
					return;
				}

				string fat_uuid = "";

				// The nested loops send one request per header entry and line pair. With one
				// header entry and three lines, three requests go out, each carrying the header's
				// series, sequence, document number and date with the line's code, quantity and
				// total.
				foreach (SprModell item in stok_bilgileri)
				{
					foreach (Siparis_Model satir in eklenenler)
					{
						var depoid = liste.First().depoID.ToString();
						UserDialogs.Instance.ShowLoading("Fire Çıkışı Yapılıyor...", MaskType.Clear);
						var sthEvraNoSira = item.EvrakSira.ToString();
						HttpClient http = new HttpClient();
						http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
						string HareketGuid = "";
						string url = "http://mobil-api.example/api/DoraFonksiyon/StokHareketKaydet/?&DBCno=0&StokKod=" + satir.StokKodu +
							   "&Evraktip=0&Miktar=" + satir.Miktar + "&NormalIade=0&EvrakNoSeri=" + item.EvrakSeri + "&EvrakNoSira=" + item.EvrakSira +
							   "&Cins=4&Tip=1&CariKodu=&BelgeNo=" + item.BelgeNo +
							   "&OdemeOP=0&DepoNo=" + 1 + "&SrmMerkezi=&Tarih=" + item.Tarih + "&GirisDepoId=" + depoid +
							   "&CikisDepoId=" + depoid + "&Tutar=" + satir.listedeki_satir_sayisi_toplam_tutar +
							   "&HareketGuid=" + HareketGuid + "&sth_evraknoSira=" + sthEvraNoSira + "&fat_uuid=" + fat_uuid +
							  "&veriTabaniYolu=" + liste.First().VeriTabaniYolu + "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
						HareketGuid = await http.GetStringAsync(url);
					}
				}

				await DisplayAlert("Uyarı", "Kaydedildi", "TAMAM");
				// Runs only after every request has succeeded; any failure jumps to the catch and
				// keeps both lists so the user can retry.
				stok_bilgileri.Clear();
				eklenenler.Clear();
				VeritabaniTemizle();
				Btn_Tamamla.IsEnabled = true;
				UserDialogs.Instance.HideLoading();
				await Navigation.PopToRootAsync();
			}
			catch (Exception)
			{
				Btn_Tamamla.IsEnabled = true;
				UserDialogs.Instance.HideLoading();
				await DisplayAlert("Uyarı", "Kayıt İşlemi Başarısız!", "TAMAM");
			}
		}

		/// <summary>
		/// Validates in order code, quantity, then unit. A null code text is not equal to "" and
		/// passes the first check.
		/// </summary>
		private async void Btn_Ekle_Clicked(object sender, EventArgs e)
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
					return;
				}

				if (PckrBirim.SelectedIndex == -1)
				{
					await DisplayAlert("UYARI", "Birim Seçiniz", "TAMAM");
					return;
				}

				// Order matters: brm sets the converted quantity, Tutar_toplam multiplies it by
				// the price, and Vergi_Top turns the tax code into a rate and adds this line's tax
				// to the shared total.
				brm();
				Tutar_toplam();
				Vergi_Top();
				Siparis_Model Mdl = new Siparis_Model();
				Mdl.StokAdi = EntryStokAdi.Text;
				Mdl.StokKodu = Entry_kodu.Text;
				Mdl.BirimFiyati = Entry_Brm_Fiyat.Text;
				Mdl.Miktar = birim_miktar.ToString();
				Mdl.Tutar = liste_adet_tutar;
				// By now Vergi_Top has replaced the code with the rate, so the line stores the
				// rate used later when it is deleted.
				Mdl.VergiOrani = vergi;
				Mdl.BirimAdi = brim_adi;
				Mdl.listedeki_satir_sayisi_toplam_tutar = satir_toplami;
				eklenenler.Add(Mdl);
				yenile();
				Temizle();
				Entry_kodu.Focus();
			}
		}

		private void Btn_Stok_Sec_Clicked(object sender, EventArgs e)
		{
			gelen_sayfa_adi = "";
			// The returned task is not awaited; the chosen stock comes back through the stored
			// record when OnAppearing runs again.
			Navigation.PushAsync(new Ortak.Stoklar(Entry_kodu.Text));
		}

		private async void Liste_stoklar_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// "Kapat" is the cancel button; only "Sil" deletes, and "Silme" closes the sheet with
			// no change.
			string action = await DisplayActionSheet("Detaylar", "Kapat", null, "Silme", "Sil");
			if (action == "Sil")
			{
				// The ListView is bound to eklenenler, so its global index is also the ArrayList
				// position to remove.
				int index = Liste_stoklar.TemplatedItems.GetGlobalIndexOfItem(e.Item);
				Siparis_Model item = e.Item as Siparis_Model;

				// Siliniyor
				toplamvergi = toplamvergi - decimal.Parse(item.Tutar.ToString()) * (decimal.Parse(item.VergiOrani ?? "") / 100);
				eklenenler.RemoveAt(index);
				yenile();
				Temizle();
			}
		}
		/// <summary>
		/// The selection is set to -1 before the items are cleared so no stale unit index survives;
		/// the change handler ignores -1.
		/// </summary>
		private void Temizle()
		{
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
				var liste = await App.Database.VerileriGetirAsync();
				// A null result, as when the scan is closed, does nothing. A thrown scan error
				// shows the "not read" alert.
				string result = await DependencyService.Get<IQrScanningService>().ScanAsync();

				if (result != null)
				{
					try
					{
						HttpClient http = new HttpClient();
						http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
						var url = "http://mobil-api.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + result + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
								   "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
						var stoklistebarcode = JsonConvert.DeserializeObject<VeriModel>(await http.GetStringAsync(url));

						Entry_Miktar.Text = "";
						if (stoklistebarcode != null)
						{
							Entry_Miktar.Text = "";
							Entry_kodu.Text = stoklistebarcode.STOKKODU;
							EntryStokAdi.Text = stoklistebarcode.STOKISMI;
							Entry_Brm_Fiyat.Text = string.Format("{0:N}", stoklistebarcode.FIYAT);
							stok_ad = stoklistebarcode.STOKISMI;
							stk_barcode_stok_adi = stoklistebarcode.STOKISMI;
							vergi = stoklistebarcode.STOKPREKANDEVERGI;
							// Only the first unit name, or "ADET" when it is empty, is offered.
							// Selecting index 0 fires PckrBirim_SelectedIndexChanged, which
							// fetches that unit's price and replaces the formatted list price.
							if (stoklistebarcode.STOKBIRIM1AD == "" || stoklistebarcode.STOKBIRIM1AD == null)
							{
								PckrBirim.Items.Add("ADET");
								PckrBirim.SelectedIndex = 0;
							}
							else
							{
								PckrBirim.Items.Add(stoklistebarcode.STOKBIRIM1AD);
								PckrBirim.SelectedIndex = 0;
							}
						}
						else
						{
							// An empty lookup and a failed request both keep the scanned code in
							// the entry and offer to create the stock.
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
				}
			}
			catch (Exception)
			{
				await DisplayAlert("Barkod", "Okunmadı", "TAMAM");
			}
		}

		/// <summary>
		/// Index 0 takes the typed quantity as is; typing 5 gives 5. Indexes 1 to 3 use the unit-2,
		/// unit-3 and unit-4 coefficients of the first unit row and keep the coefficient in
		/// donenKatsayi. Any other index leaves the previous quantity in place. Text that is not a
		/// number makes double.Parse throw.
		/// </summary>
		private void brm()
		{
			var deger = PckrBirim.SelectedIndex;
			if (deger == 0)
			{
				birim_miktar = double.Parse(Entry_Miktar.Text);
				donenKatsayi = birim_miktar.ToString();
			}

			if (deger == 1)
			{
				birim_miktar = double.Parse(Entry_Miktar.Text) * (-birimDegerleri.First().STOKBIRIM2KATSAYI);
				donenKatsayi = birimDegerleri.First().STOKBIRIM2KATSAYI.ToString();
				brim_adi = PckrBirim.Items[0];
			}

			if (deger == 2)
			{
				birim_miktar = double.Parse(Entry_Miktar.Text) * (-birimDegerleri.First().STOKBIRIM3KATSAYI);
				donenKatsayi = birimDegerleri.First().STOKBIRIM3KATSAYI.ToString();
				brim_adi = PckrBirim.Items[0];
			}

			if (deger == 3)
			{
				birim_miktar = double.Parse(Entry_Miktar.Text) * (-birimDegerleri.First().STOKBIRIM4KATSAYI);
				donenKatsayi = birimDegerleri.First().STOKBIRIM4KATSAYI.ToString();
				brim_adi = PckrBirim.Items[0];
			}
		}

		/// <summary>
		/// On "EVET" the stock-creation page opens with the current code prefilled.
		/// </summary>
		public async Task StokEklemeKisim()
		{
			if (await DisplayAlert("UYARI", "Stok Bulunamadı!Yeni Stok Eklemek İstiyor musunuz!", "EVET", "HAYIR"))
			{
				await Navigation.PushAsync(new StokEkle1(Entry_kodu.Text));
			}
		}

		private void PckrBirim_SelectedIndexChanged(object sender, EventArgs e)
		{
			var deger = PckrBirim.SelectedIndex;
			if (deger > -1)
			{
				// Both the name fields are set before the price lookup, because BirimFiyati sends
				// brim_adi with the request.
				gelen_birim_degeri = PckrBirim.Items[deger];
				brim_adi = PckrBirim.Items[deger];
				BirimFiyati();
			}
		}

		private async void BirimFiyati()
		{
			try
			{
				var liste = await App.Database.VerileriGetirAsync();
				HttpClient http = new HttpClient();
				http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
				var url = "http://mobil-api.example/api/DoraFonksiyon/BirimFiyatidnz/?code=" + Entry_kodu.Text + "&birim=" + brim_adi + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
						   "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
				// The reply is read as a single JSON string and shown as is, with no number
				// formatting. Request or parse errors appear in an alert.
				var birimfiyati = JsonConvert.DeserializeObject<string>(await http.GetStringAsync(url));
				Entry_Brm_Fiyat.Text = birimfiyati.ToString();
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
				var liste = await App.Database.VerileriGetirAsync();
				// Codes of four characters or fewer are ignored. A null text throws and ends in
				// the new-stock offer, as any failed lookup does.
				if (Entry_kodu.Text.Length > 4)
				{
					HttpClient http = new HttpClient();
					http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
					var url = "http://mobil-api.example/api/DoraFonksiyon/StokListesiBarkodluDnz/?code=" + Entry_kodu.Text + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
							   "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
					var stok = JsonConvert.DeserializeObject<VeriModel>(await http.GetStringAsync(url));
					Entry_Miktar.Text = "";
					if (stok != null)
					{
						Entry_Miktar.Text = "";
						Entry_kodu.Text = stok.STOKKODU;
						EntryStokAdi.Text = stok.STOKISMI;
						Entry_Brm_Fiyat.Text = string.Format("{0:N}", stok.FIYAT);
						stok_ad = stok.STOKISMI;
						vergi = stok.STOKPREKANDEVERGI;
						if (stok.STOKBIRIM1AD == "" || stok.STOKBIRIM1AD == null)
						{
							PckrBirim.Items.Add("ADET");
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
			}
			catch (Exception)
			{
				await StokEklemeKisim();
			}
		}

		/// <summary>
		/// eklenenler sends no change notifications, so the source is set to null and back to force
		/// the ListView to read the list again.
		/// </summary>
		private void yenile()
		{
			Liste_stoklar.ItemsSource = null;
			Liste_stoklar.ItemsSource = eklenenler;
		}

		private void Vergi_Top()
		{
			// Maps the stored tax code to a percentage: 1 gives 0, 2 gives 1, 3 gives 8, 4 gives
			// 18, and anything else gives 26.
			vergi = vergi == "1" ? "0" : vergi == "2" ? "1" : vergi == "3" ? "8" : vergi == "4" ? "18" : "26";

			double birim_fiyat = double.Parse(Entry_Brm_Fiyat.Text);
			double vergi_orani = double.Parse(vergi);
			// Tax is taken on the unit price, not on the line total. A price of 100 at rate 18
			// adds 18 to toplamvergi.
			double satir_vergisi = ((birim_fiyat * vergi_orani) / 100);
			liste_satir_vergi = decimal.Parse(satir_vergisi.ToString());
			toplamvergi = toplamvergi + liste_satir_vergi;
		}

		private void Tutar_toplam()
		{
			try
			{
				double fiyat_degeri = Convert.ToDouble(Entry_Brm_Fiyat.Text.Trim());
				double miktar = Convert.ToDouble(Entry_Miktar.Text.Trim());
				// Uses the converted quantity from brm. A price of 12.5 and a quantity of 4 give
				// 50, stored as text with group separators and two decimals in the current
				// culture.
				liste_adet_tutar = fiyat_degeri * birim_miktar;
				listedeki_satir_sayisi_toplam_tutar = liste_adet_tutar;
				satir_toplami = string.Format("{0:N}", listedeki_satir_sayisi_toplam_tutar);
			}
			catch
			{
				// ignored
			}
		}

		private void Tarih()
		{
			string bugun = DateTime.Now.ToShortDateString().Split(' ')[0];
			string tireli = "";
			if (bugun.Contains("/"))
			{
				tireli = bugun.Replace("/", "-");
				var trh_split = tireli.Split('-');
				trh = "18-07-2019";
			}
			else
			{
				// A dotted day.month.year short date is turned round into year-month-day joined by
				// dashes.
				tireli = bugun.Replace(".", "-");
				var trh_split = tireli.Split('-');
				trh = trh_split[2] + "-" + trh_split[1] + "-" + trh_split[0];
			}
		}

		/// <summary>
		/// Loads the stored record left by the stock list page: code, price, tax code and name. It
		/// then fetches that stock's unit rows and fills the picker.
		/// </summary>
		private async void Gelen_Stok_Degerleri()
		{
			try
			{
				PckrBirim.Items.Clear();
				birimDegerleri.Clear();
				var liste = await App.Database.VerileriGetirAsync();

				// With no stored record, FirstOrDefault returns null, the access throws, and the
				// empty catch leaves the inputs blank.
				string gelenbirimfiyat = liste.FirstOrDefault().BirimFiyati ?? "";
				Entry_kodu.Text = liste.FirstOrDefault().StokKodu ?? "";
				Entry_Miktar.Text = "";
				if (gelenbirimfiyat == "")
				{
					Entry_Brm_Fiyat.Text = "0,00";
				}
				else
				{
					Entry_Brm_Fiyat.Text = string.Format("{0:N}", gelenbirimfiyat);
				}

				HttpClient http = new HttpClient();
				http.DefaultRequestHeaders.Add("User-Agent", "Mozilla");
				var url = "http://mobil-api.example/api/DoraFonksiyon/StokListesiBirimTipdnz/?code=" + Entry_kodu.Text + "&veriTabaniYolu=" + liste.First().VeriTabaniYolu +
						   "&databaseAdi=" + MainPage.veritabaniAdi + "&user=" + liste.First().KullanicAdi + "&sifre=" + liste.First().Sifre;
				var listesonbarkod = JsonConvert.DeserializeObject<List<VeriModel>>(await http.GetStringAsync(url));
				if (listesonbarkod != null)
				{
					foreach (VeriModel item in listesonbarkod)
					{
						birimDegerleri.Add(item);
						PckrBirim.Items.Add(item.STOKBIRIM1AD);
						// Empty unit names 2 to 4 are skipped. Picker positions line up with brm's
						// coefficient indexes only when no earlier unit name was skipped.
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
					// Selecting index 0 fires the unit change handler, which fetches the price for
					// the first unit.
					PckrBirim.SelectedIndex = 0;
				}

				vergi = liste.First().Vergi.ToString();
				Entry_Miktar.Text = "";
				Liste_stoklar.ItemsSource = eklenenler;
				stok_ad = liste.FirstOrDefault().StokAdi ?? "";
				EntryStokAdi.Text = stok_ad;
			}
			catch
			{
				// ignored
			}
		}

		/// <summary>
		/// Blanks the selection fields of the stored settings row so the next time the page opens,
		/// Gelen_Stok_Degerleri finds no leftover stock. It assumes at least one row exists.
		/// </summary>
		private async void VeritabaniTemizle()
		{
			var listeSil = await App.Database.VerileriGetirAsync();
			Ayar2 p = await App.Database.IDileGetirAsync(listeSil.First().ID);
			p.CariAdi = "";
			p.CariKodu = "";
			p.CariBakiye = "";
			p.CariTelefon = "";
			p.StokAdi = "";
			p.StokKodu = "";
			p.Birim = "";
			p.BirimFiyati = "";
			p.SorM_Adi = "";
			p.SorM_Kodu = "";
			p.Personel_Adi = "";
			p.Personel_Kodu = "";
			p.Barkodu = "";
			p.sayfa_adi = "";
			p.Vergi = 0;
			await App.Database.KaydetAsync(p);
		}
	}
}
