/*
 * Stores one downloaded customer as a row of its own SQLite table, keyed by an auto-numbered ID.
 * The balance and the date are kept as the strings received.
 */
using SQLite;

namespace RenraZo.Modull
{
    /// <summary>A customer of the local store, downloaded from the server.</summary>
    public class CarilerKayit2
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string CARIKODU { get; set; }
        public string CARIADI { get; set; }
        public string CARITELEFON { get; set; }
        public string BAKIYE { get; set; }
        public string CARISATISFIYATKODU { get; set; }
        public string Tarih { get; set; }
        public int sk_kullanilanlar { get; set; }
    }
}
