namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The resource families of a dossier.
    /// </summary>
    public class KeyFamilleParameters : ParametersBase
    {
        public string Dossier { get; set; }

        public KeyFamilleParameters(string dossier)
        {
            Dossier = dossier;
        }
    }
}
