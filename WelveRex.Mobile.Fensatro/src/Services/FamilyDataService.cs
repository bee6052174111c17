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
    /// Provides family keys for selection lists.
    /// </summary>
    public class FamilyDataService : FensatroDataService, IFamilyDataService
    {
        public FamilyDataService(IRestClientService restService) : base(restService)
        {

        }

        /// <summary>
        /// Gets list of <see cref="KeyDto"/> from server.
        /// </summary>
        /// <param name="param">Provide <see cref="KeyFamilleParameters"/> to filter query.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>Family keys data from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetFamilyKeysAsync(KeyFamilleParameters param, LoadType loadType)
        {
            // Query keys come from KeyFamilleParameters.ToDictionary.
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysFamily, param.ToDictionary(), loadType);
        }
    }
}
