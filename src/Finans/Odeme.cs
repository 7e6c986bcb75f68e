namespace RenraZo.Finans
{
    /// <summary>
    /// A payment to a picked customer: the collection page, posted as a tediye makbuzu (evrak tipi
    /// 64) that debits the customer (CariTip=0).
    /// </summary>
    public class Odeme : Tahsilat
    {
        public Odeme(string paket) : base(paket)
        {
            Title = "Ödeme";
            sayfa_adi = "Odeme";
            islem = "Ödeme";
            evrakTip = "64";
            cariTip = "0";
        }
    }
}
