using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;

namespace WelveRex.Mobile.Fensatro.Services
{
    /// <summary>
    /// Provides staff keys and staff lists.
    /// </summary>
    public class EmployeeDataService : FensatroDataService, IEmployeeDataService
    {
        public EmployeeDataService(IRestClientService restService) : base(restService)
        {

        }

        /// <summary>
        /// Gets list of <see cref="KeyDto"/> from server.
        /// </summary>
        /// <param name="param">Provide <see cref="KeySalarieParameters"/> to filter query.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>Workforce keys sql data from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysAsync(KeySalarieParameters param, LoadType loadType)
        {
            // Plain key list. Use GetKeysByNatureAsync to filter by nature.
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysSalarie, param.ToDictionary(), loadType);
        }

        /// <summary>
        /// Gets list of <see cref="KeyDto"/> from server.
        /// </summary>
        /// <param name="param">Provide <see cref="KeySalarieNatureParameters"/> to filter query.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>Workforce keys sql data from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysByNatureAsync(KeySalarieNatureParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysSalarieByNature, param.ToDictionary(), loadType);
        }

        /// <summary>
        /// Gets list of <see cref="SalarieDto"/> from server.
        /// </summary>
        /// <param name="param">Provide <see cref="SalarieListParameters"/> to filter query.</param>
        /// <returns>Workforce list from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<SalarieDto>>> GetSalariesAsync(SalarieListParameters param)
        {
            // The list is fetched with POST even though it is a read. This is likely to let the
            // filter travel in the body, and it also means the result is never taken from the
            // cache.
            return await PostDataAsync<ObservableCollection<SalarieDto>>(Constants.GetSalaries, param);
        }
    }
}
