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

        /// <summary>
        /// The elements of type T under root, as the page holds them.
        /// </summary>
        public static List<T> All<T>(Element root) where T : Element =>
            Host.Invoke(() => Tree(root).OfType<T>().ToList());

        static IEnumerable<Element> Tree(Element root) =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Tree));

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

        static readonly Type[] Tabs = { typeof(InputLabor), typeof(InputEquipment), typeof(SaisieDepense), typeof(RapprochementBonLivraison), typeof(InputCommentaire), typeof(GED) };

        /// <summary>
        /// The rows of a CollectionView, made from its template as the renderer makes them.
        /// </summary>
        public static View[] Rows(CollectionView list) => Host.Invoke(() => list.ItemsSource.Cast<object>().Select(item =>
        {
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = item;
            row.Parent = list;
            return row;
        }).ToArray());

        /// <summary>
        /// The button of a worksite's card on the dashboard that opens the tab of that type, the
        /// card opened.
        /// </summary>
        public static Views.Components.Dashboard.DashboardButton DashboardButton<T>(string worksite) where T : View
        {
            Host.WaitUntil(() => Host.ShownPage is Dashboard dashboard && ((ViewModels.DashboardViewModel)dashboard.BindingContext).ListConstructionSites?.Count > 0);
            View card = Rows(Host.Invoke(() => Find<CollectionView>(Host.ShownPage))).First(row => ((Dto.KeyDto)row.BindingContext).Code == worksite);
            Host.Invoke(() => Find<Xamarin.CommunityToolkit.UI.Views.Expander>(card).TapHeader());
            return Host.Invoke(() => Find<Views.Components.Dashboard.DashboardButton>(card, b => b.TabValue == Array.IndexOf(Tabs, typeof(T))));
        }

        /// <summary>
        /// From the dashboard, opens a worksite's tab with its card's button: the worksite page
        /// shows, on that tab.
        /// </summary>
        public static T OpenTab<T>(string worksite) where T : View
        {
            var button = DashboardButton<T>(worksite);
            Assert.True(Host.Invoke(() => button.IsVisible), "The dashboard does not show that tab's button.");
            Host.Invoke(() => button.SendClicked());
            Host.WaitUntil(() => Host.ShownPage is ChantierTabbedPage);
            return Host.Invoke(() => All<T>(Host.ShownPage).Single());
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
