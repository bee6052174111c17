using System.Collections.Generic;
using System.Globalization;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;

namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// Each public property becomes one query key of the same name; a null value is sent empty.
    /// </summary>
    public abstract class ParametersBase : IParameters
    {
        public Dictionary<string, string> ToDictionary()
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var property in GetType().GetProperties())
                dictionary[property.Name] = System.Convert.ToString(property.GetValue(this), CultureInfo.InvariantCulture) ?? string.Empty;
            return dictionary;
        }
    }
}
