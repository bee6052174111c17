namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The employees of a dossier.
    /// </summary>
    public class KeySalarieParameters : ParametersBase
    {
        public string Dossier { get; set; }

        public KeySalarieParameters(string dossier)
        {
            Dossier = dossier;
        }
    }
}
