/*
 * Serves as the common JSON target for the server's lookups. One class carries upper-case stock
 * and customer fields, mixed-case stock fields, depot fields and document report fields. A reply
 * fills only the properties whose names match and leaves the rest null or zero. Cari1 binds a list
 * of these rows and reads EvrakTip and EvrakSira when a row is tapped. PlanliMalKabul2 matches
 * dep_adi against the order's depot name and copies dep_no and dep_adi into the settings row.
 */
namespace RenraZo.Modull
{
    /// <summary>The shape in which the server answers most lookups: stocks, customers, depots, reports.</summary>
    public class VeriModel
    {
        public string STOKKODU { get; set; }
        public string STOKISMI { get; set; }
        public string STOKBARKODNO { get; set; }
        public double STOKBAKIYE { get; set; }
        public double FIYAT { get; set; }
        public string STOKPREKANDEVERGI { get; set; }
        public string STOKBIRIM1AD { get; set; }
        public string STOKBIRIM2AD { get; set; }
        public string STOKBIRIM3AD { get; set; }
        public string STOKBIRIM4AD { get; set; }
        /// <summary>
        /// Units 2 to 4 each carry a coefficient, while unit 1 has only a name.
        /// </summary>
        public double STOKBIRIM2KATSAYI { get; set; }
        public double STOKBIRIM3KATSAYI { get; set; }
        public double STOKBIRIM4KATSAYI { get; set; }

        public string CARIKODU { get; set; }
        public string CARIADI { get; set; }
        public string CARITELEFON { get; set; }
        public string BAKIYE { get; set; }
        public string CARISATISFIYATKODU { get; set; }

        public string StokKodu { get; set; }
        public string StokAdi { get; set; }
        public string Birim { get; set; }
        public string KalanStok { get; set; }
        public string BirimFiyati { get; set; }
        public string BirimFiyatiAlis { get; set; }
        public string Barkodu { get; set; }
        public string BarkodNo { get; set; }
        public int Vergi { get; set; }
        public string Tarihi { get; set; }

        public int dep_no { get; set; }
        public string dep_adi { get; set; }
        public double miktar { get; set; }

        public string Tarih { get; set; }
        public string CariAdi { get; set; }
        public string EvrakTip { get; set; }
        public int Tip { get; set; }
        public string EvrakSeri { get; set; }
        /// <summary>
        /// A string here, while EvrakSiraNo is an int. Cari1 passes this value unchanged into
        /// tiklanan_evrak_no.
        /// </summary>
        public string EvrakSira { get; set; }
        public double Miktar { get; set; }
        public double TamamlananMiktar { get; set; }
        public double KalanMiktar { get; set; }
        public double Tutar { get; set; }

        public string DepoAdi { get; set; }
        public string DepoAd { get; set; }
        public int EvrakSiraNo { get; set; }
        public string EvrakSeriNo { get; set; }
    }
}
