namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The resources of a dossier's base or library.
    /// </summary>
    public class KeyRessourceParameters : ParametersBase
    {
        public string Dossier { get; set; }

        public KeyRessourceParameters(string dossier)
        {
            Dossier = dossier;
        }
    }
}
