namespace RenraZo.Modull
{
    /// <summary>An order line held for adding; the pages keep only a list of them and clear it.</summary>
    public class UrunEklemeClass
    {
    }
}
