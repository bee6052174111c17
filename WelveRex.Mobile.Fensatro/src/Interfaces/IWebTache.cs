/*
 * Extends IWebObject with Classe, EmplacementBudget and a HasChildrenTache flag.
 */
namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IWebTache : IWebObject
    {
        string Classe { get; set; }

        string EmplacementBudget { get; set; }

        bool HasChildrenTache { get; set; }
    }
}
