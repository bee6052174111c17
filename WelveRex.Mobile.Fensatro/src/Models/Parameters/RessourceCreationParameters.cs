namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A new resource of the dossier's library.
    /// </summary>
    public class RessourceCreationParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string CodeFamille { get; set; }
        public string CodeUnite { get; set; }
        public double PrixU { get; set; }
    }
}
