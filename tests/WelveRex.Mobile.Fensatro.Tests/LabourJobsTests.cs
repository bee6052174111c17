/*
 * Drives the worksite's labour and equipment entry tabs through a hosted UI session backed by an
 * in-memory server store, then checks both what the rows show and what the store holds. Each test
 * seeds or edits the store's JSON tables, opens a tab with Open, and acts through helpers that
 * find controls by type, text or binding context on the UI thread via Host.Invoke. Host.WaitUntil
 * on view-model busy flags, list counts or shown text orders each step before assertions. Stored
 * lines are read for the current week's Monday, and their Jours arrays hold eight entries: seven
 * days, then the week's total. Dispose runs after every test and fails it if the count of
 * unhandled UI exceptions grew.
 */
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
    public class LabourJobsTests : IDisposable
    {
        /// <summary>
        /// Day matches these against the first label of each day's StackLayout in a row, so index d
        /// is the same day as Jours[d] of a stored line, with 0 being Monday; the order must follow
        /// the columns the view renders.
        /// </summary>
        static readonly string[] DayNames = { "Lu", "Ma", "Mer", "Je", "Ve", "Sa", "Di" };

        /// <summary>
        /// Read when the test instance is built, so Dispose compares against the count from before
        /// this test's own actions.
        /// </summary>
        readonly int crashes = Host.UnhandledExceptions.Count;

        /// <summary>Nothing escaped to the UI thread (on a phone, the app would have crashed).</summary>
        public void Dispose() => Assert.Equal(crashes, Host.UnhandledExceptions.Count);

        /// <summary>
        /// Logs in with the user name lowercased as its password (MARTIN logs in with martin),
        /// opens worksite CH001's tab, and only returns once the view model is idle and the shown
        /// list holds exactly the given number of lines, so callers pass the count the seeded store
        /// will produce.
        /// </summary>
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
            // Reads the list of the selected tab, so after SelectTab every helper built on ListOf
            // (Lines, Row, Day) looks at the other tab's list.
            var tabs = Find<SfTabView>(tab);
            return Find<SfListView>(tabs.Items[tabs.SelectedIndex]);
        });

        /// <summary>
        /// Reads the data source's items, which follow the search filter: the search steps below
        /// see the count drop as soon as the text is set, without waiting. The cast throws if an
        /// item isn't a WebLigneSaisie.
        /// </summary>
        static List<WebLigneSaisie> Lines(FensatroContentView tab) => Host.Invoke(() => ListOf(tab).DataSource.Items.Cast<WebLigneSaisie>().ToList());

        /// <summary>
        /// Single throws when no line, or more than one, has this description, so descriptions must
        /// be unique within the shown list.
        /// </summary>
        static WebLigneSaisie Line(FensatroContentView tab, string description) => Lines(tab).Single(l => l.Description == description);

        /// <summary>
        /// BindingContext is compared by reference with the line just read, so after a reload the
        /// row is found again from the new item rather than from a stale one.
        /// </summary>
        static Frame Row(FensatroContentView tab, string description) => Host.Invoke(() => Find<Frame>(ListOf(tab), f => f.BindingContext == Line(tab, description)));

        /// <summary>The buttons of a day's column in a row: its value, then its copies to the week and to the others.</summary>
        static List<Button> Day(FensatroContentView tab, string description, int day) => Host.Invoke(() =>
            All<StackLayout>(Row(tab, description)).First(s => s.Children.FirstOrDefault() is Label l && l.Text == DayNames[day]).Children.OfType<Button>().ToList());

        /// <summary>
        /// One UI-thread read per day; a stored week of 8, 8, 8, 8, 7, 0, 0 gives "8.00" four
        /// times, "7.00", then "0.00" twice.
        /// </summary>
        static string[] DayTexts(FensatroContentView tab, string description) => Enumerable.Range(0, 7).Select(d => Host.Invoke(() => Day(tab, description, d)[0].Text)).ToArray();

        /// <summary>
        /// SendClicked must run on the UI thread, hence Host.Invoke.
        /// </summary>
        static void Tap(Button button) => Host.Invoke(() => button.SendClicked());

        /// <summary>
        /// Presses the first button in the row whose text is exactly this text, such as "Copier la
        /// semaine" or "Tâches".
        /// </summary>
        static void PressInRow(FensatroContentView tab, string description, string text) => Tap(Host.Invoke(() => Find<Button>(Row(tab, description), b => b.Text == text)));

        /// <summary>
        /// Exact text match only: "Total 39.00" is found, "39.00" on its own is not.
        /// </summary>
        static bool RowShows(FensatroContentView tab, string description, string text) => Host.Invoke(() => All<Label>(Row(tab, description)).Any(l => l.Text == text));

        /// <summary>
        /// DeepClone takes a snapshot inside the store read, so later edits by the app or the test
        /// don't change the array being asserted on.
        /// </summary>
        static JArray Stored(UiSession session, string table) => session.Server.Store.Read(store => (JArray)store[table].DeepClone());

        /// <summary>
        /// Picks the line whose party object (Salarie or Equipment, named by who) has this Code and
        /// whose week starts on this Monday at midnight in the store's date format; Single throws
        /// on none or on duplicates.
        /// </summary>
        static JObject StoredLine(UiSession session, string table, string who, string code) =>
            Stored(session, table).OfType<JObject>().Single(l => (string)l[who]["Code"] == code && (string)l["DateDebutSemaine"] == Monday.ToString("yyyy-MM-dd'T'00:00:00"));

        /// <summary>
        /// One value from every Jours entry, total entry included; a labour week of 8, 8, 8, 8, 7,
        /// 0, 0 comes back as eight numbers ending in 39.
        /// </summary>
        static double[] StoredDays(JObject line, string value) => line["Jours"].Select(j => (double)j[value]).ToArray();

        /// <summary>
        /// DayOfWeek counts Sunday as 0, so (d + 6) % 7 is the number of days since Monday: Monday
        /// 1 gives 0, Wednesday 3 gives 2, Sunday 0 gives 6.
        /// </summary>
        static DateTime Monday => DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

        [Fact]
        public void Job10_TheWeekOfLabourLinesIsBrowsedSearchedAndRefreshed()
        {
            using var session = new UiSession();
            // The seed holds one labour line for this week.
            InputLabor tab = Open<InputLabor>(session, 1);
            var model = (InputLaborViewModel)tab.BindingContext;

            // The seeded week is 8, 8, 8, 8, 7 hours, so the row's total label reads 39.00.
            Assert.Equal(new[] { "8.00", "8.00", "8.00", "8.00", "7.00", "0.00", "0.00" }, DayTexts(tab, "Pierre Lefèvre"));
            Assert.True(RowShows(tab, "Pierre Lefèvre", "Total 39.00"));

            // The arrow buttons are found by the text of these icon resources, so the lookups
            // depend on these resource keys.
            string left = (string)Application.Current.Resources["ArrowLeftIcon"], right = (string)Application.Current.Resources["ArrowRightIcon"];
            // The next week has no lines, and the header then starts with the next Monday's date.
            Host.Invoke(() => Find<Button>(tab, b => b.Text == right).SendClicked());
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 0 && model.InfoDate.StartsWith("Semaine du " + Monday.AddDays(7).ToShortDateString()));
            // A right swipe goes back one week: first to this week, which has the line, then to
            // the previous week, which has none.
            Swipe(tab, SwipeDirection.Right);
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);
            Swipe(tab, SwipeDirection.Right);
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 0);
            // The header button is found by its text being the current InfoDate; picking today and
            // pressing OK brings the tab back to this week.
            Host.Invoke(() => Find<Button>(tab, b => b.Text == model.InfoDate).SendClicked());
            Host.Invoke(() => { var picker = Find<SfDatePicker>(tab); picker.PickDate(DateTime.Today); picker.Ok(); });
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);

            // The second tab sets NatureMO to 1, which lists no lines in the seed; going back to
            // the first tab lists the line again.
            Host.Invoke(() => Find<SfTabView>(tab).SelectTab(1));
            Host.WaitUntil(() => !model.IsBusy && model.NatureMO == 1 && Lines(tab).Count == 0);
            Host.Invoke(() => Find<SfTabView>(tab).SelectTab(0));
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);

            // The magnifying-glass button shows the search bar, which sits in the list's
            // grandparent.
            Host.Invoke(() => Find<Button>(tab, b => b.Text == (string)Application.Current.Resources["MagnifyingGlassIcon"]).SendClicked());
            SearchBar search = Host.Invoke(() => Find<SearchBar>(ListOf(tab).Parent.Parent));
            Assert.True(Host.Invoke(() => search.IsVisible));
            // Text that matches no line empties the data source, while lowercase text that matches
            // the line's description keeps it, so the filter ignores case.
            Host.Invoke(() => search.Text = "karim");
            Assert.Empty(Lines(tab));
            Host.Invoke(() => search.Text = "pierre");
            Assert.Single(Lines(tab));

            // Edits the store behind the app's back; pulling to refresh must re-read the server
            // for Monday to show 6.50.
            session.Server.Store.Edit(store => store["PointagesSalarie"][0]["Jours"][0]["HeuresJour"] = 6.5);
            Host.Invoke(() => Find<RefreshView>(ListOf(tab).Parent).IsRefreshing = true);
            Host.WaitUntil(() => Day(tab, "Pierre Lefèvre", 0)[0].Text == "6.50");
        }

        /// <summary>Taps these rows of the shown page's list (a multi-select popup), then ✓.</summary>
        static void PickOnShownPage(params string[] codes)
        {
            // The popup's items load asynchronously, so this waits until the page has content and
            // its list holds every requested code before tapping. Items that aren't a Dto.KeyDto
            // would make the cast throw.
            Host.WaitUntil(() => Host.ShownPage is ContentPage page && !(page.Content is null) && codes.All(c => Host.Invoke(() => Find<SfListView>(page).DataSource.Items.Any(i => ((Dto.KeyDto)i).Code == c))));
            Host.Invoke(() =>
            {
                // Tapping each item selects it, then btnValidate confirms the selection; all of it
                // runs in one UI-thread call.
                SfListView list = Find<SfListView>(Host.ShownPage);
                foreach (string code in codes)
                    list.Tap(list.DataSource.Items.First(i => ((Dto.KeyDto)i).Code == code));
                Host.ShownPage.FindByName<Button>("btnValidate").SendClicked();
            });
        }

        [Fact]
        public void Job11_EmployeesPickedInThePopupGetLinesOnTheServer()
        {
            // Adds a third employee of NatureMO 0 to the seed, so the picker lists three
            // employees.
            using var session = new UiSession(seed: store => ((JArray)store["Salaries"]).Add(JObject.Parse("{ 'Dossier': 'D01', 'Code': 'S004', 'Description': 'Luc Garnier', 'NatureMO': 0 }")));
            InputLabor tab = Open<InputLabor>(session, 1);

            // The tab's ImageButton opens the employee picker.
            Host.Invoke(() => Find<ImageButton>(tab).SendClicked());
            Host.WaitUntil(() => Host.ShownPage is PopupEmployeeSelect page && Find<SfListView>(page).DataSource.Items.Count == 3);
            // Searching narrows the list to S002, which is tapped; clearing the search brings S004
            // back. The stored codes checked below show that S002 stayed selected across the
            // search change.
            PressToolbar("Recherche");
            Host.Invoke(() => Find<SearchBar>(Host.ShownPage).Text = "kar");
            Assert.Equal(new[] { "S002" }, Host.Invoke(() => Find<SfListView>(Host.ShownPage).DataSource.Items.Select(i => ((Dto.KeyDto)i).Code).ToArray()));
            Host.Invoke(() => Find<SfListView>(Host.ShownPage).Tap(Find<SfListView>(Host.ShownPage).DataSource.Items[0]));
            Host.Invoke(() => Find<SearchBar>(Host.ShownPage).Text = "");
            PickOnShownPage("S004");

            // The picker closes back to the worksite page, and the list then shows the seeded line
            // plus the two new ones.
            Host.WaitUntil(() => Host.ShownPage is ChantierTabbedPage && !((BaseViewModel)tab.BindingContext).IsBusy && Lines(tab).Count == 3);
            // A newly added line starts with no hours on any day.
            Assert.Equal(new[] { "0.00", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00" }, DayTexts(tab, "Luc Garnier"));
            Assert.Equal(new[] { "S001", "S002", "S004" }, Stored(session, "PointagesSalarie").Select(l => (string)l["Salarie"]["Code"]).ToArray());
            // Zero across all eight entries, total included.
            Assert.Equal(0, StoredDays(StoredLine(session, "PointagesSalarie", "Salarie", "S002"), "HeuresJour").Sum());
        }

        /// <summary>Taps the value of a day in a row: PopupInputHour opens on it.</summary>
        static PopupInputHour OpenDay(FensatroContentView tab, string description, int day)
        {
            // Index 0 of a day's buttons is its value; the other two are the copy buttons.
            Tap(Day(tab, description, day)[0]);
            // Waits for the rubric list and, when activities are enabled, the activity list to be
            // filled and the model to be idle, so the boxes read next exist.
            Host.WaitUntil(() => Host.ShownPage is PopupInputHour popup && popup.BindingContext is PopupInputHourViewModel model
                && model.ListRubricDisplay.Count > 0 && (!model.ActivityEnabled || model.ListActivityDisplay.Count > 0) && !model.IsBusy);
            return (PopupInputHour)Host.ShownPage;
        }

        /// <summary>The numeric boxes shown under root (a rubric row shows the one of its type).</summary>
        static Controls.CustomSfNumericTextBox[] Boxes(Element root) => Host.Invoke(() => All<Controls.CustomSfNumericTextBox>(root).Where(IsShown).ToArray());

        /// <summary>The row of a rubric (or an activity) in the popup.</summary>
        static View Rubric(PopupInputHour popup, string libelle) => Host.Invoke(() =>
            All<View>(popup).First(v => (v is RubriqueTemplate || v is ActivityTemplate) && All<Label>(v).Any(l => l.Text == libelle)));

        /// <summary>The back button closes PopupInputHour; the tab then shows the line as the server reloaded it.</summary>
        static void BackTo(FensatroContentView tab, string description)
        {
            // The item read before leaving is kept so the wait ends only once the list holds a
            // different object for this line, meaning the tab reloaded it after the popup closed.
            WebLigneSaisie before = Line(tab, description);
            Host.Invoke(() => Application.Current.MainPage.SendBackButtonPressed());
            Host.WaitUntil(() => Host.ShownPage is ChantierTabbedPage && !((BaseViewModel)tab.BindingContext).IsBusy && Line(tab, description) != before);
        }

        [Fact]
        public void Job12_TheHoursAndRubricsOfADayAreSavedAndShownInTheRow()
        {
            using var session = new UiSession();
            InputLabor tab = Open<InputLabor>(session, 1);

            PopupInputHour popup = OpenDay(tab, "Pierre Lefèvre", 0);
            // The popup lists the labour rubrics in this order.
            Assert.Equal(new[] { "Panier repas", "Trajet (km)", "Nuits de grand déplacement", "Observation" }, Host.Invoke(() => ((PopupInputHourViewModel)popup.BindingContext).ListRubricDisplay.Select(r => r.Rubrique.Libelle).ToArray()));
            // Box 0 takes the day's hours and box 1 its night hours; "7,5" with a comma is stored
            // as 7.5, and "12.5" with a dot below is stored as 12.5 too.
            Host.Invoke(() => { Boxes(popup)[0].TypeValue("7,5"); Boxes(popup)[1].TypeValue("1"); });
            // The switch of this rubric is stored as a Valeur of 1.
            Host.Invoke(() => Find<Syncfusion.XForms.Buttons.SfSwitch>(Rubric(popup, "Panier repas")).IsToggled = true);
            Host.Invoke(() => Boxes(Rubric(popup, "Trajet (km)"))[0].TypeValue("12.5"));
            // The Observation row's text Entry, not its numeric box, stores its text as Chaine.
            Host.Invoke(() => Find<Entry>(Rubric(popup, "Observation"), e => !(e is Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox)).Text = "RAS");
            // Moves the popup to Tuesday; waiting until the first box shows Tuesday's seeded 8
            // makes sure the 4 typed next goes to Tuesday and not Monday.
            Host.Invoke(() => Find<DayPicker>(popup).FindByName<Button>("Tuesday").SendClicked());
            Host.WaitUntil(() => ((PopupInputHourViewModel)popup.BindingContext).TargetDayInt == 1 && Host.Invoke(() => Boxes(popup)[0].Value) is double d && d == 8);
            Host.Invoke(() => Boxes(popup)[0].TypeValue("4"));
            BackTo(tab, "Pierre Lefèvre");

            JObject stored = StoredLine(session, "PointagesSalarie", "Salarie", "S001");
            // 7.5 + 4 + 8 + 8 + 7 = 34.5 in the total entry; Monday keeps the values typed before
            // the day change.
            Assert.Equal(new[] { 7.5, 4, 8, 8, 7, 0, 0, 34.5 }, StoredDays(stored, "HeuresJour"));
            Assert.Equal(1, (double)stored["Jours"][0]["HeuresNuit"]);
            Assert.Equal(new[] { "PAN=1", "TRAJ=12.5", "OBS=RAS" }, stored["Jours"][0]["SaisieRubrique"].Select(r => r["Clef"]["Code"] + "=" + ((string)r["Chaine"] ?? (string)r["Valeur"])).ToArray());
            // A row's day shows day plus night hours: Monday's 7.5 + 1 = 8.50, and the row total
            // is 34.5 + 1 = 35.50.
            Assert.Equal(new[] { "8.50", "4.00", "8.00", "8.00", "7.00", "0.00", "0.00" }, DayTexts(tab, "Pierre Lefèvre"));
            Assert.True(RowShows(tab, "Pierre Lefèvre", "Total 35.50"));
        }

        /// <summary>
        /// A line of this week on the server for one more employee or machine, with nothing entered
        /// (the seed's first line of the table, re-labelled).
        /// </summary>
        static void AddStoredLine(UiSession session, string table, string code, params string[] units) => session.Server.Store.Edit(store =>
        {
            // Uses the table's first line as the template, so the table must hold at least one
            // line; fields not reset below, such as rubric entries, are kept from it.
            var line = (JObject)store[table][0].DeepClone();
            // The table name picks both the key holding the party object and the master table it
            // is copied from.
            string who = table == "PointagesSalarie" ? "Salarie" : "Equipment";
            var row = store[who == "Salarie" ? "Salaries" : "Materiels"].OfType<JObject>().Single(r => (string)r["Code"] == code);
            // A new guid keeps the copy from being taken for the template line.
            line["guid"] = Guid.NewGuid().ToString();
            line["Code"] = line["Clef"]["Code"] = code;
            line["Description"] = line["Clef"]["Description"] = row["Description"];
            line[who] = row.DeepClone();
            // Zeroes every quantity of all eight Jours entries, total entry included.
            foreach (JObject day in line["Jours"])
                foreach (string value in new[] { "HeuresJour", "QuantiteMateriel1", "QuantiteMateriel2", "QuantiteMateriel3" })
                    day[value] = 0.0;
            // Missing units come back as null from ElementAtOrDefault: passing "Heure" and
            // "Kilomètre" leaves UniteMateriel3 null.
            foreach (JObject day in line["Jours"])
                for (int u = 0; u < 3; u++)
                    day["UniteMateriel" + (u + 1)] = units.ElementAtOrDefault(u);
            ((JArray)store[table]).Add(line);
        });

        [Fact]
        public void Job13_ADayGoesToTheWeekOrToTheOthersAndAWeekToTheOthersAfterAConfirm()
        {
            using var session = new UiSession();
            // Adds an empty second employee line, so there is another line to copy to.
            AddStoredLine(session, "PointagesSalarie", "S002");
            InputLabor tab = Open<InputLabor>(session, 2);

            // The first tap on Friday's copy-to-others button is declined at its confirm; after
            // the second tap the other line's Friday shows 7.00, so that confirm went ahead.
            Host.AnswerAlert(false);
            Tap(Day(tab, "Pierre Lefèvre", 4)[2]);
            Host.WaitUntil(() => Host.LastDialog?.Message == "Voulez-vous copier les informations du jour de ce salarié pour tous les salariés de la semaine?");
            Tap(Day(tab, "Pierre Lefèvre", 4)[2]);
            Host.WaitUntil(() => Day(tab, "Karim Benali", 4)[0].Text == "7.00");
            // Only Friday was copied: 7 on Friday and 7 as the week's total.
            Assert.Equal(new[] { 0, 0, 0, 0, 7, 0, 0, 7.0 }, StoredDays(StoredLine(session, "PointagesSalarie", "Salarie", "S002"), "HeuresJour"));

            // Index 1 copies a day to its own week: Friday's 7 lands on Monday to Friday only,
            // leaving the weekend at 0 for a total of 35.
            Tap(Day(tab, "Karim Benali", 4)[1]);
            Host.WaitUntil(() => DayTexts(tab, "Karim Benali")[0] == "7.00");
            Assert.Equal(new[] { "7.00", "7.00", "7.00", "7.00", "7.00", "0.00", "0.00" }, DayTexts(tab, "Karim Benali"));
            Assert.Equal(new[] { 7, 7, 7, 7, 7, 0, 0, 35.0 }, StoredDays(StoredLine(session, "PointagesSalarie", "Salarie", "S002"), "HeuresJour"));

            // Copying the seeded line's whole week overwrites the other line's days with 8, 8, 8,
            // 8, 7, total 39.
            PressInRow(tab, "Pierre Lefèvre", "Copier la semaine");
            Host.WaitUntil(() => DayTexts(tab, "Karim Benali")[0] == "8.00");
            Assert.Equal(new[] { 8, 8, 8, 8, 7, 0, 0, 39.0 }, StoredDays(StoredLine(session, "PointagesSalarie", "Salarie", "S002"), "HeuresJour"));
            Assert.True(RowShows(tab, "Karim Benali", "Total 39.00"));
        }

        [Fact]
        public void Job14_ASwipedLineIsDeletedOnceConfirmed()
        {
            using var session = new UiSession();
            AddStoredLine(session, "PointagesSalarie", "S002");
            InputLabor tab = Open<InputLabor>(session, 2);

            // A 60-unit swipe raises no dialog, as the count of two after the two longer swipes
            // shows.
            Host.Invoke(() => ListOf(tab).Swipe(Line(tab, "Karim Benali"), 60));
            Host.AnswerAlert(false);
            // The first 120-unit swipe asks for confirmation and is declined; the second asks
            // again, and this time the line goes.
            Host.Invoke(() => ListOf(tab).Swipe(Line(tab, "Karim Benali"), 120));
            Host.WaitUntil(() => Host.Dialogs.Count == 1);
            Host.Invoke(() => ListOf(tab).Swipe(Line(tab, "Karim Benali"), 120));

            Host.WaitUntil(() => Lines(tab).Count == 1);
            Assert.Equal(2, Host.Dialogs.Count);
            // The deletion reaches the server, not just the list.
            Assert.Equal(new[] { "S001" }, Stored(session, "PointagesSalarie").Select(l => (string)l["Salarie"]["Code"]).ToArray());
        }

        /// <summary>Sets a value of a day (7: the week's total) of a stored line.</summary>
        static void SetStored(UiSession session, string table, int line, int day, string value, double number) =>
            session.Server.Store.Edit(store => store[table][line]["Jours"][day][value] = number);

        /// <summary>
        /// Walks up through the parents: any ancestor with IsVisible false hides the element, and
        /// an element with no hidden ancestor counts as shown.
        /// </summary>
        static bool IsShown(Element element) => Host.Invoke(() =>
        {
            for (Element e = element; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        });

        [Fact]
        public void Job15_TheWeekOfEquipmentLinesShowsTheirQuantitiesAndIsBrowsedSearchedAndRefreshed()
        {
            using var session = new UiSession();
            // Seeds Monday and the total entry with 1, so the row's total reads "1.00 Jour".
            SetStored(session, "PointagesMateriel", 0, 0, "QuantiteMateriel1", 1);
            SetStored(session, "PointagesMateriel", 0, 7, "QuantiteMateriel1", 1);
            InputEquipment tab = Open<InputEquipment>(session, 1);
            var model = (InputEquipmentViewModel)tab.BindingContext;

            Assert.Equal(new[] { "1.00", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00" }, DayTexts(tab, "Bétonnière 350 L"));
            Assert.True(RowShows(tab, "Bétonnière 350 L", "1.00 Jour"));
            string left = (string)Application.Current.Resources["ArrowLeftIcon"], right = (string)Application.Current.Resources["ArrowRightIcon"];
            // Next week is empty; the left arrow returns to this week, and a right swipe moves to
            // the previous week, whose header starts with that Monday.
            Host.Invoke(() => Find<Button>(tab, b => b.Text == right).SendClicked());
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 0);
            Host.Invoke(() => Find<Button>(tab, b => b.Text == left).SendClicked());
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);
            Swipe(tab, SwipeDirection.Right);
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 0 && model.InfoDate.StartsWith("Semaine du " + Monday.AddDays(-7).ToShortDateString()));
            Host.Invoke(() => Find<Button>(tab, b => b.Text == model.InfoDate).SendClicked());
            Host.Invoke(() => { var picker = Find<SfDatePicker>(tab); picker.PickDate(DateTime.Today); picker.Ok(); });
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);

            // The second tab sets NatureML to 1, which lists no lines in the seed.
            Host.Invoke(() => Find<SfTabView>(tab).SelectTab(1));
            Host.WaitUntil(() => !model.IsBusy && model.NatureML == 1 && Lines(tab).Count == 0);
            Host.Invoke(() => Find<SfTabView>(tab).SelectTab(0));
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);

            Host.Invoke(() => Find<Button>(tab, b => b.Text == (string)Application.Current.Resources["MagnifyingGlassIcon"]).SendClicked());
            SearchBar search = Host.Invoke(() => Find<SearchBar>(ListOf(tab).Parent.Parent));
            Assert.True(IsShown(search));
            // Text matching no machine empties the list; uppercase accented text still matches, so
            // the filter ignores case here too.
            Host.Invoke(() => search.Text = "pelle");
            Assert.Empty(Lines(tab));
            Host.Invoke(() => search.Text = "BÉTON");
            Assert.Single(Lines(tab));

            // Tuesday's quantity is changed on the server only; the refresh must re-read it to
            // show 0.50.
            SetStored(session, "PointagesMateriel", 0, 1, "QuantiteMateriel1", 0.5);
            Host.Invoke(() => Find<RefreshView>(ListOf(tab).Parent).IsRefreshing = true);
            Host.WaitUntil(() => Day(tab, "Bétonnière 350 L", 1)[0].Text == "0.50");
        }

        [Fact]
        public void Job16_EquipmentPickedInThePopupGetsLinesWithItsUnits()
        {
            using var session = new UiSession();
            InputEquipment tab = Open<InputEquipment>(session, 1);

            // The tab's ImageButton opens the equipment picker.
            Host.Invoke(() => Find<ImageButton>(tab).SendClicked());
            Host.WaitUntil(() => Host.ShownPage is PopupEquipmentSelect page && Find<SfListView>(page).DataSource.Items.Count > 0);
            // The picker lists both machines of the seed, M002 included although this week already
            // has its line.
            Assert.Equal(new[] { "M001", "M002" }, Host.Invoke(() => Find<SfListView>(Host.ShownPage).DataSource.Items.Select(i => ((Dto.KeyDto)i).Code).ToArray()));
            PickOnShownPage("M001");

            Host.WaitUntil(() => Host.ShownPage is ChantierTabbedPage && !((BaseViewModel)tab.BindingContext).IsBusy && Lines(tab).Count == 2);
            // The new line gets its units from the machine's master record, and its row shows a
            // zero total for each unit.
            Assert.True(RowShows(tab, "Mini-pelle Kubota U27", "0.00 Heure") && RowShows(tab, "Mini-pelle Kubota U27", "0.00 Kilomètre"));
            JObject stored = StoredLine(session, "PointagesMateriel", "Equipment", "M001");
            Assert.Equal(("Heure", "Kilomètre"), ((string)stored["Jours"][0]["UniteMateriel1"], (string)stored["Jours"][0]["UniteMateriel2"]));
        }

        [Fact]
        public void Job17_TheQuantitiesAndRubricsOfADayAreSavedAndShownInTheRow()
        {
            using var session = new UiSession();
            InputEquipment tab = Open<InputEquipment>(session, 1);

            PopupInputHour popup = OpenDay(tab, "Bétonnière 350 L", 2);
            // Of the popup's first five numeric boxes only the third is shown, so an equipment day
            // takes a single quantity.
            Assert.Equal(new[] { false, false, true, false, false }, Host.Invoke(() => All<Controls.CustomSfNumericTextBox>(popup).Take(5).Select(IsShown).ToArray()));
            // Equipment rubrics differ from the labour ones: no meal or night rubric, and a fuel
            // rubric.
            Assert.Equal(new[] { "Trajet (km)", "Observation", "Carburant (L)" }, Host.Invoke(() => ((PopupInputHourViewModel)popup.BindingContext).ListRubricDisplay.Select(r => r.Rubrique.Libelle).ToArray()));
            // 1,5 goes to Wednesday, the day opened.
            Host.Invoke(() => Boxes(popup)[0].TypeValue("1,5"));
            Host.Invoke(() => Boxes(Rubric(popup, "Carburant (L)"))[0].TypeValue("30"));
            BackTo(tab, "Bétonnière 350 L");

            Assert.True(RowShows(tab, "Bétonnière 350 L", "1.50 Jour"));
            Assert.Equal("1.50", Day(tab, "Bétonnière 350 L", 2)[0].Text);
            JObject stored = StoredLine(session, "PointagesMateriel", "Equipment", "M002");
            // The quantity is stored in QuantiteMateriel1 for Wednesday and again as the week's
            // total.
            Assert.Equal(new[] { 0, 0, 1.5, 0, 0, 0, 0, 1.5 }, StoredDays(stored, "QuantiteMateriel1"));
            // The fuel rubric is stored with its number as Valeur.
            Assert.Equal("CARB=30", stored["Jours"][2]["SaisieRubrique"].Select(r => r["Clef"]["Code"] + "=" + r["Valeur"]).Single());
        }

        [Fact]
        public void Job18_AnEquipmentDayGoesToTheWeekOrToTheOthersAndAWeekToTheOthers()
        {
            using var session = new UiSession();
            // Adds a second machine line with two units and seeds the first machine's Monday with
            // 1.
            AddStoredLine(session, "PointagesMateriel", "M001", "Heure", "Kilomètre");
            SetStored(session, "PointagesMateriel", 0, 0, "QuantiteMateriel1", 1);
            InputEquipment tab = Open<InputEquipment>(session, 2);

            // Copying Monday to the others sets the second machine's Monday to 1.00, then copying
            // it to the week fills Monday to Friday.
            Tap(Day(tab, "Bétonnière 350 L", 0)[2]);
            Host.WaitUntil(() => Day(tab, "Mini-pelle Kubota U27", 0)[0].Text == "1.00");
            Tap(Day(tab, "Bétonnière 350 L", 0)[1]);
            Host.WaitUntil(() => DayTexts(tab, "Bétonnière 350 L")[4] == "1.00");
            // Five weekdays of 1 give a total of 5, weekend left at 0.
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 0, 0, 5.0 }, StoredDays(StoredLine(session, "PointagesMateriel", "Equipment", "M002"), "QuantiteMateriel1"));

            // The week copy writes Monday to Friday into the second machine's line.
            PressInRow(tab, "Bétonnière 350 L", "Copier la semaine");
            Host.WaitUntil(() => DayTexts(tab, "Mini-pelle Kubota U27")[4] == "1.00");
            // Each of the three copies raised a dialog titled Confirmation, and all three went
            // ahead.
            Assert.Equal(new[] { "Confirmation", "Confirmation", "Confirmation" }, Host.Dialogs.Select(d => d.Title).ToArray());
            JObject stored = StoredLine(session, "PointagesMateriel", "Equipment", "M001");
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 0, 0, 5.0 }, StoredDays(stored, "QuantiteMateriel1"));
            // Copied quantities land in the first unit, so the second machine shows 5.00 in its
            // first unit and still 0.00 in its second.
            Assert.True(RowShows(tab, "Mini-pelle Kubota U27", "5.00 Heure") && RowShows(tab, "Mini-pelle Kubota U27", "0.00 Kilomètre"));
        }

        [Fact]
        public void Job19_ASwipedEquipmentLineIsDeletedOnceConfirmed()
        {
            using var session = new UiSession();
            AddStoredLine(session, "PointagesMateriel", "M001", "Heure", "Kilomètre");
            InputEquipment tab = Open<InputEquipment>(session, 2);

            // The first swipe's confirm is declined and the line stays, so two lines remain.
            Host.AnswerAlert(false);
            Host.Invoke(() => ListOf(tab).Swipe(Line(tab, "Bétonnière 350 L"), 150));
            Host.WaitUntil(() => Host.Dialogs.Count == 1);
            Assert.Equal(2, Lines(tab).Count);
            // The second swipe's confirm goes ahead and only M001 stays on the server.
            Host.Invoke(() => ListOf(tab).Swipe(Line(tab, "Bétonnière 350 L"), 150));

            Host.WaitUntil(() => Lines(tab).Count == 1);
            Assert.Equal(new[] { "M001" }, Stored(session, "PointagesMateriel").Select(l => (string)l["Equipment"]["Code"]).ToArray());
        }

        /// <summary>
        /// The task list opened from a row's "Tâches", its rows made from its template as the
        /// renderer makes a CollectionView's rows.
        /// </summary>
        static ViewListeTache OpenTasks(FensatroContentView tab, string description)
        {
            // The row's "Tâches" button opens the task list as the top popup.
            PressInRow(tab, description, "Tâches");
            Host.WaitUntil(() => Host.TopPopup is ViewListeTache);
            return (ViewListeTache)Host.TopPopup;
        }

        /// <summary>
        /// Rows builds each row from the CollectionView's template, so the rows can be searched
        /// like any other views.
        /// </summary>
        static View[] TaskRows(ViewListeTache tasks) => Rows(Host.Invoke(() => Find<CollectionView>(tasks)));

        /// <summary>Picks a task in PopupSelectTache (pen button), expanding the tasks above it first.</summary>
        static void AddTask(ViewListeTache tasks, params string[] path)
        {
            // The list's ImageButton opens the task tree; the wait ends once its first level of
            // nodes is loaded.
            Host.Invoke(() => Find<ImageButton>(tasks).SendClicked());
            Host.WaitUntil(() => Host.TopPopup is PopupSelectTache popup && Find<Syncfusion.XForms.TreeView.SfTreeView>(popup).Nodes.Count > 0);
            var tree = Host.Invoke(() => Find<Syncfusion.XForms.TreeView.SfTreeView>(Host.TopPopup));
            IList<Syncfusion.TreeView.Engine.TreeViewNode> nodes = tree.Nodes;
            foreach (string code in path)
            {
                // Looks the code up among the nodes of the current level only; First throws if it
                // isn't there.
                var node = Host.Invoke(() => nodes.First(n => ((WebTache)n.Content).Code == code));
                // Every code before the last is expanded, waiting for its children to load before
                // descending; the last one is tapped to pick it.
                if (code != path.Last())
                {
                    Host.Invoke(() => tree.Expand(node));
                    Host.WaitUntil(() => node.ChildNodes.Count > 0);
                    nodes = node.ChildNodes;
                }
                else
                    Host.Invoke(() => tree.Tap(node));
            }
        }

        /// <summary>Taps a day of a task row and types the values into its popup, then taps outside it.</summary>
        static void EnterTaskDay(ViewListeTache tasks, int row, int day, params string[] values)
        {
            // day counts buttons in row order, so 0 is the row's first day button; the wait needs
            // a popup other than the task list on top.
            Host.Invoke(() => All<Button>(TaskRows(tasks)[row]).ElementAt(day).SendClicked());
            Host.WaitUntil(() => Host.TopPopup is AwaitableRgPopup popup && popup != tasks);
            Host.Invoke(() =>
            {
                // Values go into the shown boxes in order; more values than shown boxes throws on
                // the index.
                var boxes = All<Controls.CustomSfNumericTextBox>(Host.TopPopup).Where(b => IsShown(b)).ToArray();
                for (int i = 0; i < values.Length; i++)
                    boxes[i].TypeValue(values[i]);
                // A click on the background closes the day popup, and the wait ends once the task
                // list is back on top.
                Host.TopPopup.SendBackgroundClick();
            });
            Host.WaitUntil(() => Host.TopPopup == tasks);
        }

        [Fact]
        public void Job20_ALineIsSplitIntoTasksWhoseSumsItTakesWhenTheListCloses()
        {
            using var session = new UiSession();
            InputLabor tab = Open<InputLabor>(session, 1);
            ViewListeTache tasks = OpenTasks(tab, "Pierre Lefèvre");

            // LOT01 is a title in the tree; picking it brings up this refusal, and a background
            // click closes the picker.
            AddTask(tasks, "LOT01");
            Host.WaitUntil(() => Host.LastDialog?.Message == "Impossible de sélectionner un titre pour un emplacement budget");
            Host.Invoke(() => Host.TopPopup.SendBackgroundClick());
            // Expanding LOT01 and picking its child adds the first task row; LOT02 adds the
            // second.
            AddTask(tasks, "LOT01", "LOT01.01");
            Host.WaitUntil(() => Host.TopPopup == tasks && TaskRows(tasks).Length == 1);
            AddTask(tasks, "LOT02");
            Host.WaitUntil(() => Host.TopPopup == tasks && TaskRows(tasks).Length == 2);
            Assert.Equal(new[] { "Fondations", "Plâtrerie et isolation" }, TaskRows(tasks).Select(r => ((WebLigneSaisie)r.BindingContext).LibelleLigneChantier).ToArray());

            // Task 0 gets Monday 6 day hours and 1 night hour; task 1 gets 2 on Monday and 3 on
            // Wednesday.
            EnterTaskDay(tasks, 0, 0, "6", "1");
            EnterTaskDay(tasks, 1, 0, "2");
            EnterTaskDay(tasks, 1, 2, "3");
            // Task 0's Monday shows 6 + 1 = 7.00.
            Assert.Equal("7.00", Host.Invoke(() => All<Button>(TaskRows(tasks)[0]).First().Text));
            // Task 1 is deleted from its swipe item with the confirm accepted, taking its 2 and 3
            // with it.
            Host.AnswerAlert(true);
            Host.Invoke(() => ((SwipeItem)Find<SwipeView>(TaskRows(tasks)[1]).RightItems[0]).OnInvoked());
            Host.WaitUntil(() => TaskRows(tasks).Length == 1);
            EnterTaskDay(tasks, 0, 1, "8");
            CloseTasks(tasks);

            // Once the list closes, the line takes the sums of its remaining task: the seeded
            // Friday 7 drops to 0, Monday shows 6 + 1 = 7.00 and Tuesday 8.00.
            Host.WaitUntil(() => Host.TopPopup == null && DayTexts(tab, "Pierre Lefèvre")[4] == "0.00" && !((BaseViewModel)tab.BindingContext).IsBusy);
            Assert.Equal(new[] { "7.00", "8.00", "0.00", "0.00", "0.00", "0.00", "0.00" }, DayTexts(tab, "Pierre Lefèvre"));
            JObject stored = StoredLine(session, "PointagesSalarie", "Salarie", "S001");
            // Stored day hours 6 and 8 total 14; the one night hour shows only in the total
            // entry's HeuresNuit.
            Assert.Equal(new[] { 6, 8, 0, 0, 0, 0, 0, 14.0 }, StoredDays(stored, "HeuresJour"));
            Assert.Equal(1, StoredDays(stored, "HeuresNuit")[7]);
            // The one remaining task is stored inside the line with its level code, its label and
            // its own days.
            var task = (JObject)stored["ListeLigne"].Single();
            Assert.Equal(("00010001", "Fondations"), ((string)task["NiveauSd"], (string)task["LibelleLigneChantier"]));
            Assert.Equal(new[] { 6, 8, 0, 0, 0, 0, 0, 14.0 }, StoredDays(task, "HeuresJour"));
        }

        // ---- The rules these jobs rest on ----

        static void CloseTasks(ViewListeTache tasks) =>
            Host.Invoke(() => Find<Button>(tasks, b => b.Text == (string)Application.Current.Resources["ArrowLeftIcon"]).SendClicked());

        [Fact]
        public void CopyRules_ADayCopiedToTheWeekLeavesTheWeekendAndTheTotalsEntryAlone()
        {
            using var session = new UiSession();
            // Seeds Monday with one rubric entry so the copy's handling of rubrics can be counted.
            session.Server.Store.Edit(store => store["PointagesSalarie"][0]["Jours"][0]["SaisieRubrique"] =
                JArray.Parse("[{ 'Clef': { 'Dossier': 'D01', 'Code': 'PAN' }, 'CodeRubrique': { 'Dossier': 'D01', 'Code': 'PAN' }, 'Valeur': 1 }]"));
            InputLabor tab = Open<InputLabor>(session, 1);

            // Index 1 copies Monday to the week.
            Tap(Day(tab, "Pierre Lefèvre", 0)[1]);

            Host.WaitUntil(() => DayTexts(tab, "Pierre Lefèvre")[4] == "8.00");
            JObject stored = StoredLine(session, "PointagesSalarie", "Salarie", "S001");
            // Monday's 8 replaces Friday's 7 and the other weekdays; the weekend stays 0, so the
            // total is 40.
            Assert.Equal(new[] { 8, 8, 8, 8, 8, 0, 0, 40.0 }, StoredDays(stored, "HeuresJour"));
            // The rubric goes to Monday through Friday only: none on the weekend or in the total
            // entry.
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 0, 0, 0 }, stored["Jours"].Select(j => j["SaisieRubrique"].Count()).ToArray());
        }

        [Fact]
        public void WeekRules_TheWeekOfTheSitesStartIsReachedByThePreviousWeekButton()
        {
            // Starts the site seven days ago, so the previous week is the site's first week.
            string start = DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd'T'00:00:00");
            using var session = new UiSession(seed: store => store["Chantiers"][0]["DateDebutChantier"] = start);
            InputLabor tab = Open<InputLabor>(session, 1);
            var model = (InputLaborViewModel)tab.BindingContext;
            Button previous = Host.Invoke(() => Find<Button>(tab, b => b.Text == (string)Application.Current.Resources["ArrowLeftIcon"]));

            // The previous-week button shows in this week and hides once the site's first week is
            // reached.
            Assert.True(IsShown(previous));
            Tap(previous);
            Host.WaitUntil(() => !model.IsBusy && model.InfoDate.StartsWith("Semaine du " + Monday.AddDays(-7).ToShortDateString()));
            Assert.False(IsShown(previous));
        }

        [Fact]
        public void WeekTotals_ASavedDayAndItsTotalStayShownWhenTheTabsAreSwitched()
        {
            using var session = new UiSession();
            InputLabor tab = Open<InputLabor>(session, 1);
            var model = (InputLaborViewModel)tab.BindingContext;

            // Saturday, index 5, gets 3 hours on top of the seeded 39.
            PopupInputHour popup = OpenDay(tab, "Pierre Lefèvre", 5);
            Host.Invoke(() => Boxes(popup)[0].TypeValue("3"));
            BackTo(tab, "Pierre Lefèvre");
            Host.Invoke(() => Find<SfTabView>(tab).SelectTab(1));
            Host.WaitUntil(() => !model.IsBusy && model.NatureMO == 1);
            Host.Invoke(() => Find<SfTabView>(tab).SelectTab(0));
            Host.WaitUntil(() => !model.IsBusy && Lines(tab).Count == 1);

            // After switching tabs and back, the reloaded line still shows Saturday's 3.00 and a
            // total of 39 + 3 = 42.00.
            Assert.Equal("3.00", DayTexts(tab, "Pierre Lefèvre")[5]);
            Assert.True(RowShows(tab, "Pierre Lefèvre", "Total 42.00"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WeekTotals_ACopiedDayThenATaskSplitThatTheServerRefusesKeepTheirOwnDaysAndTotal(bool equipment)
        {
            // The equipment Monday is seeded with 1 in both cases; only the equipment run reads
            // it.
            using var session = new UiSession();
            string row = equipment ? "Bétonnière 350 L" : "Pierre Lefèvre";
            SetStored(session, "PointagesMateriel", 0, 0, "QuantiteMateriel1", 1);
            FensatroContentView tab = equipment ? Open<InputEquipment>(session, 1) : Open<InputLabor>(session, 1);
            // Formats the row's total label: 5 for equipment gives "5.00 Jour", 40 for labour
            // gives "Total 40.00".
            string Total(double value) => equipment ? $"{value:F2} Jour" : $"Total {value:F2}";
            // Empties the tab's table after the tab has loaded, so the server no longer holds the
            // line the row shows.
            session.Server.Store.Edit(store => ((JArray)store[equipment ? "PointagesMateriel" : "PointagesSalarie"]).Clear());

            // Copying Monday to the week brings up two dialogs; the row's total then shows the
            // copied week, 5 for one machine day or 40 for 8 hours.
            Tap(Day(tab, row, 0)[1]);
            Host.WaitUntil(() => Host.Dialogs.Count == 2);
            Assert.True(RowShows(tab, row, Total(equipment ? 5 : 40)));

            // A task with 2 on Monday brings up a third dialog when the list closes, and the row's
            // total becomes 2.
            ViewListeTache tasks = OpenTasks(tab, row);
            AddTask(tasks, "LOT02");
            Host.WaitUntil(() => Host.TopPopup == tasks && TaskRows(tasks).Length == 1);
            EnterTaskDay(tasks, 0, 0, "2");
            CloseTasks(tasks);
            Host.WaitUntil(() => Host.TopPopup == null && Host.Dialogs.Count == 3);
            Assert.True(RowShows(tab, row, Total(2)));
        }

        [Fact]
        public void RubricsAndActivities_AreKeptFromDayToDaySavedAndReadBack()
        {
            // Sets PreferenceVentilation to 0 on the seeded folder, under which the popup shows
            // the activity tab.
            using var session = new UiSession(seed: store => store["Dossiers"][0]["PreferenceVentilation"] = 0);
            InputLabor tab = Open<InputLabor>(session, 1);

            PopupInputHour popup = OpenDay(tab, "Pierre Lefèvre", 0);
            Host.Invoke(() => Find<SfTabView>(popup).SelectTab(1));
            Assert.Equal(new[] { "Terrassement", "Coffrage" }, Host.Invoke(() => ((PopupInputHourViewModel)popup.BindingContext).ListActivityDisplay.Select(a => a.Activite.Description).ToArray()));
            // The activity's two boxes are stored in SaisieActivite and SaisieActivites2, and the
            // night-travel rubric in SaisieRubrique.
            Host.Invoke(() => { Boxes(Rubric(popup, "Terrassement"))[0].TypeValue("3"); Boxes(Rubric(popup, "Terrassement"))[1].TypeValue("1"); });
            Host.Invoke(() => Boxes(Rubric(popup, "Nuits de grand déplacement"))[0].TypeValue("2"));
            // Tuesday shows 0 for the activity, and returning to Monday shows the values typed
            // before the change, kept while the popup stays open.
            Host.Invoke(() => Find<DayPicker>(popup).FindByName<Button>("Tuesday").SendClicked());
            Host.WaitUntil(() => Host.Invoke(() => Boxes(Rubric(popup, "Terrassement"))[0].Value) is double v && v == 0);
            Host.Invoke(() => Find<DayPicker>(popup).FindByName<Button>("Monday").SendClicked());
            Host.WaitUntil(() => Host.Invoke(() => Boxes(Rubric(popup, "Terrassement"))[0].Value) is double v && v == 3);
            Assert.Equal(new object[] { 3.0, 1.0, 2 }, Host.Invoke(() => new[] { Boxes(Rubric(popup, "Terrassement"))[0].Value, Boxes(Rubric(popup, "Terrassement"))[1].Value, Boxes(Rubric(popup, "Nuits de grand déplacement"))[0].Value }));
            BackTo(tab, "Pierre Lefèvre");

            JToken monday = StoredLine(session, "PointagesSalarie", "Salarie", "S001")["Jours"][0];
            // Joins each of the three lists into code=value pairs for Monday.
            Assert.Equal(new[] { "TERR=3", "TERR=1", "GDEP=2" }, new[] { "SaisieActivite", "SaisieActivites2", "SaisieRubrique" }.Select(list => string.Join(",", monday[list].Select(r => r["Clef"]["Code"] + "=" + r["Valeur"]))).ToArray());
            // Reopening Monday reads the saved activity and rubric values back into the boxes.
            popup = OpenDay(tab, "Pierre Lefèvre", 0);
            Assert.Equal(new object[] { 3.0, 1.0, 2 }, Host.Invoke(() => new[] { Boxes(Rubric(popup, "Terrassement"))[0].Value, Boxes(Rubric(popup, "Terrassement"))[1].Value, Boxes(Rubric(popup, "Nuits de grand déplacement"))[0].Value }));
        }

        [Fact]
        public void TaskSums_AnEquipmentLineTakesItsTasksQuantitiesAndIsEmptiedWithItsLastTask()
        {
            using var session = new UiSession();
            InputEquipment tab = Open<InputEquipment>(session, 1);

            ViewListeTache tasks = OpenTasks(tab, "Bétonnière 350 L");
            AddTask(tasks, "LOT02");
            Host.WaitUntil(() => Host.TopPopup == tasks && TaskRows(tasks).Length == 1);
            // A task of 2 on Monday shows 2.00 in its first day button.
            EnterTaskDay(tasks, 0, 0, "2");
            Assert.Equal("2.00", Host.Invoke(() => All<Button>(TaskRows(tasks)[0]).First().Text));
            CloseTasks(tasks);
            // Closing the list gives the row the task's quantity, "2.00 Jour".
            Host.WaitUntil(() => Host.TopPopup == null && !((BaseViewModel)tab.BindingContext).IsBusy && RowShows(tab, "Bétonnière 350 L", "2.00 Jour"));
            JObject stored = StoredLine(session, "PointagesMateriel", "Equipment", "M002");
            // The quantity lands in Monday's QuantiteMateriel1, the total entry's HeuresJour stays
            // 0, and the line holds one task.
            Assert.Equal((2.0, 0.0, 1), ((double)stored["Jours"][0]["QuantiteMateriel1"], (double)stored["Jours"][7]["HeuresJour"], stored["ListeLigne"].Count()));

            tasks = OpenTasks(tab, "Bétonnière 350 L");
            Assert.Equal("2.00", Host.Invoke(() => All<Button>(TaskRows(tasks)[0]).First().Text));
            // Deleting the only task from its swipe item leaves the list empty.
            Host.Invoke(() => ((SwipeItem)Find<SwipeView>(TaskRows(tasks)[0]).RightItems[0]).OnInvoked());
            Host.WaitUntil(() => TaskRows(tasks).Length == 0);
            CloseTasks(tasks);
            // Closing the emptied list sets the row back to "0.00 Jour".
            Host.WaitUntil(() => Host.TopPopup == null && !((BaseViewModel)tab.BindingContext).IsBusy && RowShows(tab, "Bétonnière 350 L", "0.00 Jour"));
            stored = StoredLine(session, "PointagesMateriel", "Equipment", "M002");
            // The line's quantity total returns to 0, and no tasks remain stored.
            Assert.Equal((0.0, 0), ((double)stored["Jours"][7]["QuantiteMateriel1"], stored["ListeLigne"].Count()));
        }
    }
}
