namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// Versions announced by the web service: its own, and the oldest app it accepts.
    /// </summary>
    public class VersionDto
    {
        public string APIVersion { get; set; }
        public string MinAPKVersion { get; set; }
    }
}
