/*
 * Fetches task lists for an emplacement budget, a single worksite by code and worksite keys
 * through the inherited GetNewDataAsync. Task and key lookups flatten their parameter objects with
 * ToDictionary and honour the caller's LoadType. The worksite lookup builds a one-entry dictionary
 * holding only Code and always loads from the server.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;

namespace WelveRex.Mobile.Fensatro.Services
{
    public class WorksiteDataService : FensatroDataService, IWorksiteDataService
    {
        public WorksiteDataService(IRestClientService restService): base(restService)
        {
        }

        public async Task<QueryAnswer<ObservableCollection<Models.WebTache>>> GetTacheAsync(TacheEmplacementBudgetParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<Models.WebTache>>(Constants.GetListeTacheFromEmplacementBudget,
            param.ToDictionary(), loadType);
        }

        public async Task<QueryAnswer<ChantierDto>> GetWorksiteAsync(ChantierParameters param)
        {
            // Only param.Code is sent. A null Code still goes into the dictionary as a null value,
            // and the request goes out regardless.
            var paramModele = new System.Collections.Generic.Dictionary<string, string>
            {
                { "Code" , param.Code }
            };
            return await GetNewDataAsync<ChantierDto>(Constants.GetWorksiteByCode, paramModele, LoadType.LoadFromServer);
        }

        /// <summary>
        /// The extra indentation aside, this follows the same ToDictionary and caller-LoadType flow
        /// as the task lookup above.
        /// </summary>
        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetWorksiteKeysAsync(KeyChantierParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysChantier,
                                        param.ToDictionary(), loadType);
        }
    }
}
