using WelveRex.Mobile.Fensatro.Dto;

namespace WelveRex.Mobile.Fensatro.Models.DTO
{
    /// <summary>
    /// A delivery order to save with its new values; the answer carries the saved order.
    /// </summary>
    public class BonLivraisonUpdateModel
    {
        public BonLivraisonDto BonLivraison { get; set; }
    }
}
