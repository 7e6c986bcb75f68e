/*
 * Defines the single settings row of the local SQLite store through sqlite-net attributes. Every
 * shown page reads it with App.Database.VerileriGetirAsync and takes the first row. To change it,
 * a page reloads the row by ID with IDileGetirAsync, edits fields and saves with KaydetAsync. The
 * row holds connection values, module flags and the current selection that one page writes and a
 * later page reads.
 */
using SQLite;

namespace RenraZo.Modull
{
    /// <summary>
    /// The one settings row of the local store: the connection values, the login, the module
    /// flags, and the current selection that the pages hand on to each other.
    /// </summary>
    public class Ayar2
    {
        /// <summary>
        /// Numbered by the store. The clearing and update routines reload the row by this value
        /// before saving, so that the same row is written back.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string login_kul_adi { get; set; } = "";
        public string login_sifre { get; set; } = "";
        public string KullanicAdi { get; set; } = "";
        public string Sifre { get; set; } = "";
        public string VeriTabaniYolu { get; set; } = "";
        public string TerminalSeri { get; set; } = "";
        /// <summary>
        /// Unlike most string fields here, it has no default and can be null. The session check
        /// ends the app when the server's OnlineKod differs from this value.
        /// </summary>
        public string OnlineKod { get; set; }
        public string Online { get; set; } = "";
        public string DepoNo { get; set; } = "";
        public string SorumlulukMerkezi { get; set; } = "";
        public string SatinAlma { get; set; } = "";
        public string Satis { get; set; } = "";
        public string Tekstil { get; set; } = "";
        public string UretimDepo { get; set; } = "";
        public string StokBilgisi { get; set; } = "";
        public string Sayim { get; set; } = "";
        public string Finans { get; set; } = "";
        public string Etiket { get; set; } = "";
        public string sayfa_adi { get; set; } = "";
        public string WebService { get; set; } = "";
        public string YaziciIP { get; set; } = "";
        public string CariKodu { get; set; } = "";
        public string CariAdi { get; set; } = "";
        public string CariTelefon { get; set; } = "";
        public string CariBakiye { get; set; } = "";
        public string StokKodu { get; set; } = "";
        public string StokAdi { get; set; } = "";
        public string Birim { get; set; } = "";
        public string BirimFiyati { get; set; } = "";
        public string Barkodu { get; set; } = "";
        /// <summary>
        /// The clear routines reset it to 0 together with the other stock fields.
        /// </summary>
        public int Vergi { get; set; }
        public string SorM_Adi { get; set; } = "";
        public string SorM_Kodu { get; set; } = "";
        public string Personel_Adi { get; set; } = "";
        public string Personel_Kodu { get; set; } = "";
        /// <summary>
        /// The clear routines set it to 1 rather than null. PlanliMalKabul4 sends it as DepoNo,
        /// GirisDepoId and CikisDepoId of each stock movement.
        /// </summary>
        public int? depoID { get; set; }
        public string depoAdi { get; set; } = "";
        public int depoID2 { get; set; }
        public string depoAdi2 { get; set; } = "";
        /// <summary>
        /// Holds "true" or "false" as text, written by PlanliMalKabul2. PlanliMalKabul4 treats only
        /// "false" as an invoice, so an empty value posts a waybill.
        /// </summary>
        public string Irsaliyemi { get; set; } = "";
        public string OdemePlani { get; set; } = "";
    }
}
