namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The tasks under a budget location of a worksite; an empty location gives the top level.
    /// </summary>
    public class TacheEmplacementBudgetParameters : ParametersBase
    {
        public string CodeChantier { get; set; }
        public string EmplacementBudget { get; set; }

        public TacheEmplacementBudgetParameters(string codeChantier, string emplacementBudget)
        {
            CodeChantier = codeChantier;
            EmplacementBudget = emplacementBudget;
        }
    }
}
