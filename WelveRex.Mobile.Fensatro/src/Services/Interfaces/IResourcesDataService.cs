/*
 * Declares resource operations over sources named BBase, BU, Depot, Chantier and Budget. Key
 * lookups return KeyDto collections for BBase, BU and Depot. List lookups return RessourceDto
 * collections for a chantier or its budget. Single reads return one RessourceDto from BBase, BU or
 * Depot, and create also returns a RessourceDto.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Services.Interfaces
{
    public interface IResourcesDataService
    {
        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysRessourcesBBaseAsync(KeyRessourceParameters param, Enum.LoadType loadType);

        Task<QueryAnswer<ObservableCollection<RessourceDto>>> GetResourcesListChantierAsync(RessourceChantierParameters param, Enum.LoadType loadType);

        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysRessourcesBUAsync(KeyRessourceParameters param, Enum.LoadType loadType);

        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysRessourceDepotAsync(KeyRessourceDepotParameters param, Enum.LoadType loadType);

        Task<QueryAnswer<ObservableCollection<RessourceDto>>> GetResourcesListBudgetAsync(RessourceBudgetChantierParameters param, Enum.LoadType loadType);

        /// <summary>
        /// Single reads and create take no LoadType, unlike every key and list lookup in this
        /// interface.
        /// </summary>
        Task<QueryAnswer<RessourceDto>> GetRessourceBBaseAsync(RessourceParameters param);

        Task<QueryAnswer<RessourceDto>> GetRessourceBUAsync(RessourceParameters param);

        Task<QueryAnswer<RessourceDto>> GetRessourceDepotAsync(RessourceDepotParameters param);

        Task<QueryAnswer<RessourceDto>> CreateRessourceAsync(RessourceCreationParameters param);
    }
}
