/*
 * Checks that the dashboard and tab right services open each entry screen only from that screen's
 * own creation, modification and suppression rights, and the documents screen only from
 * AutorisationGED.
 */
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Services.UserRights;
using Xunit;

namespace WelveRex.Mobile.Fensatro.Tests
{
    public class UserRightsTests
    {
        /// <summary>
        /// One right set at a time: creation 1, modification 1 or 2 and suppression 1 open a
        /// screen, other values don't; documents need AutorisationGED at exactly 1.
        /// </summary>
        [Theory]
        [InlineData(1, 0, 0, true)]
        [InlineData(2, 0, 0, false)]
        [InlineData(0, 1, 0, true)]
        [InlineData(0, 2, 0, true)]
        [InlineData(0, 3, 0, false)]
        [InlineData(0, 0, 1, true)]
        [InlineData(0, 0, 2, false)]
        [InlineData(0, 0, 0, false)]
        public void EntryScreensOpenOnTheirOwnRights(int creation, int modification, int suppression, bool access)
        {
            // AutorisationGED takes the creation value, so the documents access is checked with 1,
            // 2 and 0 as well.
            var mo = new UtilisateurDto { CreationCSaisieMO = creation, ModificationCSaisieMO = modification, SuppressionCSaisieMO = suppression, AutorisationGED = creation };
            var ml = new UtilisateurDto { CreationCSaisieML = creation, ModificationCSaisieML = modification, SuppressionCSaisieML = suppression };
            var depense = new UtilisateurDto { CreationCSaisieDepense = creation, ModificationCSaisieDepense = modification, SuppressionCSaisieDepense = suppression };
            var dashboard = new DashboardUserRightsService();
            var onglet = new OngletUserRightsService();

            Assert.Equal(access, dashboard.CanAccessSaisieMO(mo));
            Assert.Equal(access, onglet.CanAccessSaisieMO(mo));
            // Rights on labour entries must not open the equipment or expense screens.
            Assert.False(dashboard.CanAccessSaisieML(mo) || onglet.CanAccessSaisieML(mo) || dashboard.CanAccessSaisieDepense(mo));
            Assert.Equal(access, dashboard.CanAccessSaisieML(ml));
            Assert.Equal(access, onglet.CanAccessSaisieML(ml));
            Assert.Equal(access, dashboard.CanAccessSaisieDepense(depense));
            Assert.Equal(access, onglet.CanAccessSaisieDepense(depense));
            Assert.Equal(creation == 1, dashboard.CanAccessGED(mo));
            Assert.Equal(creation == 1, onglet.CanAccessGED(mo));
        }
    }
}
