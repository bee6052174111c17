namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// The content of a worksite document, as stored by the web service.
    /// </summary>
    public class WebRenduGed
    {
        public byte[] DocumentBrut { get; set; }
    }
}
