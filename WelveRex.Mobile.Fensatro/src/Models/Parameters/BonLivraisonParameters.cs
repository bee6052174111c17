namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// Selects delivery orders of a worksite: one by its code, or a list by supplier and type
    /// (a type of -1 takes every type), optionally only those not fully matched.
    /// </summary>
    public class BonLivraisonParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string CodeChantier { get; set; }
        public string CodeFournisseur { get; set; }
        public string CodeBon { get; set; }
        public int TypeBon { get; set; } = -1;
        public bool IsTotalementRapproche { get; set; }
        public bool IsFilterByRapprochement { get; set; }
    }
}
