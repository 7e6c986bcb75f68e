/*
 * Packs several shapes into one flat class: a document header, order line fields, and lookup rows
 * for centres, colours, sizes and units. Each use fills only its own subset and leaves the rest
 * null or zero. PlanliMalKabul2 builds a header, stores it as the only item of its static
 * sayfa_bilgileri list, and PlanliMalKabul4 reads Tarih, EvrakSeri, EvrakSira, CariKod and BelgeNo
 * from it when posting.
 */
namespace RenraZo.Modull
{
    /// <summary>
    /// A document header handed from page to page, an order row of a list, and the shape of the
    /// server's order lines, responsibility centres, colours and sizes.
    /// </summary>
    public class SprModell
    {
        public string CariKod { get; set; }
        public string CariUnvan { get; set; }
        public string EvrakSeri { get; set; }
        /// <summary>
        /// PlanliMalKabul2 fills it with int.Parse of the number entry, so an empty or non-numeric
        /// entry throws before any header is stored.
        /// </summary>
        public int EvrakSira { get; set; }
        public string BelgeNo { get; set; }
        public string Tarih { get; set; }
        public string DovizCinsi { get; set; }
        public string DovizKuru { get; set; }
        public string OdemePlani { get; set; }
        public string DepoAdi { get; set; }
        public string DepoId { get; set; }
        public string FirmaAdi { get; set; }
        public string FirmaNo { get; set; }
        public string SiparisToplami { get; set; }
        public int EklemeID { get; set; }
        public string Personel { get; set; }
        public string SorumluMerkezi { get; set; }

        public string som_isim { get; set; }
        public string som_kod { get; set; }

        public string STOKADI { get; set; }
        public string STOKKOD { get; set; }
        public string BIRIMFIYAT { get; set; }
        /// <summary>
        /// A double, so fractional quantities can pass, unlike the int EvrakSira.
        /// </summary>
        public double MIKTAR { get; set; }
        public string SIPARISGUID { get; set; }
        public string Renk { get; set; }
        public string Beden { get; set; }
        public string BedenBarkod { get; set; }
        public string BedenNumarasi { get; set; }
        public string Adi { get; set; }

        public string ISIM { get; set; }
        public string BIRIMAD { get; set; }
        public double BIRIM1 { get; set; }
        public double BIRIM2 { get; set; }
        public double BIRIM3 { get; set; }
        public double BIRIM4 { get; set; }
    }
}
