/*
 * Declares the BonLivraison operations: create and update, delete, single and list reads, a byte
 * download and a mail-info read. Create and update each return the model they take inside a
 * QueryAnswer. Every other method takes BonLivraisonParameters, and only the two list methods add
 * a cacheUsage of Enum.LoadType.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Services.Interfaces
{
    public interface IDeliveryOrderDataService
    {
        Task<QueryAnswer<BonLivraisonCreateModel>> CreateDeliveryOrderAsync(BonLivraisonCreateModel model);

        Task<QueryAnswer<BonLivraisonUpdateModel>> UpdateDeliveryOrderAsync(BonLivraisonUpdateModel model);

        /// <summary>
        /// Returns the non-generic QueryAnswer, so it carries no typed result, unlike the other
        /// methods here.
        /// </summary>
        Task<QueryAnswer> DeleteBonLivraisonAsync(BonLivraisonParameters parameters);

        Task<QueryAnswer<BonLivraisonDto>> GetDeliveryOrderByCode(BonLivraisonParameters parameters);

        Task<QueryAnswer<ObservableCollection<BonLivraisonEnteteDto>>> GetDeliveryOrderListEnteteAsync(BonLivraisonParameters parameters, Enum.LoadType cacheUsage);

        Task<QueryAnswer<ObservableCollection<BonLivraisonDto>>> GetDeliveryOrderListAsync(BonLivraisonParameters parameters, Enum.LoadType cacheUsage);

        /// <summary>
        /// The edition comes back as a raw byte array inside the answer.
        /// </summary>
        Task<QueryAnswer<byte[]>> DownloadEditionBonLivraisonAsync(BonLivraisonParameters parameters);

        Task<QueryAnswer<InfosMailEditionDto>> GetInfosMailEditionBonLivraison(BonLivraisonParameters param);
    }
}
