namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A resource of the base or the library by its code.
    /// </summary>
    public class RessourceParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string Code { get; set; }

        public RessourceParameters(string dossier, string code)
        {
            Dossier = dossier;
            Code = code;
        }
    }
}
