using WelveRex.Mobile.Fensatro.Dto;

namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// A week of an employee's hours on a worksite.
    /// </summary>
    public class WebLigneSaisieSalarie : WebLigneSaisie
    {
        public SalarieDto Salarie { get; set; }
    }
}
