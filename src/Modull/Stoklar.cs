/*
 * Tracks one order line during a receipt: planned, completed and remaining quantities plus the
 * line amount. PlanliMalKabul4 posts only lines whose tamamlananmiktar is non-zero and sends Guid
 * as the order line reference.
 */
namespace RenraZo.Modull
{
    /// <summary>A line of an open order while it is delivered or received.</summary>
    public class Stoklar
    {
        public string kod { get; set; }
        public string ad { get; set; }
        public double birimfiyat { get; set; }
        public double planlananmiktar { get; set; }
        public double tamamlananmiktar { get; set; }
        public double kalanmiktar { get; set; }
        public double Tutar { get; set; }
        public string Guid { get; set; }
        public string Renk { get; set; }
        public string Beden { get; set; }
        public string Barkod { get; set; }
        public string BedenNumarasi { get; set; }
    }
}
