namespace RenraZo.Modull
{
    /// <summary>A customer's summary as the server computes it; the amounts come as numeric strings.</summary>
    public class CariAnalizSinif
    {
        public string BakiyeTutari { get; set; }
        public string BekleyenSiparisTutari { get; set; }
        public string FaturalanmamisIrsaliyeTutari { get; set; }
        public string KrediLimitiTutari { get; set; }
        public string KalanLimitTutari { get; set; }
        public string CekTutari { get; set; }
        public string SenetTutari { get; set; }
    }
}
