namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The suppliers of a worksite that have documents of a type left to match.
    /// </summary>
    public class KeyFournisseurRapprochementParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string CodeChantier { get; set; }
        public string TypeBon { get; set; }

        public KeyFournisseurRapprochementParameters(string dossier, string codeChantier, string typeBon)
        {
            Dossier = dossier;
            CodeChantier = codeChantier;
            TypeBon = typeBon;
        }
    }
}
