using System.Collections.ObjectModel;
using WelveRex.Mobile.Fensatro.Interfaces;

namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// A task of the worksite's task tree: a "Titre" groups other tasks, an "Ouvrage" is a budget
    /// location that time can be booked on.
    /// </summary>
    public class WebTache : WebObject, IWebTache
    {
        public string Classe { get; set; }

        public string EmplacementBudget { get; set; }

        public bool HasChildrenTache { get; set; }

        public ObservableCollection<WebTache> ListeTache { get; set; } = new ObservableCollection<WebTache>();
    }
}
