namespace RenraZo.Modull
{
    /// <summary>A permission row of the user, as the server answers the session check.</summary>
    public class YonetimPanel
    {
        public string OnlineKod { get; set; }
    }
}
