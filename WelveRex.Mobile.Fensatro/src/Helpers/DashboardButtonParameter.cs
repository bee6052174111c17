using WelveRex.Mobile.Fensatro.Dto;

namespace WelveRex.Mobile.Fensatro.Helpers
{
    /// <summary>
    /// The worksite and the tab that a dashboard button opens.
    /// </summary>
    public class DashboardButtonParameter
    {
        public KeyDto Chantier { get; }

        public int TabValue { get; }

        public DashboardButtonParameter(KeyDto chantier, int tabValue)
        {
            Chantier = chantier;
            TabValue = tabValue;
        }
    }
}
