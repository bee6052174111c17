namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The rubrics an equipment line may take on a worksite.
    /// </summary>
    public class RubriqueMaterielParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string CodeChantier { get; set; }
        public string Utilisation { get; set; }
        public string CodeMateriel { get; set; }
    }
}
