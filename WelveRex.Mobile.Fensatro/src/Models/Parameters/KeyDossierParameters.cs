namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The dossiers a user may open.
    /// </summary>
    public class KeyDossierParameters : ParametersBase
    {
        public string CodeUtilisateur { get; set; }

        public KeyDossierParameters(string codeUtilisateur)
        {
            CodeUtilisateur = codeUtilisateur;
        }
    }
}
