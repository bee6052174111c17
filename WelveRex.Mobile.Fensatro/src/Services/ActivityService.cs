using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.API;

namespace WelveRex.Mobile.Fensatro.Services
{
    /// <summary>
    /// Fetches the activity list for a dossier through the shared FensatroDataService pipeline.
    /// </summary>
    public class ActivityService : FensatroDataService, IActivityService
    {
        public ActivityService(IRestClientService restService) : base(restService)
        {
        }

        /// <summary>
        /// Gets list of <see cref="WebActivite"/> from server.
        /// </summary>
        /// <param name="codeDossier">Dossier id from which to get the data.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>Activity data from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<WebActivite>>> GetActivityListAsync(string codeDossier, LoadType loadType)
        {
            // The server expects the query key "dossier" in lower case. The dossier code is passed
            // as given, so a null code is sent unchanged.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "dossier", codeDossier }
            };
            // loadType decides whether cached or server data answers. Callers that need fresh
            // activities must pass LoadFromServer.
            return await GetNewDataAsync<ObservableCollection<WebActivite>>(Constants.GetListActivity, parameters, loadType);
        }
    }
}
