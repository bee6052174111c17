using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    /// <summary>
    /// Définit l'interface de communication entre l'application est le service fensatro concernant les familles
    /// </summary>
    public interface IFamilyDataService
    {
        /// <summary>
        /// Demande la liste des familles dans le fichier de paramètres
        /// </summary>
        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetFamilyKeysAsync(KeyFamilleParameters param, LoadType loadType);
    }
}
