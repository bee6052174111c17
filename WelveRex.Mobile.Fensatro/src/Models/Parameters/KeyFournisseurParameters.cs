namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The suppliers of a dossier.
    /// </summary>
    public class KeyFournisseurParameters : ParametersBase
    {
        public string Dossier { get; set; }

        public KeyFournisseurParameters(string dossier)
        {
            Dossier = dossier;
        }
    }
}
