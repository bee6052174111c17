using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    /// <summary>
    /// Définit l'interface de communication entre l'application est le service Fensatro Mobile
    /// </summary>
    public interface IActivityService
    {
        /// <summary>
        /// Demande la liste des activités
        /// </summary>
        Task<QueryAnswer<ObservableCollection<WebActivite>>> GetActivityListAsync(string codeDossier, LoadType loadType);
    }
}
