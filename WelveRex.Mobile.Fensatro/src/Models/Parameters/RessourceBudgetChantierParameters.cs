/*
 * Narrows the resources to one budget location of a worksite in a dossier; the three properties
 * become the query keys Dossier, CodeChantier and EmplacementBudget through ParametersBase.
 */
namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The resources of a budget location of a worksite.
    /// </summary>
    public class RessourceBudgetChantierParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string CodeChantier { get; set; }
        public string EmplacementBudget { get; set; }

        public RessourceBudgetChantierParameters(string dossier, string codeChantier, string emplacementBudget)
        {
            Dossier = dossier;
            CodeChantier = codeChantier;
            EmplacementBudget = emplacementBudget;
        }
    }
}
