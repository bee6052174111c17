using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    /// <summary>
    /// Définit l'interface de communication entre l'application est le service fensatro concernant les information du personnel
    /// </summary>
    public interface IEmployeeDataService
    {
        /// <summary>
        /// Demande la liste des personnels
        /// </summary>
        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysAsync(KeySalarieParameters param, LoadType loadType);

        /// <summary>
        /// Demande la liste des personnels filtré par nature
        /// </summary>
        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysByNatureAsync(KeySalarieNatureParameters param, LoadType loadType);

        /// <summary>
        /// Demande d'informations d'un employé
        /// </summary>
        Task<QueryAnswer<ObservableCollection<SalarieDto>>> GetSalariesAsync(SalarieListParameters param);
    }
}
