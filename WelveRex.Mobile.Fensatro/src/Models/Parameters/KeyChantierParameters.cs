namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The worksites of a dossier that a user may open.
    /// </summary>
    public class KeyChantierParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string CodeUtilisateur { get; set; }

        public KeyChantierParameters(string dossier, string codeUtilisateur)
        {
            Dossier = dossier;
            CodeUtilisateur = codeUtilisateur;
        }
    }
}
