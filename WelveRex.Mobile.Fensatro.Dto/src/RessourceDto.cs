namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// Resource (article) that a delivery-order line is made of.
    /// </summary>
    public class RessourceDto : ObjectDto
    {
        public string CodeFamille { get; set; }
        public double? PrixVente { get; set; }
        public double Quantite { get; set; }
        public UniteDto Unite { get; set; }
    }
}
