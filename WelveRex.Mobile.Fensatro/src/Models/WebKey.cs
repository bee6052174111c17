namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// Identifies an object of the web service: its dossier, its code and the text shown for it.
    /// </summary>
    public class WebKey
    {
        public string Dossier { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
