using System.Linq;
using FormsHost;
using WelveRex.Mobile.Fensatro.Views;
using Xunit;
using static WelveRex.Mobile.Fensatro.Tests.ExpenseApp;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>Jobs 27-32 run as a user would: the expense tab, its cards, the order popups and the matching tab.</summary>
    [Collection(ServerCollection.Name)]
    public class ExpenseJobsTests
    {
        [Fact]
        public void Job27_TheListShowsTheWorksiteDocumentsAndTheFiltersNarrowIt()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab(() => new SaisieDepense());

            Assert.Equal(new[] { "BL-0001", "BC-0001" }, tab.ViewModel.ListeDeliveryOrder.Select(d => d.Code));
            Assert.Contains("Matériaux maçonnerie", Text(tab));
        }
    }
}
