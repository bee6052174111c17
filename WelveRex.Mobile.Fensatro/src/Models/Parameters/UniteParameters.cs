/*
 * Names one unit by dossier and code; the two properties become the query keys Dossier and Code.
 */
namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A unit by its code.
    /// </summary>
    public class UniteParameters : ParametersBase
    {
        public string Dossier { get; set; }
        public string Code { get; set; }

        public UniteParameters(string dossier, string code)
        {
            Dossier = dossier;
            Code = code;
        }
    }
}
