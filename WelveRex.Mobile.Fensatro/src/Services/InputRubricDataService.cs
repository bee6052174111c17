/*
 * Fetches rubric lists from one endpoint, Constants.GetListRubric, through the inherited
 * GetNewDataAsync. Two overloads accept different parameter objects, a RubriqueSalarieParameters
 * and a RubriqueMaterielParameters. Each is flattened with ToDictionary, so the same endpoint is
 * queried with whichever parameter set the caller built, and the LoadType is passed straight
 * through.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;

namespace WelveRex.Mobile.Fensatro.Services
{
    public class InputRubricDataService : FensatroDataService, IInputRubricDataService
    {
        public InputRubricDataService(IRestClientService restService) : base(restService)
        {
        }

        public async Task<QueryAnswer<ObservableCollection<RubriqueDto>>> GetRubricListAsync(RubriqueSalarieParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<RubriqueDto>>(Constants.GetListRubric,
                param.ToDictionary(), loadType);
        }

        /// <summary>
        /// This overload differs from the one above only in its parameter type. The compiler picks
        /// between them from the argument's static type.
        /// </summary>
        public async Task<QueryAnswer<ObservableCollection<RubriqueDto>>> GetRubricListAsync(RubriqueMaterielParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<RubriqueDto>>(Constants.GetListRubric,
                param.ToDictionary(), loadType);
        }
    }
}
