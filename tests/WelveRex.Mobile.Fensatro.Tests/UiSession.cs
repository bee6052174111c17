using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FensatroServer;
using FormsHost;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>
    /// The app started as the Android head starts it, over a fresh FensatroServer on loopback,
    /// with an empty cache and token store; and what a finger does on its pages.
    /// </summary>
    sealed class UiSession : IDisposable
    {
        public RunningServer Server { get; }
        readonly string storage;

        public UiSession(TimeSpan? tokenLifetime = null, Action<Newtonsoft.Json.Linq.JObject> seed = null)
        {
            TestEnvironment.Init();
            Host.RegisterPlatformServices(() => DependencyService.Register<ILoggerService, HostLoggerService>());
            Server = FensatroServer.Server.Start(0, tokenLifetime);
            if (seed != null)
                Server.Store.Edit(seed);
            storage = Directory.CreateTempSubdirectory("fensatro-ui-").FullName;
            EssentialsStandIn.StorageFolder = storage;
            Settings.IpAddr = "http://127.0.0.1";
            Settings.Port = Server.Port;
            TestEnvironment.ClearCache();
            Host.ClearDialogs();
            Host.Start(() => Dependencies.Init());
        }

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element => All<T>(root).First(e => match == null || match(e));

        public static IEnumerable<T> All<T>(Element root) where T : Element
        {
            if (root is T found)
                yield return found;
            foreach (Element child in ((IElementController)root).LogicalChildren)
                foreach (T descendant in All<T>(child))
                    yield return descendant;
        }

        /// <summary>
        /// Taps the row of the list on the top popup whose item has this code.
        /// </summary>
        public static void TapInTopPopup(string code)
        {
            Host.WaitUntil(() => Host.TopPopup != null && All<SfListView>(Host.TopPopup).Any(l => Items(l).Any(i => CodeOf(i) == code)));
            Host.Invoke(() =>
            {
                SfListView list = All<SfListView>(Host.TopPopup).First(l => Items(l).Any(i => CodeOf(i) == code));
                list.Tap(Items(list).First(i => CodeOf(i) == code));
            });
        }

        static IEnumerable<object> Items(SfListView list) => list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();

        static string CodeOf(object item) => item?.GetType().GetProperty("Code")?.GetValue(item) as string;

        /// <summary>
        /// Picks the user and the dossier through the login page's magnifiers, types the password
        /// and presses SE CONNECTER.
        /// </summary>
        public void Login(string user = "MARTIN", string password = "martin", string dossier = "D01")
        {
            Host.WaitUntil(() => Host.ShownPage is LoginPage);
            var page = (LoginPage)Host.ShownPage;
            Host.Invoke(() => MagnifierOf(page, "userNameEntry").SendClicked());
            TapInTopPopup(user);
            Host.WaitUntil(() => Host.TopPopup == null && page.FindByName<Entry>("userNameEntry").Text == user);
            Host.Invoke(() => MagnifierOf(page, "dossierEntry").SendClicked());
            TapInTopPopup(dossier);
            Host.WaitUntil(() => Host.TopPopup == null && page.FindByName<Entry>("dossierEntry").Text == dossier);
            Host.Invoke(() =>
            {
                page.FindByName<Entry>("PasswordEntry").Text = password;
                Find<Syncfusion.XForms.Buttons.SfButton>(page).SendClicked();
            });
        }

        public static T Find<T>(string text) where T : Button => Host.Invoke(() => Find<T>(Host.TopPopup ?? (Element)Host.ShownPage, b => b.Text == text));

        public static void Press(string text) => Host.Invoke(() => Find<Button>(text).SendClicked());

        public static void PressToolbar(string text) => Host.Invoke(() => ((IMenuItemController)Host.ShownPage.ToolbarItems.First(t => t.Text == text)).Activate());

        /// <summary>
        /// A finger's swipe in that direction over the view that takes it.
        /// </summary>
        public static void Swipe(Element root, SwipeDirection direction) => Host.Invoke(() =>
        {
            View view = All<View>(root).First(v => v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any(g => g.Direction == direction));
            view.GestureRecognizers.OfType<SwipeGestureRecognizer>().First(g => g.Direction == direction).SendSwiped(view, direction);
        });

        public static bool Shows(string text) => Host.Invoke(() => All<Label>(Host.TopPopup ?? (Element)Host.ShownPage).Any(l => l.Text == text && l.IsVisible));

        /// <summary>
        /// From the dashboard, opens a tab of a worksite as its card's button does: the worksite
        /// is loaded, then the tab is shown and loaded.
        /// </summary>
        public static T OpenTab<T>(string worksite) where T : Views.Components.FensatroContentView, new()
        {
            Host.WaitUntil(() => Host.ShownPage is Dashboard dashboard && ((ViewModels.DashboardViewModel)dashboard.BindingContext).ListConstructionSites?.Count > 0);
            var model = (ViewModels.DashboardViewModel)Host.ShownPage.BindingContext;
            Host.Run(() => model.SetChantier(model.ListConstructionSites.First(k => k.Code == worksite)));
            return Host.Run(async () =>
            {
                var tab = new T();
                await Host.ShownPage.Navigation.PushAsync(new ContentPage { Content = tab });
                tab.LoadTab();
                return tab;
            });
        }

        static ImageButton MagnifierOf(Page page, string entryName) =>
            Find<ImageButton>((Element)page.FindByName<Entry>(entryName).Parent);

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(storage, true);
        }
    }
}
