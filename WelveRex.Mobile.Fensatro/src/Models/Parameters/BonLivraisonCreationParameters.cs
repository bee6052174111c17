namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// How a new delivery order is made: its dossier and type.
    /// </summary>
    public class BonLivraisonCreationParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public int TypeDeBon { get; set; }

        public BonLivraisonCreationParameters(string dossier, int typeDeBon)
        {
            Dossier = dossier;
            TypeDeBon = typeDeBon;
        }
    }
}
