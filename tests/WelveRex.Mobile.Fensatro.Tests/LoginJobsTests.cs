/*
 * Drives the mobile app's login page, its server, user and dossier popups, the session token and
 * the dashboard through a UiSession, which hosts the app against a test server whose JSON store
 * each test can seed or edit while it runs. Host.Invoke runs a step on the UI thread, and
 * Host.WaitUntil polls until the app reaches the state asserted on. Each test disposes its session
 * at the end. The xUnit collection keeps these tests from running in parallel with others in the
 * same collection, since they share the host and settings.
 */
using System;
using System.Linq;
using FormsHost;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.Buttons;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Exceptions.RestException;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.Communication;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views;
using WelveRex.Mobile.Fensatro.Views.Settings;
using WelveRex.Mobile.Fensatro.Views.Components;
using Xamarin.Forms;
using Xunit;
using static WelveRex.Mobile.Fensatro.Tests.UiSession;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>Jobs 1 to 8: the login page, its popups, the session and the dashboard's list.</summary>
    [Collection(ServerCollection.Name)]
    public class LoginJobsTests
    {
        /// <summary>
        /// Read again on every access, so it follows page changes; the cast throws if another page
        /// is shown.
        /// </summary>
        static LoginPage LoginPage => (LoginPage)Host.ShownPage;

        static LoginViewModel LoginModel => (LoginViewModel)LoginPage.BindingContext;

        [Fact]
        public void ServerSettingsAreTestedThenSavedAndTheVersionIsReadAgain()
        {
            using var session = new UiSession();
            int port = session.Server.Port;
            // The login page reads the API version on its own at start, so the test waits for it
            // before touching anything.
            Host.WaitUntil(() => LoginModel.WebServiceVersionNumber == "API : 1.2.0");
            // The login page's only non-Syncfusion Button is taken to be the one that opens the
            // server settings popup.
            Host.Invoke(() => Find<Button>(LoginPage, b => !(b is SfButton)).SendClicked());
            Host.WaitUntil(() => Host.TopPopup is PopupConfigureServer);
            var fields = Host.Invoke(() => All<Entry>(Host.TopPopup).ToList());

            // Port 1 is expected to refuse the connection, so the connection test must fail first.
            Host.Invoke(() => ((SfNumericTextBox)fields[1]).TypeValue("1"));
            Press("Test de connexion");
            Host.WaitUntil(() => Shows("Impossible de communiquer avec le serveur."));
            // The same field then gets the live server port, and the test must now succeed.
            Host.Invoke(() => ((SfNumericTextBox)fields[1]).TypeValue(port.ToString()));
            Host.Invoke(() => ((SfNumericTextBox)fields[2]).TypeValue("40"));
            Press("Test de connexion");
            Host.WaitUntil(() => Shows("La communication a été établie avec succès."));
            // The store is changed before Ok, so seeing 1.3.0 afterwards proves the version is
            // fetched again after saving.
            session.Server.Store.Edit(store => store["Version"]["APIVersion"] = "1.3.0");
            Press("Ok");

            Host.WaitUntil(() => LoginModel.WebServiceVersionNumber == "API : 1.3.0");
            // CacheLifeTime is expected to stay at 30, not the 40 typed into the third field.
            Assert.Equal((port, 30), (Settings.Port, Settings.CacheLifeTime));
            Assert.Null(Host.TopPopup);
        }

        [Theory]
        [InlineData("0.9.0", "1.0.0", "Attention la version de votre API est trop ancienne, version minimum : 1.0")]
        [InlineData("1.2.0", "2.0.0", "Attention la version de votre APK est trop ancienne, version minimum : 2.0.0")]
        public void ATooOldVersionDisablesTheConnectButtonAndSaysWhy(string api, string minimumApp, string message)
        {
            // The first case serves an API older than the app accepts; the second serves an API
            // that wants a newer app, so each message names the side that is too old.
            using var session = new UiSession(seed: store => store["Version"] = new Newtonsoft.Json.Linq.JObject { ["APIVersion"] = api, ["MinAPKVersion"] = minimumApp });

            Host.WaitUntil(() => Host.Dialogs.Any(d => d.Message == message));
            Assert.Equal("API : " + api, LoginModel.WebServiceVersionNumber);
            // The SfButton is the connect button, which must be disabled while the versions clash.
            Assert.False(Host.Invoke(() => Find<SfButton>(LoginPage).IsEnabled));

            // Compatible versions are restored, and only pressing Ok in the settings popup makes
            // the page check again and enable the button.
            session.Server.Store.Edit(store => store["Version"] = new Newtonsoft.Json.Linq.JObject { ["APIVersion"] = "1.2.0", ["MinAPKVersion"] = "1.0.0" });
            Host.Invoke(() => Find<Button>(LoginPage, b => !(b is SfButton)).SendClicked());
            Host.WaitUntil(() => Host.TopPopup is PopupConfigureServer);
            Press("Ok");
            Host.WaitUntil(() => Host.Invoke(() => Find<SfButton>(LoginPage).IsEnabled));
        }

        [Fact]
        public void PickingAUserFillsTheFieldClearsPasswordAndDossierAndIsKept()
        {
            using var session = new UiSession();
            Host.WaitUntil(() => Host.ShownPage is LoginPage);
            Host.Invoke(() => LoginModel.Password = "secret");
            // The last ImageButton opens the dossier popup; a dossier is picked first so the user
            // change can be seen to clear it.
            Host.Invoke(() => All<ImageButton>(LoginPage).Last().SendClicked());
            TapInTopPopup("D02");
            Host.WaitUntil(() => Host.TopPopup == null && LoginModel.KeyDossier?.Code == "D02");
            Host.Invoke(() => Find<ImageButton>(LoginPage).SendClicked());
            // The wait also needs a non-empty list, as the users load after the popup appears.
            Host.WaitUntil(() => Host.TopPopup is PopupUserSelect && All<SfListView>(Host.TopPopup).Single().ItemsSource?.Cast<object>().Any() == true);
            var list = Host.Invoke(() => All<SfListView>(Host.TopPopup).Single());

            // The users are grouped under the keys D, M and P.
            Assert.Equal(new[] { "D", "M", "P" }, Host.Invoke(() => list.DataSource.Groups.Select(g => g.Key.ToString()).ToArray()));
            Host.Invoke(() => Find<SearchBar>(Host.TopPopup).Text = "dur");
            // A lower-case query matches DURAND, so the filter ignores case; it applies at once,
            // with no wait.
            Assert.Equal(new[] { "DURAND" }, Host.Invoke(() => list.DataSource.Items.Cast<KeyDto>().Select(k => k.Code).ToArray()));
            TapInTopPopup("DURAND");

            Host.WaitUntil(() => Host.TopPopup == null && LoginModel.KeyUtilisateur?.Code == "DURAND");
            // KeyDossier stays a non-null object with a null Code, which is why the assertion
            // reads Code directly.
            Assert.Equal(("", null), (LoginModel.Password, LoginModel.KeyDossier.Code));
            // Running Dependencies.Init again acts like a restart: the chosen user is restored,
            // the dossier is not.
            Host.Start(() => Dependencies.Init());
            Host.WaitUntil(() => LoginModel.KeyUtilisateur?.Code == "DURAND");
            Assert.Null(LoginModel.KeyDossier?.Code);
        }

        [Fact]
        public void TheDossierPopupListsTheUsersDossiers()
        {
            using var session = new UiSession();
            Host.WaitUntil(() => Host.ShownPage is LoginPage);
            Host.Invoke(() => Find<ImageButton>(LoginPage).SendClicked());
            TapInTopPopup("DURAND");
            Host.WaitUntil(() => Host.TopPopup == null);
            Host.Invoke(() => All<ImageButton>(LoginPage).Last().SendClicked());

            Host.WaitUntil(() => Host.TopPopup is PopupEntitySelect && All<SfListView>(Host.TopPopup).Single().ItemsSource?.Cast<object>().Any() == true);
            // DURAND sees only D01, while D02 was offered earlier, so the list depends on the
            // chosen user.
            Assert.Equal(new[] { "D01" }, Host.Invoke(() => All<SfListView>(Host.TopPopup).Single().ItemsSource.Cast<KeyDto>().Select(k => k.Code).ToArray()));
            TapInTopPopup("D01");
            Host.WaitUntil(() => Host.TopPopup == null && LoginModel.KeyDossier.Code == "D01");
        }

        [Fact]
        public void LoggingInOpensTheDashboardWithTheUserAndDossier()
        {
            using var session = new UiSession();

            session.Login();

            Host.WaitUntil(() => Host.ShownPage is Dashboard);
            // No worksite is set right after login; one is set only by opening it from the
            // dashboard.
            Assert.Equal(("MARTIN", "D01", null), (GlobaleContext.UserConnected.Code, GlobaleContext.Dossier.Code, GlobaleContext.WorkSite));
            Assert.False(TokenStorage.IsTokenExpired(TokenStorage.GetTokenAsync().Result));
        }

        [Fact]
        public void AWrongPasswordAnEmptyFieldOrAnUnreachableServerLeavesTheLoginPage()
        {
            using var session = new UiSession();
            Host.WaitUntil(() => Host.ShownPage is LoginPage);
            // Connecting with empty fields must do nothing harmful; WaitIdle lets it settle before
            // the real attempt.
            Host.Invoke(() => Find<SfButton>(LoginPage).SendClicked());
            Host.WaitIdle();
            session.Login(password: "faux");
            Host.WaitUntil(() => Host.Dialogs.Any(d => d.Message == "Mauvais identifiant ou mot de passe"));

            // With the server gone, a new attempt must be caught and kept in LastException instead
            // of crashing, leaving the page, the token and the unhandled list unchanged.
            session.Server.Dispose();
            Host.Invoke(() => Find<SfButton>(LoginPage).SendClicked());

            Host.WaitUntil(() => LoginModel.LastException is ServerUnreachableException);
            Assert.IsType<LoginPage>(Host.ShownPage);
            Assert.Null(TokenStorage.GetTokenAsync().Result);
            Assert.Empty(Host.UnhandledExceptions);
        }

        [Fact]
        public void LoggingOutGoesBackToLoginAndEndsTheSessionOnTheServer()
        {
            using var session = new UiSession();
            session.Login();
            Host.WaitUntil(() => Host.ShownPage is Dashboard);
            string token = TokenStorage.GetTokenAsync().Result;

            // Logging out is driven through the toolbar, as a user would.
            PressToolbar("Déconnexion");

            Host.WaitUntil(() => Host.ShownPage is LoginPage && string.IsNullOrEmpty(TokenStorage.GetTokenAsync().Result));
            // The old token is put back locally so the next call shows whether the server still
            // accepts it.
            TokenStorage.SaveTokenAsync(token).Wait();
            var dossiers = (Services.Interfaces.IDossierDataService)Dependencies.ServiceProvider.GetService(typeof(Services.Interfaces.IDossierDataService));
            // A Failed status means the session was ended on the server, not just by deleting the
            // token on the device.
            Assert.Equal(ResponseStatus.Failed, dossiers.GetDossierAsync(new Models.Parameters.DossierParameters("D01"), Enum.LoadType.LoadFromServer).Result.Status);
        }

        [Fact]
        public void ATokenNearItsEndIsRenewedAndAnEndedOneIsReported()
        {
            // A four-minute lifetime makes the token count as near its end as soon as it is
            // issued.
            using var session = new UiSession(tokenLifetime: TimeSpan.FromMinutes(4));
            session.Login();
            Host.WaitUntil(() => Host.ShownPage is Dashboard && ((DashboardViewModel)Host.ShownPage.BindingContext).ListConstructionSites?.Count > 0);
            string first = TokenStorage.GetTokenAsync().Result;

            // A refresh is the call that should renew the token before it is used.
            Host.Invoke(() => ((DashboardViewModel)Host.ShownPage.BindingContext).RefreshChantierCommand.Execute(null));

            Host.WaitUntil(() => TokenStorage.GetTokenAsync().Result != first && !((DashboardViewModel)Host.ShownPage.BindingContext).TokenExpired);
            // The stored token expired an hour ago, and the dashboard must flag it within five
            // seconds with no further action from the test.
            TokenStorage.SaveTokenAsync(new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().WriteToken(
                new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(expires: DateTime.UtcNow.AddHours(-1), notBefore: DateTime.UtcNow.AddHours(-2)))).Wait();
            Host.WaitUntil(() => ((DashboardViewModel)Host.ShownPage.BindingContext).TokenExpired, TimeSpan.FromSeconds(5));
        }

        [Fact]
        public void TheDashboardListsTheUsersWorksitesAndFiltersThem()
        {
            using var session = new UiSession();
            session.Login("DURAND", "durand");
            Host.WaitUntil(() => Host.ShownPage is Dashboard dashboard && ((DashboardViewModel)dashboard.BindingContext).ListConstructionSites?.Count > 0);
            var model = (DashboardViewModel)Host.ShownPage.BindingContext;
            string[] all = model.ListConstructionSites.Select(k => k.Code).ToArray();

            PressToolbar("Recherche");
            // Searching by the first five letters of the last worksite's description relies on the
            // seeded data keeping that prefix unique.
            Host.Invoke(() => Find<SearchBar>(Host.ShownPage).Text = model.ListConstructionSites.Last().Description.Substring(0, 5));
            Assert.Equal(new[] { all.Last() }, model.ListConstructionSites.Select(k => k.Code));
            // The first worksite is removed on the server, so a reload must show one fewer.
            session.Server.Store.Edit(store => ((Newtonsoft.Json.Linq.JArray)store["Chantiers"]).RemoveAt(0));
            Host.Invoke(() => Find<SearchBar>(Host.ShownPage).Text = "");
            // Setting IsRefreshing, as a pull gesture would, triggers the reload; the search bar
            // must stay visible afterwards.
            Host.Invoke(() => Find<RefreshView>(Host.ShownPage).IsRefreshing = true);

            Host.WaitUntil(() => model.ListConstructionSites.Count == all.Length - 1);
            Assert.True(Host.Invoke(() => Find<SearchBar>(Host.ShownPage).IsVisible));
        }

        [Fact]
        public void TheSearchPassesOverAWorksiteWithoutDescriptionAndItsClearingBringsItBack()
        {
            // The second worksite gets no description, so the search filter must cope with a null
            // value.
            using var session = new UiSession(seed: store => store["Chantiers"][1]["Description"] = null);
            session.Login();
            Host.WaitUntil(() => Host.ShownPage is Dashboard dashboard && ((DashboardViewModel)dashboard.BindingContext).ListConstructionSites?.Count == 2);
            var model = (DashboardViewModel)Host.ShownPage.BindingContext;

            PressToolbar("Recherche");
            // "tilleuls" matches only CH001, and the worksite without a description is skipped
            // rather than failing the search.
            Host.Invoke(() => Find<SearchBar>(Host.ShownPage).Text = "tilleuls");
            Assert.Equal(new[] { "CH001" }, model.ListConstructionSites.Select(k => k.Code));
            Host.Invoke(() => Find<SearchBar>(Host.ShownPage).Text = "");
            // Clearing the search brings back the full list, including the worksite without a
            // description.
            Assert.Equal(2, model.ListConstructionSites.Count);
        }

        [Fact]
        public void ACardButtonOpensTheWorksiteOnItsTabWithTheTabsTheRightsAllow()
        {
            // The first report's date is set to today so the comment tab has a journal entry to
            // show.
            using var session = new UiSession(seed: store => store["Rapports"][0]["Date"] = DateTime.Today.ToString("yyyy-MM-dd"));
            session.Login("DURAND", "durand");
            // Under DURAND's rights, only the labour and comment buttons on the CH001 card are
            // expected to be visible.
            Assert.Equal(new[] { true, false, false, false, true, false }, new[] { DashboardButton<InputLabor>("CH001"), DashboardButton<InputEquipment>("CH001"),
                DashboardButton<SaisieDepense>("CH001"), DashboardButton<RapprochementBonLivraison>("CH001"), DashboardButton<InputCommentaire>("CH001"),
                DashboardButton<GED>("CH001") }.Select(b => b.IsVisible));

            var comments = OpenTab<InputCommentaire>("CH001");

            var page = (ChantierTabbedPage)Host.ShownPage;
            var tabs = Host.Invoke(() => Find<Syncfusion.XForms.TabView.SfTabView>(page));
            // Index 4 is the comment tab's place among all tabs, while only two headers are shown.
            Assert.Equal(("CH001", 4, 2), (GlobaleContext.WorkSite.Code, tabs.SelectedIndex, tabs.VisibleHeaderCount));
            Assert.Equal(new[] { "SaisieMO", "SaisieCommentaire" }, Host.Invoke(() => tabs.Items.Where(t => t.IsVisible).Select(t => t.StyleId).ToArray()));
            Host.WaitUntil(() => ((InputCommentaireViewModel)comments.BindingContext).CommentaireJournal == "Coffrage des poteaux du RDC terminé.");
            var labour = (InputLaborViewModel)Host.Invoke(() => All<InputLabor>(page).Single()).BindingContext;
            // The labour tab loads no lines until it is selected, so its list is still empty here.
            Assert.Null(labour.ListInputLaborLines?.FirstOrDefault());
            // Selecting the labour tab is what triggers its loading.
            Host.Invoke(() => tabs.SelectTab(0));
            Host.WaitUntil(() => labour.ListInputLaborLines?.Count > 0);
        }
    }
}
