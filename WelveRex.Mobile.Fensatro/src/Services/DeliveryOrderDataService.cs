using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;
using WelveRex.Mobile.Fensatro.Services.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services
{
    /// <summary>
    /// Reads, creates, updates, deletes and downloads delivery notes. Reads that must reflect the
    /// current server state bypass the cache.
    /// </summary>
    public class DeliveryOrderDataService : FensatroDataService, IDeliveryOrderDataService
    {
        public DeliveryOrderDataService(IRestClientService restService) : base(restService)
        {
        }

        /// <summary>
        /// Gets list of <see cref="BonLivraisonEnteteDto"/> from server.
        /// </summary>
        /// <param name="param"><see cref="BonLivraisonParameters"/> to use to find the list or document.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>List of <see cref="BonLivraisonEnteteDto"/> from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<BonLivraisonEnteteDto>>> GetDeliveryOrderListEnteteAsync(BonLivraisonParameters param, LoadType loadType)
        {
            // Header-only list. It uses a route separate from GetDeliveryOrderListAsync and may
            // use the cache depending on loadType.
            return await GetNewDataAsync<ObservableCollection<BonLivraisonEnteteDto>>(Constants.GetListDeliveryOrderEntete, param.ToDictionary(), loadType);
        }

        /// <summary>
        /// Gets list of <see cref="BonLivraisonDto"/> from server.
        /// </summary>
        /// <param name="param"><see cref="BonLivraisonParameters"/> to use to find the list or document.</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>List of <see cref="BonLivraisonDto"/> from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<BonLivraisonDto>>> GetDeliveryOrderListAsync(BonLivraisonParameters param, LoadType loadType)
        {
            return await GetNewDataAsync<ObservableCollection<BonLivraisonDto>>(Constants.GetListDeliveryOrder, param.ToDictionary(), loadType);
        }

        /// <summary>
        /// Gets <see cref="BonLivraisonDto"/> by code
        /// </summary>
        /// <param name="param"><see cref="BonLivraisonParameters"/> to use to find document.</param>
        /// <returns><see cref="BonLivraisonDto"/> if found. Null if not.</returns>
        public async Task<QueryAnswer<BonLivraisonDto>> GetDeliveryOrderByCode(BonLivraisonParameters param)
        {
            // Always loads from the server, so a single note is never served from cache, even
            // offline.
            return await GetNewDataAsync<BonLivraisonDto>(Constants.GetDeliveryOrderByCode, param.ToDictionary(), LoadType.LoadFromServer);
        }

        /// <summary>
        /// Delete bon livraison
        /// </summary>
        /// <param name="param"><see cref="BonLivraisonParameters"/> to use to find document.</param>
        /// <returns><see cref="QueryAnswer"/> if found. Null if not.</returns>
        public async Task<QueryAnswer> DeleteBonLivraisonAsync(BonLivraisonParameters param)
        {
            // The answer is typed as bool but returned as the untyped QueryAnswer, so callers see
            // only success or failure.
            return await DeleteDataAsync<bool>(Constants.RemoveDeliveryOrder, param.ToDictionary());
        }

        /// <summary>
        /// Create bon livraison
        /// </summary>
        /// <param name="model"><see cref="BonLivraisonCreateModel"/> to use to create a remote order.</param>
        /// <returns><see cref="QueryAnswer{BonLivraisonCreateModel}"/> with BonLivraison model if created.</returns>
        public async Task<QueryAnswer<BonLivraisonCreateModel>> CreateDeliveryOrderAsync(BonLivraisonCreateModel model)
        {
            // The server echoes the model back in the answer, so any server-assigned values come
            // from the result and not from the argument.
            return await PostDataAsync<BonLivraisonCreateModel>(Constants.CreateDeliveryOrder, model);
        }

        /// <summary>
        /// Update bon livraison
        /// </summary>
        /// <param name="model"><see cref="BonLivraisonUpdateModel"/> model to use to update a remote order.</param>
        /// <returns><see cref="QueryAnswer{BonLivraisonUpdateModel}"/> with BonLivraison model if found. Null if not.</returns>
        public async Task<QueryAnswer<BonLivraisonUpdateModel>> UpdateDeliveryOrderAsync(BonLivraisonUpdateModel model)
        {
            return await PostDataAsync<BonLivraisonUpdateModel>(Constants.UpdateDeliveryOrder, model);
        }

        /// <summary>
        /// Download bon livraison
        /// </summary>
        /// <param name="param"><see cref="BonLivraisonParameters"/> to use to find and download the expected bon livraison.</param>
        /// <returns><see cref="QueryAnswer{T}"/> with bytes if found. Null if not.</returns>
        public async Task<QueryAnswer<byte[]>> DownloadEditionBonLivraisonAsync(BonLivraisonParameters param)
        {
            // The edition is fetched through DownloadDataAsync, not the JSON path, because the
            // body is a file.
            return await DownloadDataAsync<byte[]>(Constants.GetEditionDeliveryOrder, param.ToDictionary());
        }

        /// <summary>
        /// Get bon livraison email informations
        /// </summary>
        /// <param name="param"><see cref="BonLivraisonParameters"/> to use to find the bon livraison.</param>
        /// <returns><see cref="QueryAnswer{InfosMailEditionDto}"/> with InfosMailEditionDto</returns>
        public async Task<QueryAnswer<InfosMailEditionDto>> GetInfosMailEditionBonLivraison(BonLivraisonParameters param)
        {
            // Mail details always come from the server so recipients are current.
            return await GetNewDataAsync<InfosMailEditionDto>(Constants.GetInfosMailEditionBonLivraison, param.ToDictionary(), LoadType.LoadFromServer);
        }
    }
}
