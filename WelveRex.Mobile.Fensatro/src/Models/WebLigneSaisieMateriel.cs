using WelveRex.Mobile.Fensatro.Dto;

namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// A week of a piece of equipment's hours and quantities on a worksite.
    /// </summary>
    public class WebLigneSaisieMateriel : WebLigneSaisie
    {
        public MaterielDto Equipment { get; set; }
    }
}
