/*
 * Looks up unit keys and single units through the inherited GetNewDataAsync, flattening each
 * parameter object with ToDictionary. The key list honours the caller's LoadType, while the
 * single-unit lookup always asks for LoadFromServer.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;

namespace WelveRex.Mobile.Fensatro.Services
{
    public class UniteDataService : FensatroDataService, IUniteDataService
    {
        public UniteDataService(IRestClientService restService) : base(restService)
        {
        }

        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysAsync(KeyUniteParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysUnite,
                param.ToDictionary(), loadType);
        }

        public async Task<QueryAnswer<UniteDto>> GetUniteAsync(UniteParameters param)
        {
            // Enum here resolves to the project's Enum namespace, not System.Enum, so this is the
            // same LoadType used above.
            return await GetNewDataAsync<UniteDto>(Constants.GetUnite,
                                    param.ToDictionary(), Enum.LoadType.LoadFromServer);
        }
    }
}
