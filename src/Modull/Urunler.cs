/*
 * Shares one flat class between a count line (name, barcode, quantity, unit) and the server's
 * salesperson, group and region lists, so each use fills only its own fields. Miktar is a double,
 * so counts may be fractional.
 */
namespace RenraZo.Modull
{
    /// <summary>A count line, and the server's salespeople, customer groups and regions.</summary>
    public class Urunler
    {
        public int ID { get; set; }
        public string UrunAdi { get; set; }
        public string Barkod { get; set; }
        public double Miktar { get; set; }
        public string Birim { get; set; }
        public string VtSymId { get; set; }
        public string ISIM { get; set; }

        public string PersonelAdi { get; set; }
        public string PersonelSoyadi { get; set; }
        public string TemsilciKodu { get; set; }
        public string GrupAdi { get; set; }
        public string GrupKodu { get; set; }
        public string BolgeAdi { get; set; }
        public string BolgeKodu { get; set; }
    }
}
