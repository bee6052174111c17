using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Models.DTO
{
    /// <summary>
    /// A delivery order to create and how to create it; the answer carries the created order.
    /// </summary>
    public class BonLivraisonCreateModel
    {
        public BonLivraisonDto BonLivraison { get; set; }
        public BonLivraisonCreationParameters Parameters { get; set; }
    }
}
