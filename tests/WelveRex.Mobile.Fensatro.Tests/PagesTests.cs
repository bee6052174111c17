/*
 * Builds, shows and dismisses each concrete page type of the app through a logged-in UiSession
 * with a worksite's labour tab open. The first labour line loaded there feeds the constructors
 * that need one. The count of unhandled exceptions taken before the loop is the baseline that
 * every page is checked against. Popups go through the popup stack and other pages through the
 * shown page's navigation stack, and the host is left idle before each check.
 */
using System;
using System.Linq;
using FormsHost;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Forms;
using Xunit;

namespace WelveRex.Mobile.Fensatro.Tests
{
    [Collection(ServerCollection.Name)]
    public class PagesTests
    {
        /// <summary>
        /// Every page and popup of the app, once a worksite is open, comes up and goes away again
        /// without an error; the shells nothing reaches are only created.
        /// </summary>
        [Fact]
        public void EveryPageAndPopupOpensAndCloses()
        {
            using var session = new UiSession();
            session.Login();
            UiSession.OpenTab<InputLabor>("CH001");
            // The tab loads its lines asynchronously, so the first line is read only once the list
            // holds one; while the list is null, the lifted comparison is false and the wait goes
            // on.
            Host.WaitUntil(() => ((ViewModels.InputLaborViewModel)UiSession.All<InputLabor>(Host.ShownPage).Single().BindingContext).ListInputLaborLines?.Count > 0);
            WebLigneSaisie line = ((ViewModels.InputLaborViewModel)UiSession.All<InputLabor>(Host.ShownPage).Single().BindingContext).ListInputLaborLines[0];
            int crashes = Host.UnhandledExceptions.Count;
            // The list covers each concrete Page subclass in the app's assembly except
            // AwaitableRgPopup, so a newly added page is picked up without changing the test.
            var pages = typeof(App).Assembly.GetTypes().Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(AwaitableRgPopup)).ToList();

            foreach (Type type in pages)
            {
                // Constructors that need arguments get them here: the loaded line, zeros for the
                // numeric ones, an order code or null. All other types need a parameterless
                // constructor for Activator.CreateInstance.
                Page page = Host.Invoke(() => type == typeof(ViewListeTache) ? new ViewListeTache(line)
                    : type == typeof(PopupInputHour) ? new PopupInputHour(0, 0, 0, line)
                    : type == typeof(ModifyDeliveryOrder) ? new ModifyDeliveryOrder("BC-0001")
                    : type == typeof(CreateDeliveryOrder) ? new CreateDeliveryOrder(null)
                    : (Page)Activator.CreateInstance(type));
                // A Shell is only constructed and never pushed.
                if (page is Shell)
                    continue;
                if (page is PopupPage popup)
                {
                    Host.Run(() => PopupNavigation.Instance.PushAsync(popup));
                    Host.WaitIdle();
                    // The popup may already have closed itself while the host went idle, so it is
                    // removed only if it is still on the stack.
                    if (PopupNavigation.Instance.PopupStack.Contains(popup))
                        Host.Run(() => PopupNavigation.Instance.RemovePageAsync(popup));
                }
                else
                {
                    Host.Run(() => Host.ShownPage.Navigation.PushAsync(page));
                    Host.WaitIdle();
                    Host.Run(() => page.Navigation.PopAsync());
                }
                Host.WaitIdle();
                Assert.True(crashes == Host.UnhandledExceptions.Count, type.Name + ": " + Host.UnhandledExceptions.LastOrDefault());
            }
        }
    }
}
