namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The units of a dossier.
    /// </summary>
    public class KeyUniteParameters : ParametersBase
    {
        public string Dossier { get; set; }

        public KeyUniteParameters(string dossier)
        {
            Dossier = dossier;
        }
    }
}
