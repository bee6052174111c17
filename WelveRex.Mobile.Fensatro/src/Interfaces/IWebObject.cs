/*
 * Describes an object identified by a WebKey, with read-only Dossier and Code and a settable guid.
 */
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IWebObject
    {
        WebKey Clef { get; set; }
        string Dossier { get; }
        string Code { get; }
        string guid { get; set; }
    }
 
}
