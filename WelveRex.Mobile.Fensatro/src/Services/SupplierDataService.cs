/*
 * Fetches supplier key lists from two endpoints through the inherited GetNewDataAsync: a general
 * one and one for rapprochement. Each takes its own parameter type, flattens it with ToDictionary
 * and passes the caller's LoadType through unchanged. Each returns an observable collection of
 * KeyDto wrapped in QueryAnswer.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;
using WelveRex.Mobile.Fensatro.Services.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services
{
    public class SupplierDataService : FensatroDataService, ISupplierDataService
    {
        public SupplierDataService(IRestClientService restService) : base(restService)
        {
        }

        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetSupplierKeysAsync(KeyFournisseurParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysFournisseur,
                param.ToDictionary(), loadType);
        }

        /// <summary>
        /// This follows the same flow as the general lookup above. Only the parameter type and the
        /// endpoint constant change.
        /// </summary>
        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetSupplierForRapprochementKeysAsync(KeyFournisseurRapprochementParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysFournisseurForRapprochement,
                param.ToDictionary(), loadType);
        }
    }
}
