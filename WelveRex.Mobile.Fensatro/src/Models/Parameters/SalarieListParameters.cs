using System.Collections.Generic;

namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The codes of the employees to fetch in full, sent as the body of the call.
    /// </summary>
    public class SalarieListParameters : ParametersBase
    {
        public List<string> Codes { get; set; }

        public SalarieListParameters(List<string> codes)
        {
            Codes = codes;
        }
    }
}
