/*
 * Drives the app's worksite pages through UiSession against a running FensatroServer, one fresh
 * session per test: log in, open a tab of worksite CH001 from the dashboard, act with taps, swipes
 * and buttons, then wait with Host.WaitUntil for the view model, the list or the server's store to
 * reach the expected state. The helpers read store tables as copies, open the documents tab, and
 * retry gestures while its list reloads. Checks compare what the page shows with the JSON the
 * server stored.
 */
using System;
using System.IO;
using System.Linq;
using FormsHost;
using Newtonsoft.Json.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Pickers;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static WelveRex.Mobile.Fensatro.Tests.UiSession;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>Jobs 21 to 26: the daily comments and the site documents of a worksite.</summary>
    [Collection(ServerCollection.Name)]
    public class SiteJobsTests
    {
        /// <summary>
        /// Copies the table inside the store's Read, so the assertions work on a snapshot that
        /// later edits of the store leave unchanged.
        /// </summary>
        static JArray Stored(UiSession session, string table) => session.Server.Store.Read(store => (JArray)store[table].DeepClone());

        static GED OpenDocuments(UiSession session)
        {
            // The tab is ready only once both documents the server starts with are listed.
            session.Login();
            GED ged = OpenTab<GED>("CH001");
            Host.WaitUntil(() => Documents(ged).Count == 2);
            return ged;
        }

        /// <summary>
        /// Each call finds the list again on the UI thread, so it reflects the current page.
        /// </summary>
        static SfListView DocumentList(GED ged) => Host.Invoke(() => Find<SfListView>(ged));

        /// <summary>
        /// A gesture on the row of the document picked from what the list shows now; the tab
        /// loads twice (the cache, then the server), so a row may be replaced meanwhile.
        /// </summary>
        static void OnDocument(GED ged, Func<System.Collections.Generic.List<WebDocumentGed>, WebDocumentGed> pick, Action<SfListView, WebDocumentGed> gesture) =>
            Host.WaitUntil(() =>
            {
                // An ArgumentException from the pick or the gesture returns false, so WaitUntil
                // tries again on freshly read rows; any other exception is not caught.
                try { gesture(Find<SfListView>(ged), pick(Documents(ged))); return true; }
                catch (ArgumentException) { return false; }
            });

        /// <summary>
        /// Read from the DataSource rather than ItemsSource, so an index follows the grouped order
        /// the list displays at that moment.
        /// </summary>
        static System.Collections.Generic.List<WebDocumentGed> Documents(GED ged) =>
            Host.Invoke(() => Find<SfListView>(ged).DataSource.Items.Cast<WebDocumentGed>().ToList());

        [Fact]
        public void TheDailyCommentsAreReadByDayThenCreatedAndUpdated()
        {
            using var session = new UiSession();
            session.Login();
            InputCommentaire tab = OpenTab<InputCommentaire>("CH001");
            var model = (InputCommentaireViewModel)tab.BindingContext;
            // The arrow buttons carry an icon glyph from the app resources as their text, so they
            // are found by that text.
            string left = (string)Application.Current.Resources["ArrowLeftIcon"], right = (string)Application.Current.Resources["ArrowRightIcon"];
            // A null Guid means today has no report yet.
            Host.WaitUntil(() => !model.IsBusy && model.Guid == null);

            // The left arrow goes back one day, to the day that already holds a report.
            Host.Invoke(() => Find<Button>(tab, b => b.Text == left).SendClicked());
            Host.WaitUntil(() => model.CommentaireJournal == "Coffrage des poteaux du RDC terminé.");
            Swipe(tab, SwipeDirection.Left);
            // Swiping left comes back to today, which still has no report.
            Host.WaitUntil(() => !model.IsBusy && model.Guid == null && model.CurrentDate == DateTime.Today);
            Host.Invoke(() => All<Editor>(tab).First().Text = "Livraison des parpaings.");
            Host.Invoke(() => tab.FindByName<Button>("btnValidate").SendClicked());
            // The first validation creates the report, which sets the Guid; the button then stays
            // disabled until an editor changes.
            Host.WaitUntil(() => model.Guid != null && !tab.FindByName<Button>("btnValidate").IsEnabled);
            // The last editor holds the weather; validating it again must update the same report.
            Host.Invoke(() => All<Editor>(tab).Last().Text = "Pluie");
            Host.Invoke(() => tab.FindByName<Button>("btnValidate").SendClicked());
            Host.WaitUntil(() => Stored(session, "Rapports").Any(r => (string)r["CommentaireMeteo"] == "Pluie"));

            var reports = Stored(session, "Rapports").Where(r => (string)r["CodeChantier"] == "CH001").ToList();
            Assert.Equal(2, reports.Count);
            // Exactly two reports and the second carrying the model's Guid show that the second
            // validation updated today's report instead of adding a third.
            Assert.Equal(("Livraison des parpaings.", model.Guid), ((string)reports[1]["CommentaireJournal"], (string)reports[1]["Guid"]));
            // The date button shows today's short date; choosing yesterday in its picker must
            // reload yesterday's comment.
            Host.Invoke(() => Find<Button>(tab, b => b.Text == DateTime.Today.ToShortDateString()).SendClicked());
            Host.Invoke(() => { var picker = Find<SfDatePicker>(tab); picker.PickDate(DateTime.Today.AddDays(-1)); picker.Ok(); });
            Host.WaitUntil(() => model.CommentaireJournal == "Coffrage des poteaux du RDC terminé.");
        }

        [Fact]
        public void ADayWhoseReportCouldNotBeReadIsSavedAsItsOwnReport()
        {
            using var session = new UiSession();
            session.Login();
            InputCommentaire tab = OpenTab<InputCommentaire>("CH001");
            var model = (InputCommentaireViewModel)tab.BindingContext;
            Host.Invoke(() => Find<Button>(tab, b => b.Text == (string)Application.Current.Resources["ArrowLeftIcon"]).SendClicked());
            Host.WaitUntil(() => model.CommentaireJournal == "Coffrage des poteaux du RDC terminé.");
            JToken site = null;
            // Taking the worksite out of the store makes the load of today fail, which the app
            // reports in one dialog.
            session.Server.Store.Edit(store => { site = store["Chantiers"][0]; site.Remove(); });

            Swipe(tab, SwipeDirection.Left);
            Host.WaitUntil(() => !model.IsBusy && model.CurrentDate == DateTime.Today && Host.Dialogs.Count == 1);
            // Putting it back at the same index lets the save reach the server.
            session.Server.Store.Edit(store => ((JArray)store["Chantiers"]).Insert(0, site));
            Host.Invoke(() => All<Editor>(tab).First().Text = "Livraison des parpaings.");
            Host.Invoke(() => tab.FindByName<Button>("btnValidate").SendClicked());
            Host.WaitUntil(() => Stored(session, "Rapports").Count(r => (string)r["CodeChantier"] == "CH001") == 2);

            var reports = Stored(session, "Rapports").Where(r => (string)r["CodeChantier"] == "CH001").ToList();
            // Yesterday's report is kept as it was and today's text is saved as a report of its
            // own.
            Assert.Equal(new[] { "Coffrage des poteaux du RDC terminé.", "Livraison des parpaings." }, reports.Select(r => (string)r["CommentaireJournal"]));
        }

        [Fact]
        public void TheDocumentsAreGroupedByClassificationAndRefreshedByAPull()
        {
            using var session = new UiSession();
            GED ged = OpenDocuments(session);

            // Groups come in this order, one per classification.
            Assert.Equal(new[] { "Comptes rendus", "Sécurité" }, Host.Invoke(() => DocumentList(ged).DataSource.Groups.Select(g => g.Key.ToString()).ToArray()));
            // Moving the second document into the first classification must collapse the list to a
            // single group after a pull.
            session.Server.Store.Edit(store => store["Documents"][1]["Classification"] = "Comptes rendus");
            // Setting IsRefreshing is what a pull does to a RefreshView.
            Host.Invoke(() => Find<RefreshView>(ged).IsRefreshing = true);

            Host.WaitUntil(() => DocumentList(ged).DataSource.Groups.Count == 1);
        }

        [Fact]
        public void TappingADocumentOpensItsFileOrSaysWhyNot()
        {
            using var session = new UiSession();
            GED ged = OpenDocuments(session);
            // Clears opened files recorded by earlier tests so the count below starts at zero.
            EssentialsStandIn.ClearRecords();

            OnDocument(ged, documents => documents.First(d => d.Nom == "Compte rendu de réunion n°12"), (list, document) => list.Tap(document));

            Host.WaitUntil(() => EssentialsStandIn.OpenedFiles.Count == 1);
            Assert.StartsWith("Réunion de chantier n°12", File.ReadAllText(EssentialsStandIn.OpenedFiles[0].File.FullPath));
            // The list keeps showing the removed document until it reloads, so a tap on it finds
            // no file on the server.
            session.Server.Store.Edit(store => ((JArray)store["Documents"]).RemoveAt(1));
            OnDocument(ged, documents => documents.Last(), (list, document) => list.Tap(document));
            Host.WaitUntil(() => Host.Dialogs.Any(d => d.Message.EndsWith("introuvable.")));
            EssentialsStandIn.UnopenableExtensions.Add(".txt");
            OnDocument(ged, documents => documents.First(), (list, document) => list.Tap(document));
            Host.WaitUntil(() => Host.Dialogs.Any(d => d.Message.StartsWith("Impossible d'ouvrir le document")));
            // Exactly one not-found message proves the third tap failed on opening, not on
            // finding.
            Assert.Single(Host.Dialogs, d => d.Message.EndsWith("introuvable."));
            EssentialsStandIn.UnopenableExtensions.Clear();
        }

        [Fact]
        public void ALongPressRenamesADocumentAndASwipeDeletesOne()
        {
            using var session = new UiSession();
            GED ged = OpenDocuments(session);

            // The prompt answer is queued before the long press that asks for the new name.
            Host.AnswerPrompt("Réunion n°12");
            OnDocument(ged, documents => documents[0], (list, document) => list.Hold(document));
            Host.WaitUntil(() => Documents(ged).Any(d => d.Nom == "Réunion n°12"));
            // Refusing the first deletion prompt leaves both documents; the wait on a single
            // "Suppression" dialog confirms it was asked.
            Host.AnswerAlert(false);
            OnDocument(ged, documents => documents[1], (list, document) => list.Swipe(document, 150));
            Host.WaitUntil(() => Host.Dialogs.Count(d => d.Title == "Suppression") == 1);
            // The second swipe on the same row deletes it.
            OnDocument(ged, documents => documents[1], (list, document) => list.Swipe(document, 150));

            Host.WaitUntil(() => Documents(ged).Count == 1);
            Assert.Equal(new[] { "Réunion n°12" }, Stored(session, "Documents").Select(d => (string)d["Nom"]));
        }

        [Fact]
        public void ADocumentIsAddedFromTheCameraOrAFileUnderTheSizeLimit()
        {
            using var session = new UiSession();
            GED ged = OpenDocuments(session);
            string folder = Directory.CreateTempSubdirectory("fensatro-files-").FullName;
            File.WriteAllBytes(Host.CameraPhoto = Path.Combine(folder, "IMG_0001.jpg"), new byte[] { 1, 2, 3 });
            // 16,000,000 bytes is refused below, while 15,999,999 bytes is accepted, which places
            // the limit between those two sizes.
            File.WriteAllBytes(Host.PickedFile = Path.Combine(folder, "plan.pdf"), new byte[16_000_000]);

            // The photo gets its name from this prompt answer.
            Host.AnswerPrompt("Façade");
            Host.Invoke(() => ged.FindByName<ImageButton>("btnTakePicture").SendPressed());
            Host.WaitUntil(() => Documents(ged).Any(d => d.Nom == "Façade"));
            Host.Invoke(() => ged.FindByName<ImageButton>("btnSelectMedia").SendPressed());
            Host.WaitUntil(() => Host.Dialogs.Any(d => d.Message == "Le fichier dépasse la taille maximale autorisée"));
            File.WriteAllBytes(Host.PickedFile, new byte[15_999_999]);
            Host.Invoke(() => ged.FindByName<ImageButton>("btnSelectMedia").SendPressed());

            // Four documents are the two from the start plus the photo and the file.
            Host.WaitUntil(() => Documents(ged).Count == 4);
            // The stored content is base64 and decodes to exactly the bytes written.
            Assert.Equal(15_999_999, Convert.FromBase64String((string)Stored(session, "Documents").Last()["Contenu"]).Length);
            // Host paths are static, so they are reset for later tests.
            Host.CameraPhoto = Host.PickedFile = null;
        }
    }
}
