using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;
using WelveRex.Mobile.Fensatro.Services.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services
{
    /// <summary>
    /// Provides dossier keys for a user and single dossiers by code.
    /// </summary>
    public class DossierDataService : FensatroDataService, IDossierDataService
    {
        public DossierDataService(IRestClientService restService) : base(restService)
        {
        }

        /// <summary>
        /// Gets list of <see cref="KeyDto"/> from server.
        /// </summary>
        /// <param name="param">Provide <see cref="KeyDossierParameters"/> to filter query.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>Dossier data from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysByUser(KeyDossierParameters param, LoadType loadType)
        {
            // Filter values come from KeyDossierParameters.ToDictionary, so the query keys depend
            // on that type.
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetDossierKeys, param.ToDictionary(), loadType);
        }

        /// <summary>
        /// Gets <see cref="DossierDto"/> from server.
        /// </summary>
        /// <param name="param">Parameters to which to get the data.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>Dossier data from remote host.</returns>
        public async Task<QueryAnswer<DossierDto>> GetDossierAsync(DossierParameters param, LoadType loadType)
        {
            // Only Code is sent, with an upper-case key. Any other field of DossierParameters is
            // ignored here.
            var parameters = new Dictionary<string, string>()
            {
                { "Code", param.Code }
            };
            return await GetNewDataAsync<DossierDto>(Constants.GetDossierByCode, parameters, loadType);
        }
    }
}
