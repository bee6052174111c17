namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A resource held in a depot by its code.
    /// </summary>
    public class RessourceDepotParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string CodeDepot { get; set; }
        public string Code { get; set; }

        public RessourceDepotParameters(string dossier, string codeDepot, string code)
        {
            Dossier = dossier;
            CodeDepot = codeDepot;
            Code = code;
        }
    }
}
