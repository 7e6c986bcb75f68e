using SQLite;

namespace RenraZo.Modull
{
    /// <summary>A stock of the local store, downloaded from the server; also a favourite stock and a label row.</summary>
    public class StokVT2
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string StokKodu { get; set; }
        public string StokAdi { get; set; }
        public string Birim { get; set; }
        public string KalanStok { get; set; }
        public string BirimFiyati { get; set; }
        public string BirimFiyatiAlis { get; set; }
        public string Barkodu { get; set; }
        public int Vergi { get; set; }
        public int sk_kullanilanlar { get; set; }
        public int Miktar { get; set; }
    }
}
