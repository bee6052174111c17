namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The rubrics an employee's line may take on a worksite.
    /// </summary>
    public class RubriqueSalarieParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string CodeChantier { get; set; }
        public string Utilisation { get; set; }
        public string NatureMO { get; set; }
        public string CodeSalarie { get; set; }
    }
}
