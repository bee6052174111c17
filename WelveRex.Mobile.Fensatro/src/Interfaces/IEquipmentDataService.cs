using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    /// <summary>
    /// Définit l'interface de communication entre l'application est le service fensatro concernant les équipements
    /// </summary>
    public interface IEquipmentDataService
    {
        /// <summary>
        /// Demande la liste des équipements filtré par nature
        /// </summary>
        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysByNatureAsync(KeyMaterielNatureParameters param, LoadType loadType);

        /// <summary>
        /// Demande d'informations d'un équipement
        /// </summary>
        Task<QueryAnswer<ObservableCollection<MaterielDto>>> GetMaterielsAsync(MaterielListParameters param);
    }
}
