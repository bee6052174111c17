using System.Collections.Generic;

namespace WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters
{
    /// <summary>
    /// Parameters of a web-service call: sent as the query string of a GET or DELETE through
    /// ToDictionary, or as the JSON body of a POST or PUT.
    /// </summary>
    public interface IParameters
    {
        Dictionary<string, string> ToDictionary();
    }
}
