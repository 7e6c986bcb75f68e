/*
 * Holds one open order typed as the server sends it: a DateTime, integers and doubles, unlike the
 * string-typed local rows. Nothing here computes or checks the values.
 */
using System;

namespace RenraZo.Modull
{
    /// <summary>An open order as the server lists it.</summary>
    public class PlanliClass
    {
        public DateTime SiparisTarihi { get; set; }
        public string EvrakSeri { get; set; }
        public int EvrakSira { get; set; }
        public string FirmaAdi { get; set; }
        public double SiparisTutari { get; set; }
        public string MusteriKodu { get; set; }
        public string CariAdi { get; set; }
        public int DovizCinsi { get; set; }
        public double DovizKuru { get; set; }
        public int OdemePlani { get; set; }
        public string DepoAdi { get; set; }
        public int DepoNumarasi { get; set; }
        public int FirmaNo { get; set; }
    }
}
