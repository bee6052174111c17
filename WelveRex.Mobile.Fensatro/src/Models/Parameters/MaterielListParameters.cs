using System.Collections.Generic;

namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The codes of the equipment to fetch in full, sent as the body of the call.
    /// </summary>
    public class MaterielListParameters : ParametersBase
    {
        public List<string> Codes { get; set; }

        public MaterielListParameters(List<string> codes)
        {
            Codes = codes;
        }
    }
}
