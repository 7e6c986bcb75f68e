/*
 * Carries one entered document line. Apart from Tutar, which is a double, every value is a string,
 * including quantity, unit price and tax rate. A consumer must therefore parse them before doing
 * any arithmetic.
 */
namespace RenraZo.Modull
{
    /// <summary>A document line entered on a line page and posted by its confirm page.</summary>
    public class Siparis_Model
    {
        public string StokAdi { get; set; }
        public string StokKodu { get; set; }
        public string BirimFiyati { get; set; }
        public string VergiOrani { get; set; }
        public string DepoNumarasi { get; set; }
        public string MusteriKod { get; set; }
        public string BirimAdi { get; set; }
        public string KayitTarihi { get; set; }
        public string Tarih { get; set; }
        public string Birim { get; set; }
        public string Miktar { get; set; }
        public string KullaniciAdi { get; set; }
        public string listedeki_satir_sayisi_toplam_tutar { get; set; }
        public double Tutar { get; set; }
        public string Renk { get; set; }
        public string Beden { get; set; }
    }
}
