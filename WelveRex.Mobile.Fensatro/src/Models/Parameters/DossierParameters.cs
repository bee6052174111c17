namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A dossier by its code.
    /// </summary>
    public class DossierParameters : ParametersBase
    {
        public string Code { get; set; }

        public DossierParameters(string code)
        {
            Code = code;
        }
    }
}
