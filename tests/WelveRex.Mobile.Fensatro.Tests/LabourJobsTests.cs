using System;
using System.Collections.Generic;
using System.Linq;
using FormsHost;
using Newtonsoft.Json.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Pickers;
using Syncfusion.XForms.TabView;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views;
using WelveRex.Mobile.Fensatro.Views.Components;
using Xamarin.Forms;
using Xunit;
using static WelveRex.Mobile.Fensatro.Tests.UiSession;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>Jobs 10 to 20: the week's labour and equipment lines of a worksite, and their tasks.</summary>
    [Collection(ServerCollection.Name)]
    public class LabourJobsTests
    {
        static readonly string[] DayNames = { "Lu", "Ma", "Mer", "Je", "Ve", "Sa", "Di" };

        static T Open<T>(UiSession session, int lines, string user = "MARTIN") where T : FensatroContentView, new()
        {
            session.Login(user, user.ToLowerInvariant());
            T tab = OpenTab<T>("CH001");
            Host.WaitUntil(() => !((BaseViewModel)tab.BindingContext).IsBusy && Lines(tab).Count == lines);
            return tab;
        }

        /// <summary>The list of the tab (Entreprises / Intérimaires, Interne / Externe) shown.</summary>
        static SfListView ListOf(FensatroContentView tab) => Host.Invoke(() =>
        {
            var tabs = Find<SfTabView>(tab);
            return Find<SfListView>(tabs.Items[tabs.SelectedIndex]);
        });

        static List<WebLigneSaisie> Lines(FensatroContentView tab) => Host.Invoke(() => ListOf(tab).DataSource.Items.Cast<WebLigneSaisie>().ToList());

        static WebLigneSaisie Line(FensatroContentView tab, string description) => Lines(tab).Single(l => l.Description == description);

        static Frame Row(FensatroContentView tab, string description) => Host.Invoke(() => Find<Frame>(ListOf(tab), f => f.BindingContext == Line(tab, description)));

        /// <summary>The buttons of a day's column in a row: its value, then its copies to the week and to the others.</summary>
        static List<Button> Day(FensatroContentView tab, string description, int day) => Host.Invoke(() =>
            All<StackLayout>(Row(tab, description)).First(s => s.Children.FirstOrDefault() is Label l && l.Text == DayNames[day]).Children.OfType<Button>().ToList());

        static string[] DayTexts(FensatroContentView tab, string description) => Enumerable.Range(0, 7).Select(d => Host.Invoke(() => Day(tab, description, d)[0].Text)).ToArray();

        static void Tap(Button button) => Host.Invoke(() => button.SendClicked());

        static void PressInRow(FensatroContentView tab, string description, string text) => Tap(Host.Invoke(() => Find<Button>(Row(tab, description), b => b.Text == text)));

        static bool RowShows(FensatroContentView tab, string description, string text) => Host.Invoke(() => All<Label>(Row(tab, description)).Any(l => l.Text == text));

        static JArray Stored(UiSession session, string table) => session.Server.Store.Read(store => (JArray)store[table].DeepClone());

        static JObject StoredLine(UiSession session, string table, string who, string code) =>
            Stored(session, table).OfType<JObject>().Single(l => (string)l[who]["Code"] == code && (string)l["DateDebutSemaine"] == Monday.ToString("yyyy-MM-dd'T'00:00:00"));

        static double[] StoredDays(JObject line, string value) => line["Jours"].Select(j => (double)j[value]).ToArray();

        static DateTime Monday => DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

        [Fact]
        public void Job10_TheWeekOfLabourLinesIsBrowsedSearchedAndRefreshed()
        {
            using var session = new UiSession();
            InputLabor tab = Open<InputLabor>(session, 1);
            var model = (InputLaborViewModel)tab.BindingContext;

            Assert.Equal(new[] { "8.00", "8.00", "8.00", "8.00", "7.00", "0.00", "0.00" }, DayTexts(tab, "Pierre Lefèvre"));
            Assert.True(RowShows(tab, "Pierre Lefèvre", "Total 39.00"));

            string left = (string)Application.Current.Resources["ArrowLeftIcon"], right = (string)Application.Current.Resources["ArrowRightIcon"];
            Host.Invoke(() => Find<Button>(tab, b => b.Text == right).SendClicked());
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 0 && model.InfoDate.StartsWith("Semaine du " + Monday.AddDays(7).ToShortDateString()));
            Swipe(tab, SwipeDirection.Right);
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);
            Swipe(tab, SwipeDirection.Right);
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 0);
            Host.Invoke(() => Find<Button>(tab, b => b.Text == model.InfoDate).SendClicked());
            Host.Invoke(() => { var picker = Find<SfDatePicker>(tab); picker.PickDate(DateTime.Today); picker.Ok(); });
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);

            Host.Invoke(() => Find<SfTabView>(tab).SelectTab(1));
            Host.WaitUntil(() => !model.IsBusy && model.NatureMO == 1 && Lines(tab).Count == 0);
            Host.Invoke(() => Find<SfTabView>(tab).SelectTab(0));
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);

            Host.Invoke(() => Find<Button>(tab, b => b.Text == (string)Application.Current.Resources["MagnifyingGlassIcon"]).SendClicked());
            SearchBar search = Host.Invoke(() => Find<SearchBar>(ListOf(tab).Parent.Parent));
            Assert.True(Host.Invoke(() => search.IsVisible));
            Host.Invoke(() => search.Text = "karim");
            Assert.Empty(Lines(tab));
            Host.Invoke(() => search.Text = "pierre");
            Assert.Single(Lines(tab));

            session.Server.Store.Edit(store => store["PointagesSalarie"][0]["Jours"][0]["HeuresJour"] = 6.5);
            Host.Invoke(() => Find<RefreshView>(ListOf(tab).Parent).IsRefreshing = true);
            Host.WaitUntil(() => Day(tab, "Pierre Lefèvre", 0)[0].Text == "6.50");
        }

        /// <summary>Taps these rows of the shown page's list (a multi-select popup), then ✓.</summary>
        static void PickOnShownPage(params string[] codes)
        {
            Host.WaitUntil(() => Host.ShownPage is ContentPage page && !(page.Content is null) && codes.All(c => Host.Invoke(() => Find<SfListView>(page).DataSource.Items.Any(i => ((Dto.KeyDto)i).Code == c))));
            Host.Invoke(() =>
            {
                SfListView list = Find<SfListView>(Host.ShownPage);
                foreach (string code in codes)
                    list.Tap(list.DataSource.Items.First(i => ((Dto.KeyDto)i).Code == code));
                Host.ShownPage.FindByName<Button>("btnValidate").SendClicked();
            });
        }

        [Fact]
        public void Job11_EmployeesPickedInThePopupGetLinesOnTheServer()
        {
            using var session = new UiSession();
            InputLabor tab = Open<InputLabor>(session, 1);

            Host.Invoke(() => Find<ImageButton>(tab).SendClicked());
            Host.WaitUntil(() => Host.ShownPage is PopupEmployeeSelect page && Find<SfListView>(page).DataSource.Items.Count > 0);
            Assert.Equal(new[] { "S002", "S001" }, Host.Invoke(() => Find<SfListView>(Host.ShownPage).DataSource.Items.Select(i => ((Dto.KeyDto)i).Code).ToArray()));
            PickOnShownPage("S002");

            Host.WaitUntil(() => Host.ShownPage is ContentPage page && page.Content == tab && !((BaseViewModel)tab.BindingContext).IsBusy && Lines(tab).Count == 2);
            Assert.Equal(new[] { "0.00", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00" }, DayTexts(tab, "Karim Benali"));
            Assert.Equal(0, StoredDays(StoredLine(session, "PointagesSalarie", "Salarie", "S002"), "HeuresJour").Sum());
        }

        /// <summary>Taps the value of a day in a row: PopupInputHour opens on it.</summary>
        static PopupInputHour OpenDay(FensatroContentView tab, string description, int day)
        {
            Tap(Day(tab, description, day)[0]);
            Host.WaitUntil(() => Host.ShownPage is PopupInputHour popup && ((PopupInputHourViewModel)popup.BindingContext).ListRubricDisplay.Count > 0 && !((BaseViewModel)popup.BindingContext).IsBusy);
            return (PopupInputHour)Host.ShownPage;
        }

        static Controls.CustomSfNumericTextBox[] Boxes(Element root) => Host.Invoke(() => All<Controls.CustomSfNumericTextBox>(root).ToArray());

        /// <summary>The row of a rubric (or an activity) in the popup.</summary>
        static View Rubric(PopupInputHour popup, string libelle) => Host.Invoke(() =>
            All<View>(popup).First(v => (v is RubriqueTemplate || v is ActivityTemplate) && All<Label>(v).Any(l => l.Text == libelle)));

        static void Back() => Host.Invoke(() => Application.Current.MainPage.SendBackButtonPressed());

        [Fact]
        public void Job12_TheHoursAndRubricsOfADayAreSavedAndShownInTheRow()
        {
            using var session = new UiSession();
            InputLabor tab = Open<InputLabor>(session, 1);

            PopupInputHour popup = OpenDay(tab, "Pierre Lefèvre", 0);
            Assert.Equal(new[] { "Panier repas", "Trajet (km)", "Nuits de grand déplacement", "Observation" }, Host.Invoke(() => ((PopupInputHourViewModel)popup.BindingContext).ListRubricDisplay.Select(r => r.Rubrique.Libelle).ToArray()));
            Host.Invoke(() => { Boxes(popup)[0].TypeValue("7,5"); Boxes(popup)[1].TypeValue("1"); });
            Host.Invoke(() => Find<Syncfusion.XForms.Buttons.SfSwitch>(Rubric(popup, "Panier repas")).IsToggled = true);
            Host.Invoke(() => Boxes(Rubric(popup, "Trajet (km)"))[0].TypeValue("12.5"));
            Host.Invoke(() => Find<Entry>(Rubric(popup, "Observation"), e => !(e is Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox)).Text = "RAS");
            Host.Invoke(() => Find<DayPicker>(popup).FindByName<Button>("Tuesday").SendClicked());
            Host.WaitUntil(() => ((PopupInputHourViewModel)popup.BindingContext).TargetDayInt == 1 && Host.Invoke(() => Boxes(popup)[0].Value) is double d && d == 8);
            Host.Invoke(() => Boxes(popup)[0].TypeValue("4"));
            Back();

            Host.WaitUntil(() => Host.ShownPage is ContentPage page && page.Content == tab && StoredDays(StoredLine(session, "PointagesSalarie", "Salarie", "S001"), "HeuresJour")[7] == 34.5);
            JObject stored = StoredLine(session, "PointagesSalarie", "Salarie", "S001");
            Assert.Equal(new[] { 7.5, 4, 8, 8, 7, 0, 0, 34.5 }, StoredDays(stored, "HeuresJour"));
            Assert.Equal(1, (double)stored["Jours"][0]["HeuresNuit"]);
            Assert.Equal(new[] { "PAN=1", "TRAJ=12.5", "OBS=RAS" }, stored["Jours"][0]["SaisieRubrique"].Select(r => r["Clef"]["Code"] + "=" + ((string)r["Chaine"] ?? (string)r["Valeur"])).ToArray());
            Assert.Equal(new[] { "8.50", "4.00", "8.00", "8.00", "7.00", "0.00", "0.00" }, DayTexts(tab, "Pierre Lefèvre"));
            Assert.True(RowShows(tab, "Pierre Lefèvre", "Total 35.50"));
        }
    }
}
