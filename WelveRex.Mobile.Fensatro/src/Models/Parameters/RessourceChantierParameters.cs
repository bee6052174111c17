/*
 * Sends a dossier and a worksite code as the query keys Dossier and CodeChantier, named after the
 * properties by ParametersBase.
 */
namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The resources used on a worksite.
    /// </summary>
    public class RessourceChantierParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string CodeChantier { get; set; }

        public RessourceChantierParameters(string dossier, string codeChantier)
        {
            Dossier = dossier;
            CodeChantier = codeChantier;
        }
    }
}
