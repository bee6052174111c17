/*
 * Reads, updates and creates RapportJournalierChantierDto records through the inherited
 * FensatroDataService helpers, each returning the DTO wrapped in a QueryAnswer. Reads flatten
 * their parameters with ToDictionary and honour the caller's LoadType. Updates go out via
 * PutDataAsync and creations via PostDataAsync, and both send the parameter object itself rather
 * than a dictionary.
 */
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;

namespace WelveRex.Mobile.Fensatro.Services
{
    public class RapportJournalierChantierDataService : FensatroDataService, IRapportJournalierChantierDataService
    {
        public RapportJournalierChantierDataService(IRestClientService restService) : base(restService)
        {
        }

        /// <summary>
        /// This is the only call here that lets the caller choose LoadType. The update and create
        /// calls below always go through their write helpers.
        /// </summary>
        public async Task<QueryAnswer<RapportJournalierChantierDto>> GetAsync(RapportJournalierChantierParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<RapportJournalierChantierDto>(Constants.GetRapportJournalierChantier,
                param.ToDictionary(), loadType);
        }

        public async Task<QueryAnswer<RapportJournalierChantierDto>> UpdateAsync(RapportJournalierChantierUpdateParameters param)
        {
            return await PutDataAsync<RapportJournalierChantierDto>(Constants.UpdateRapportJournalierChantier,
                param);
        }

        public async Task<QueryAnswer<RapportJournalierChantierDto>> CreateAsync(RapportJournalierChantierCreateParameters param)
        {
            return await PostDataAsync<RapportJournalierChantierDto>(Constants.CreateRapportJournalierChantier,
                param);
        }
    }
}
