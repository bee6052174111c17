/*
 * Carries a dossier and a depot code, which ParametersBase.ToDictionary sends as the query keys
 * Dossier and CodeDepot; a null code goes out as an empty value.
 */
namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The resources held in a depot.
    /// </summary>
    public class KeyRessourceDepotParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string CodeDepot { get; set; }

        public KeyRessourceDepotParameters(string dossier, string codeDepot)
        {
            Dossier = dossier;
            CodeDepot = codeDepot;
        }
    }
}
