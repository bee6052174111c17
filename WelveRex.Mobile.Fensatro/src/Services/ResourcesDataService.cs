/*
 * Queries resource keys, resource lists and single resources from separate REST endpoints, and
 * creates resources, all through the inherited FensatroDataService helpers. Key and list lookups
 * flatten their parameter objects with ToDictionary and pass on the caller's LoadType. The three
 * single-resource lookups, for BBase, BU and depot, instead always pass LoadType.LoadFromServer.
 * Creation posts the parameter object as is.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;

namespace WelveRex.Mobile.Fensatro.Services
{
    public class ResourcesDataService : FensatroDataService, IResourcesDataService
    {
        public ResourcesDataService(IRestClientService restService): base(restService)
        {
        }

        /// <summary>
        /// The BBase and BU key lookups share KeyRessourceParameters and differ only in their
        /// endpoint constant. The depot variant below takes its own KeyRessourceDepotParameters.
        /// </summary>
        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysRessourcesBBaseAsync(KeyRessourceParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysRessourcesBBase,
                param.ToDictionary(), loadType);
        }

        public async Task<QueryAnswer<ObservableCollection<RessourceDto>>> GetResourcesListChantierAsync(RessourceChantierParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<RessourceDto>>(Constants.GetListRessourcesByChantier,
                        param.ToDictionary(), loadType);
        }

        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysRessourcesBUAsync(KeyRessourceParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysRessourcesBU,
                param.ToDictionary(), loadType);
        }

        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysRessourceDepotAsync(KeyRessourceDepotParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysRessourcesByDepot,
                param.ToDictionary(), loadType);
        }

        /// <summary>
        /// Lists resources by emplacement budget. This is a different endpoint from the worksite
        /// list above, even though both return RessourceDto collections.
        /// </summary>
        public async Task<QueryAnswer<ObservableCollection<RessourceDto>>> GetResourcesListBudgetAsync(RessourceBudgetChantierParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<RessourceDto>>(Constants.GetListRessourcesByEmplacementBudget,
                param.ToDictionary(), loadType);
        }

        /// <summary>
        /// Hard-coded LoadFromServer means callers cannot choose another load mode for a single
        /// resource. The same holds for the BU and depot lookups below.
        /// </summary>
        public async Task<QueryAnswer<RessourceDto>> GetRessourceBBaseAsync(RessourceParameters param)
        {
            return await GetNewDataAsync<RessourceDto>(Constants.GetRessourceFromBBase,
                param.ToDictionary(), LoadType.LoadFromServer);
        }

        public async Task<QueryAnswer<RessourceDto>> GetRessourceBUAsync(RessourceParameters param)
        {
            return await GetNewDataAsync<RessourceDto>(Constants.GetRessourceFromBU,
                param.ToDictionary(), LoadType.LoadFromServer);
        }

        public async Task<QueryAnswer<RessourceDto>> GetRessourceDepotAsync(RessourceDepotParameters param)
        {
            return await GetNewDataAsync<RessourceDto>(Constants.GetRessourceFromDepot,
                param.ToDictionary(), LoadType.LoadFromServer);
        }

        /// <summary>
        /// The parameter object itself is the request body, and the result is typed as a single
        /// RessourceDto in a QueryAnswer.
        /// </summary>
        public async Task<QueryAnswer<RessourceDto>> CreateRessourceAsync(RessourceCreationParameters param)
        {
            return await PostDataAsync<RessourceDto>(Constants.CreateRessource,
                        param);
        }
    }
}
