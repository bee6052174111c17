using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.API;
using WelveRex.Mobile.Fensatro.Services.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services
{
    /// <summary>
    /// Provides depot keys for a dossier.
    /// </summary>
    public class DepotDataService : FensatroDataService, IDepotDataService
    {
        public DepotDataService(IRestClientService restService) : base(restService)
        {
        }

        /// <summary>
        /// Gets list of <see cref="WebKey"/> from server.
        /// </summary>
        /// <param name="codeDossier">Dossier id from which to get the data.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>Depot data from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<WebKey>>> GetDepotListKeyAsync(string codeDossier, LoadType loadType)
        {
            // Query key is lower-case "dossier", matching the other dossier-scoped routes.
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "dossier", codeDossier }
            };
            // Depots are returned as WebKey entries, not full depot objects.
            return await GetNewDataAsync<ObservableCollection<WebKey>>(Constants.GetListDepot, parameters, loadType);
        }
    }
}
