using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FensatroServer;
using FormsHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.TreeView;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static WelveRex.Mobile.Fensatro.Tests.UiSession;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>
    /// The real App under FormsHost against a fresh FensatroServer, on a phone with nothing cached:
    /// a seed user logged in on dossier D01 and worksite CH001 (what LoginViewModel and
    /// DashboardViewModel leave in GlobaleContext), and the worksite's tabs hosted in a page as
    /// ChantierTabbedPage hosts them.
    /// </summary>
    sealed class ExpenseApp : IDisposable
    {
        readonly UiSession session;

        public RunningServer Server => session.Server;

        public ExpenseApp(string user = "MARTIN", Action<JObject> seed = null)
        {
            session = new UiSession(seed: seed);
            EssentialsStandIn.ClearRecords();
            session.Login(user, user.ToLowerInvariant());
        }

        public static T Get<T>() => Dependencies.ServiceProvider.GetService<T>();

        /// <summary>A tab of worksite CH001, opened from the dashboard.</summary>
        public static T OpenTab<T>() where T : View
        {
            T tab = UiSession.OpenTab<T>("CH001");
            Idle(tab);
            return tab;
        }

        /// <summary>Waits until the UI thread is idle and the view model of the element is not busy.</summary>
        public static void Idle(BindableObject element = null)
        {
            Host.WaitIdle();
            Host.WaitUntil(() => !(element?.BindingContext is BaseViewModel vm && (vm.IsBusy || vm.RefreshingList)));
            Host.WaitIdle();
        }

        public static P Popup<P>() where P : PopupPage
        {
            Host.WaitUntil(() => Host.TopPopup is P);
            Idle(Host.TopPopup);
            return (P)Host.TopPopup;
        }

        public static void Tap(Button button)
        {
            Host.Invoke(button.SendClicked);
            Host.WaitIdle();
        }

        /// <summary>Taps the item of that code in the list of the popup on top (when it shows it).</summary>
        public static void Pick(string code)
        {
            PopupPage popup = Host.TopPopup;
            SfListView list = null;
            object item = null;
            Host.WaitUntil(() =>
            {
                list = All<SfListView>(popup).FirstOrDefault(l => l.IsVisible && (item = CodeIn(l.DataSource.Items, code)) != null);
                return list != null;
            });
            Host.Invoke(() => list.Tap(item));
            Host.WaitUntil(() => Host.TopPopup != popup);
            Host.WaitIdle();
        }

        /// <summary>Taps the node of that code in the task tree of the popup on top, expanding the nodes on its path.</summary>
        public static void PickTask(string code)
        {
            PopupPage popup = Popup<PopupSelectTache>();
            SfTreeView tree = All<SfTreeView>(popup).Single();
            TreeViewNode node = null;
            Host.WaitUntil(() =>
            {
                var shown = Shown(tree.Nodes).ToList();
                node = shown.FirstOrDefault(n => ((IWebTache)n.Content).Code == code);
                var parent = shown.LastOrDefault(n => code.StartsWith(((IWebTache)n.Content).Code + ".") && !n.IsExpanded);
                if (node == null && parent != null)
                    tree.Expand(parent);
                return node != null;
            });
            Host.Invoke(() => tree.Tap(node));
            Host.WaitUntil(() => Host.TopPopup != popup);
            Host.WaitIdle();
        }

        public static IEnumerable<TreeViewNode> Shown(IEnumerable<TreeViewNode> nodes) =>
            nodes.SelectMany(n => n.IsExpanded ? new[] { n }.Concat(Shown(n.ChildNodes)) : new[] { n });

        public static object CodeIn(IEnumerable items, string code) =>
            items.Cast<object>().FirstOrDefault(i => (string)i.GetType().GetProperty("Code")?.GetValue(i) == code);

        /// <summary>The text of every label and button under root.</summary>
        public static string Text(Element root) =>
            Host.Invoke(() => string.Join("|", UiSession.All<Element>(root).Select(e => (e as Label)?.Text ?? (e as Button)?.Text).Where(t => !string.IsNullOrEmpty(t))));

        public static string Glass => (string)Application.Current.Resources["MagnifyingGlassIcon"];

        /// <summary>A finger typing text into the first or last numeric box of the page, and leaving it.</summary>
        public static void TypeIn(Element page, string text, bool last = true) =>
            Host.Invoke(() => (last ? All<SfNumericTextBox>(page).Last() : All<SfNumericTextBox>(page).First()).TypeValue(text));

        /// <summary>A finger tapping the card of that document: ModifyDeliveryOrder opens.</summary>
        public static ModifyDeliveryOrder OpenOrder(SaisieDepense tab, string code)
        {
            Host.Invoke(() => TouchEffect.SendTouch(All<Frame>(Card(tab, code)).First()));
            return Popup<ModifyDeliveryOrder>();
        }

        /// <summary>The swipe view of the card of that document in the expense list.</summary>
        public static SwipeView Card(SaisieDepense tab, string code) =>
            All<SwipeView>(tab).Single(s => ((BonLivraisonEnteteDto)s.BindingContext).Code == code);

        /// <summary>A finger swiping a card far enough to run its swipe item (left: "Envoyer", right: "Supprimer").</summary>
        public static void Swipe(SaisieDepense tab, string code, bool right)
        {
            var item = (SwipeItem)(right ? Card(tab, code).RightItems : Card(tab, code).LeftItems)[0];
            Assert.True(Host.Invoke(() => item.IsVisible), "The swipe item is hidden.");
            Host.Invoke(item.OnInvoked);
            Idle(tab);
        }

        /// <summary>
        /// On the matching tab: supplier F001 picked, its order expanded, its first line ticked.
        /// </summary>
        public static RapprochementBonLivraison TickTheFirstLineOfF001()
        {
            var tab = OpenTab<RapprochementBonLivraison>();
            Tap(All<Button>(tab).Single(b => b.Text == Glass));
            Popup<PopupFournisseurForRapprochementSelect>();
            Pick("F001");
            var tree = All<SfTreeView>(tab).Single();
            Host.WaitUntil(() => tree.Nodes.Count == 1);
            Host.Invoke(() => tree.Expand(tree.Nodes[0]));
            Host.WaitUntil(() => tree.Nodes[0].ChildNodes.Count == 2);
            Host.Invoke(() => tree.Check(tree.Nodes[0].ChildNodes[0], true));
            return tab;
        }

        public static JObject Order(RunningServer server, string code) =>
            server.Store.Read(data => (JObject)data["BonsLivraison"].FirstOrDefault(o => (string)o["Code"] == code)?.DeepClone());

        public void Dispose() => session.Dispose();
    }
}
