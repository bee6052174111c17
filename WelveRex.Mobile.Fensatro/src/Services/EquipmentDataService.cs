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
    /// Provides equipment keys by nature and equipment lists.
    /// </summary>
    public class EquipmentDataService : FensatroDataService, IEquipmentDataService
    {
        public EquipmentDataService(IRestClientService restService) : base(restService)
        {

        }

        /// <summary>
        /// Gets list of <see cref="KeyDto"/> from server.
        /// </summary>
        /// <param name="param">Provide <see cref="KeyMaterielNatureParameters"/> to filter query.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>Equipment keys sql data from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysByNatureAsync(KeyMaterielNatureParameters param, LoadType loadType)
        {
            // Cached or remote data, depending on loadType.
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetKeysMaterielByNature, param.ToDictionary(), loadType);
        }

        /// <summary>
        /// Gets list of <see cref="MaterielDto"/> from server.
        /// </summary>
        /// <param name="param">Materiel list parameters to filter data.</param>
        /// <returns>Materiel list from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<MaterielDto>>> GetMaterielsAsync(MaterielListParameters param)
        {
            // A read done with POST, like the staff list, so the filter goes in the body and the
            // cache is never used.
            return await PostDataAsync<ObservableCollection<MaterielDto>>(Constants.GetMateriels, param);
        }
    }
}
