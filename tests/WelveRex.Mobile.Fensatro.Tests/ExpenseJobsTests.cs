/*
 * Drives the app's expense tab, its create and modify popups and its matching tab through the
 * ExpenseApp and UiSession helpers, then checks what the screen shows and what the server's store
 * holds. Each test opens its own ExpenseApp in a using, so its session is disposed at the end. An
 * optional seed edit is applied to the server data first. Steps must follow the app's popup stack:
 * Tap, Pick and PickTask wait for idle, or for the popup on top to change, before the next step
 * reads the UI. Both classes share ServerCollection, so xUnit runs these tests one at a time
 * rather than in parallel with each other.
 */
using System.IO;
using System.Linq;
using System.Text;
using FormsHost;
using Syncfusion.SfDataGrid.XForms;
using WelveRex.Mobile.Fensatro.Dto;
using Xamarin.Forms;
using WelveRex.Mobile.Fensatro.Views;
using Xunit;
using static WelveRex.Mobile.Fensatro.Tests.ExpenseApp;
using static WelveRex.Mobile.Fensatro.Tests.UiSession;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>Jobs 27-32 run as a user would: the expense tab, its cards, the order popups and the matching tab.</summary>
    [Collection(ServerCollection.Name)]
    public class ExpenseJobsTests
    {
        /// <summary>
        /// The seed marks the first line of the second stored document as totally matched, and the
        /// totally-matched filter acts on that. Pressing a filter button a second time is expected
        /// to switch it off, so each check starts again from the full list. The date filter changes
        /// only the order, not which documents are shown.
        /// </summary>
        [Fact]
        public void Job27_TheListShowsTheWorksiteDocumentsAndTheFiltersNarrowIt()
        {
            using var app = new ExpenseApp(seed: data => data["BonsLivraison"][1]["LignesDetail"][0]["IsTotalementRapprochee"] = true);
            var tab = OpenTab<SaisieDepense>();
            // Reads the view model's list rather than the screen, so the result reflects the
            // active filters and sort once the tap has gone idle.
            string[] Shown() => tab.ViewModel.ListeDeliveryOrder.Select(d => d.Code).ToArray();
            void Press(string name) => Tap(tab.FindByName<Button>(name));

            Assert.Equal(new[] { "BL-0001", "BC-0001" }, Shown());
            Assert.Contains("Matériaux maçonnerie", Text(tab));
            Press("BC");
            Assert.Equal(new[] { "BC-0001" }, Shown());
            Press("BC");
            Press("FiltreIsTotalementRapproche");
            Assert.Equal(new[] { "BC-0001" }, Shown());
            Press("FiltreIsTotalementRapproche");
            Press("FiltreDateLivraison");
            Assert.Equal(new[] { "BC-0001", "BL-0001" }, Shown());

            // The description is changed on the server behind the app's back, so the new text can
            // appear only if the list's Pull reloads from the server.
            app.Server.Store.Edit(data => data["BonsLivraison"][0]["Description"] = "Matériaux du RDC");
            Host.Invoke(tab.FindByName<Views.Components.SimpleList>("deliveryOrderList").Pull);
            Idle(tab);
            Assert.Contains("Matériaux du RDC", Text(tab));
        }

        /// <summary>
        /// Deleting BL-0001 is expected to show its confirmation dialog and remove it from the
        /// server. It should also set the matched quantity of BC-0001's first line back to 0, which
        /// leaves that quantity free to be matched again.
        /// </summary>
        [Fact]
        public void Job28_ASwipeDeletesADocumentOnTheServer()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab<SaisieDepense>();

            Swipe(tab, "BL-0001", right: true);

            Assert.Equal("Suppression", Host.Dialogs[0].Title);
            Assert.Null(Order(app.Server, "BL-0001"));
            Assert.Equal(0, (double)Order(app.Server, "BC-0001")["LignesDetail"][0]["QuantiteRapprochee"]);
            Assert.Equal(new[] { "BC-0001" }, tab.ViewModel.ListeDeliveryOrder.Select(d => d.Code));
        }

        /// <summary>
        /// The left swipe item of BC-0001 mails its PDF edition to the supplier's address, and
        /// Host.SentEmails holds the mail that was composed.
        /// </summary>
        [Fact]
        public void Job29_ASwipeMailsThePdfEditionToTheSupplier()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab<SaisieDepense>();

            Swipe(tab, "BC-0001", right: false);

            var mail = Assert.Single(Host.SentEmails);
            Assert.Equal(new[] { "commandes@materiaux-lyonnais.fr" }, mail.To);
            Assert.StartsWith("Bon de commande BC-0001", mail.Subject);
            var pdf = File.ReadAllBytes(Assert.Single(mail.Attachments).FullPath);
            // Latin-1 maps each byte to exactly one char, so the PDF's bytes read back as text
            // whatever they hold. This finds the total only where the PDF writes it uncompressed.
            // The comma is the French decimal separator.
            Assert.Contains("Total : 1285,00", Encoding.Latin1.GetString(pdf));
        }

        /// <summary>
        /// Full creation: the type goes from the default "Bon de livraison" to "Bon de commande",
        /// with supplier F002 and header budget location LOT01.02. Then one line is added from an
        /// existing resource and one from a resource created on the spot.
        /// </summary>
        [Fact]
        public void Job30_ThePenCreatesAnOrderWithItsLinesOnTheServer()
        {
            using var app = new ExpenseApp(seed: data => data["Dossiers"][0]["PreferenceEtudeExecution"] = true);
            var tab = OpenTab<SaisieDepense>();
            // Single() requires the tab to hold exactly one image button, the pen that opens the
            // creation popup.
            Host.Invoke(((IButtonController)All<ImageButton>(tab).Single()).SendClicked);
            var create = Popup<CreateDeliveryOrder>();
            Assert.Equal("Bon de livraison", Host.Invoke(() => create.FindByName<Picker>("DeliveryOrderTypePicker").SelectedItem));
            Host.Invoke(() => create.FindByName<Picker>("DeliveryOrderTypePicker").SelectedItem = "Bon de commande");
            Tap(All<Button>(create).First(b => b.Text == Glass));
            Popup<PopupSupplierSelect>();
            Pick("F002");
            Tap(create.FindByName<Button>("btnEmplacementBudget"));
            PickTask("LOT01.02");

            AddLine(create, line => { Tap(line.FindByName<Button>("btnOpenRessource")); Popup<PopupResourcesSelect>(); Pick("CIM35"); }, "10", "LOT01.01");
            AddLine(create, line =>
            {
                Tap(line.FindByName<Button>("btnCreate"));
                var resource = Popup<PopupCreateRessource>();
                Host.Invoke(() => { var entries = All<Entry>(resource).ToList(); entries[0].Text = "ECHAF"; entries[1].Text = "Location échafaudage"; });
                Tap(resource.FindByName<Button>("btnOpenFamily"));
                Popup<PopupListFamille>();
                Pick("LOC");
                Tap(resource.FindByName<Button>("btnOpenUnite"));
                Popup<PopupUniteSelect>();
                Pick("J");
                // The value goes into the last numeric box of the resource popup, giving the new
                // resource its price of 45.
                TypeIn(resource, "45");
                Tap(resource.FindByName<Button>("btnValidate"));
                // The resource popup closes back onto the line popup, and AddLine then fills in
                // the line's quantity there.
                Host.WaitUntil(() => Host.TopPopup == line);
            }, "2", null);
            var grid = create.FindByName<SfDataGrid>("dataGrid");
            // 185 = 10 CIM35 at 9.5 (the price the stock test implies, 47.5 for 5) plus 2 ECHAF at
            // 45, that is 95 + 90.
            Assert.Contains("Total : 185", Text(create));
            // Grid row numbers run one past the record index (row 2 is Records[1] in the read-only
            // test), so row 1 reopens the CIM35 line.
            Host.Invoke(() => grid.TapRow(1));
            var modify = Popup<PopupModifyLigneBL>();
            TypeIn(modify, "12");
            Tap(modify.FindByName<Button>("btnValidate"));
            // 204 = 12 × 9.5 + 90.
            Assert.Contains("Total : 204", Text(create));
            // Swiping row 2, the ECHAF line, deletes it: 204 − 90 = 114.
            Host.Invoke(() => grid.SwipeRow(2, 250));
            Idle(create);
            Assert.Contains("Total : 114", Text(create));
            Tap(create.FindByName<Button>("btnValidate"));
            Host.WaitUntil(() => Host.TopPopup == null);
            Idle(tab);

            Assert.Equal("Bon BC-0003 créé avec succès", Host.Dialogs.Single(d => d.Title == "Information").Message);
            Assert.Contains("BC-0003", tab.ViewModel.ListeDeliveryOrder.Select(d => d.Code));
            var saved = Order(app.Server, "BC-0003");
            // Only the CIM35 line is saved, and its budget location sits under the order's own.
            // The ECHAF resource made in the popup stays on the server even though its line was
            // deleted.
            Assert.Equal(("F002", "C$$-0001", 114.0), ((string)saved["CodeFournisseur"], (string)saved["NiveauSd"], (double)saved["TotalFRF"]));
            var line = saved["LignesDetail"].Single();
            Assert.Equal(("CIM35", 12.0, "C$$-00010001"), ((string)line["Code"], (double)line["Quantite"], (string)line["NiveauSd"]));
            Assert.NotNull(app.Server.Store.Read(data => data["Ressources"].FirstOrDefault(r => (string)r["Code"] == "ECHAF")));
        }

        /// <summary>
        /// The seed clears the sale price of the first stored resource. Adding CIM35 is then
        /// expected to give a line at unit price 0 with unit U rather than to fail.
        /// </summary>
        [Fact]
        public void Job30_AResourceWithoutASalePriceFillsItsLineAtNoPrice()
        {
            using var app = new ExpenseApp(seed: data => data["Ressources"][0]["PrixVente"] = null);
            var tab = OpenTab<SaisieDepense>();
            Host.Invoke(((IButtonController)All<ImageButton>(tab).Single()).SendClicked);
            var create = Popup<CreateDeliveryOrder>();

            AddLine(create, line => { Tap(line.FindByName<Button>("btnOpenRessource")); Popup<PopupResourcesSelect>(); Pick("CIM35"); }, "10", null);

            var added = (LigneBLDto)Assert.Single(create.FindByName<SfDataGrid>("dataGrid").View.Records);
            Assert.Equal(("CIM35", 10.0, 0.0, "U"), (added.Code, added.Quantite, added.PrixU, added.Unite?.Code));
        }

        /// <summary>"Ajouter une ligne": the resource chosen by pick, the quantity typed, a budget location picked, ✓.</summary>
        static void AddLine(CreateDeliveryOrder create, System.Action<PopupCreateLigneBL> pick, string quantity, string task)
        {
            Tap(All<Button>(create).Single(b => b.Text == "Ajouter une ligne"));
            var line = Popup<PopupCreateLigneBL>();
            pick(line);
            TypeIn(line, quantity);
            // A null task leaves the line's budget location unset.
            if (task != null)
            {
                Tap(line.FindByName<Button>("btnEmplacementBudget"));
                PickTask(task);
            }
            // Validating closes the line popup. Waiting for the creation popup to be back on top
            // keeps the next AddLine call or check from running against a popup that is still
            // closing.
            Tap(line.FindByName<Button>("btnValidate"));
            Host.WaitUntil(() => Host.TopPopup == create);
        }

        /// <summary>
        /// Edits BC-0001: its second line goes from 600 to 700 units and its state to Clôturé,
        /// which the server stores as Etat 2.
        /// </summary>
        [Fact]
        public void Job31_ATappedCardOpensTheOrderWhoseChangesAreSaved()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab<SaisieDepense>();

            var modify = OpenOrder(tab, "BC-0001");
            var grid = All<SfDataGrid>(modify).Single();
            Assert.Equal(2, grid.View.Records.Count);
            Host.Invoke(() => grid.TapRow(2));
            var line = Popup<PopupModifyLigneBL>();
            TypeIn(line, "700");
            Tap(All<Button>(line).Single(b => b.Text == "✓"));
            Host.Invoke(() => All<Picker>(modify).Single(p => p.Title == "Etat").SelectedItem = "Clôturé");
            Tap(All<Button>(modify).Single(b => b.Text == "✓"));
            Host.WaitUntil(() => Host.TopPopup == null);
            Idle(tab);

            Assert.Equal("Bon mis à jour avec succès", Host.LastDialog.Message);
            var saved = Order(app.Server, "BC-0001");
            // 1420 is 1285, the total printed in the order's mailed PDF, plus the 100 extra units
            // at the second line's unit price.
            Assert.Equal((700.0, 2, 1420.0), ((double)saved["LignesDetail"][1]["Quantite"], (int)saved["Etat"], (double)saved["TotalFRF"]));
        }

        /// <summary>
        /// Matching flow: the first line of F001's order is ticked, the pen offers a delivery
        /// document holding its remaining 30 units, and ✓ saves that document as BL-0002.
        /// </summary>
        [Fact]
        public void Job32_TickedOrderLinesBecomeADeliveryOrderMatchedToThem()
        {
            using var app = new ExpenseApp();
            var tab = TickTheFirstLineOfF001();
            var tree = All<Syncfusion.XForms.TreeView.SfTreeView>(tab).Single();
            // Exactly one image button of the matching tab must be visible at this point.
            Host.Invoke(((IButtonController)All<ImageButton>(tab).Single(b => b.IsVisible)).SendClicked);
            var create = Popup<CreateDeliveryOrder>();
            Assert.Equal(30, ((LigneBLDto)Assert.Single(All<SfDataGrid>(create).Single().View.Records)).Quantite);
            Tap(All<Button>(create).Single(b => b.Text == "✓"));
            Host.WaitUntil(() => Host.TopPopup == null);
            Host.WaitUntil(() => tree.Nodes.Count == 1 && tree.Nodes[0].ChildNodes.Count == 0);

            Assert.Equal("Bon BL-0002 créé avec succès", Host.LastDialog.Message);
            var ordered = Order(app.Server, "BC-0001")["LignesDetail"][0];
            var delivered = Order(app.Server, "BL-0002")["LignesDetail"].Single();
            // The delivered line points at the ordered line through GuidLigneARapprocher and
            // carries the 30 units.
            Assert.Equal(((string)ordered["Guid"], 30.0), ((string)delivered["GuidLigneARapprocher"], (double)delivered["Quantite"]));
            // QuantiteRapprochee ends at 50 after the 30 units are matched, so 20 had been matched
            // before. The ordered line is then totally matched.
            Assert.Equal((50.0, true), ((double)ordered["QuantiteRapprochee"], (bool)ordered["IsTotalementRapprochee"]));
            Assert.NotEqual((string)ordered["Guid"], (string)delivered["Guid"]);
            Host.Invoke(() => tree.Expand(tree.Nodes[0]));
            Host.WaitUntil(() => tree.Nodes[0].ChildNodes.Count == 1);
            // Only PARP20 stays under the order, because the totally matched line is no longer
            // offered for matching.
            Assert.Equal("PARP20", ((LigneBLDto)tree.Nodes[0].ChildNodes[0].Content).Code);
        }
    }

    /// <summary>The rules the expense jobs rest on: rights per user and document, matched lines, types with their suppliers or depots.</summary>
    [Collection(ServerCollection.Name)]
    public class ExpenseRulesTests
    {
        /// <summary>
        /// DURAND sees neither expense button on the CH001 dashboard. PETIT opens the tab with its
        /// filters and pen, and on a card gets the left swipe item but not the right one.
        /// </summary>
        [Fact]
        public void EachUserSeesOnlyWhatTheirExpenseRightsAllow()
        {
            // Each using block ends its session before the next user logs in.
            using (var app = new ExpenseApp("DURAND"))
            {
                Assert.False(DashboardButton<SaisieDepense>("CH001").IsVisible || DashboardButton<RapprochementBonLivraison>("CH001").IsVisible);
            }
            using (var app = new ExpenseApp("PETIT"))
            {
                var tab = OpenTab<SaisieDepense>();
                Assert.True(tab.FindByName<Button>("DP").IsVisible && tab.FindByName<Button>("FiltreDateLivraison").IsVisible && All<ImageButton>(tab).Single().IsVisible);
                Assert.False(((SwipeItem)Card(tab, "BL-0001").RightItems[0]).IsVisible);
                Assert.True(((SwipeItem)Card(tab, "BL-0001").LeftItems[0]).IsVisible);
            }
        }

        /// <summary>
        /// PETIT's attempt to set Clôturé is refused with the validation-threshold message, and the
        /// server keeps Etat 1. Setting En cours afterwards is saved as Etat 0 and closes the
        /// popup.
        /// </summary>
        [Fact]
        public void OnlyAFullModificationRightClosesADocument()
        {
            using var app = new ExpenseApp("PETIT");
            var tab = OpenTab<SaisieDepense>();
            var modify = OpenOrder(tab, "BC-0001");
            var etat = All<Picker>(modify).Single(p => p.Title == "Etat");

            Host.Invoke(() => etat.SelectedItem = "Clôturé");
            Tap(modify.FindByName<Button>("btnValidate"));
            Host.WaitUntil(() => Host.LastDialog != null);
            Assert.Equal("Vous avez dépassé votre seuil de validation", Host.LastDialog.Message);
            Assert.Equal(1, (int)Order(app.Server, "BC-0001")["Etat"]);

            Host.Invoke(() => etat.SelectedItem = "En cours");
            Tap(modify.FindByName<Button>("btnValidate"));
            Host.WaitUntil(() => Host.TopPopup == null);
            Assert.Equal(0, (int)Order(app.Server, "BC-0001")["Etat"]);
        }

        /// <summary>
        /// The seed sets ModificationCSaisieDepense to 0 for the third stored user. Validate is
        /// then disabled in the order popup and hidden in the line popup, and a typed quantity
        /// never reaches the grid.
        /// </summary>
        [Fact]
        public void WithoutTheModificationRightAnOpenedOrderAndItsLinesStayReadOnly()
        {
            using var app = new ExpenseApp("PETIT", data => data["Utilisateurs"][2]["ModificationCSaisieDepense"] = 0);
            var tab = OpenTab<SaisieDepense>();
            var modify = OpenOrder(tab, "BC-0001");
            Assert.False(modify.FindByName<Button>("btnValidate").IsEnabled);

            Host.Invoke(() => modify.FindByName<SfDataGrid>("dataGrid").TapRow(2));
            var line = Popup<PopupModifyLigneBL>();
            Assert.False(line.FindByName<Button>("btnValidate").IsVisible);
            TypeIn(line, "999");
            // Records[1] is the row-2 line, still at its stored quantity of 600.
            Assert.Equal(600, ((LigneBLDto)modify.FindByName<SfDataGrid>("dataGrid").View.Records[1]).Quantite);
        }

        /// <summary>
        /// Types 2 into the first numeric box of each line's popup. The first line, which is
        /// matched, keeps its price of 9.5, while the second line takes 2.
        /// </summary>
        [Fact]
        public void TheUnitPriceOfAMatchedLineIsLocked()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab<SaisieDepense>();
            var modify = OpenOrder(tab, "BC-0001");
            var grid = modify.FindByName<SfDataGrid>("dataGrid");

            foreach (int row in new[] { 1, 2 })
            {
                Host.Invoke(() => grid.TapRow(row));
                var line = Popup<PopupModifyLigneBL>();
                TypeIn(line, "2", last: false);
                Tap(line.FindByName<Button>("btnValidate"));
                Host.WaitUntil(() => Host.TopPopup == modify);
            }

            Assert.Equal(new[] { 9.5, 2 }, grid.View.Records.Cast<LigneBLDto>().Select(l => l.PrixU));
        }

        /// <summary>
        /// Opening the matched creation and backing out of it twice must offer 30 both times and
        /// create nothing. Otherwise cancelling would use up the remaining quantity.
        /// </summary>
        [Fact]
        public void CancellingTheMatchedCreationLeavesTheRemainingQuantityAsItWas()
        {
            using var app = new ExpenseApp();
            var tab = TickTheFirstLineOfF001();

            foreach (int attempt in new[] { 1, 2 })
            {
                Host.Invoke(((IButtonController)All<ImageButton>(tab).Single(b => b.IsVisible)).SendClicked);
                var create = Popup<CreateDeliveryOrder>();
                Assert.Equal(30, ((LigneBLDto)create.FindByName<SfDataGrid>("dataGrid").View.Records.Single()).Quantite);
                Tap(All<Button>(create).First(b => b.Text == (string)Application.Current.Resources["ArrowLeftIcon"]));
                Host.WaitUntil(() => Host.TopPopup == null);
            }
            Assert.Null(Order(app.Server, "BL-0002"));
        }

        /// <summary>
        /// A supplier document can be validated once F001 is picked. Switching to Sortie de stock
        /// clears that code, relabels the field for a depot and disables validate until a depot, a
        /// receiver and a line are given.
        /// </summary>
        [Fact]
        public void StockDocumentsTakeADepotItsStockAndAReceiver()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab<SaisieDepense>();
            Host.Invoke(((IButtonController)All<ImageButton>(tab).Single()).SendClicked);
            var create = Popup<CreateDeliveryOrder>();
            var type = create.FindByName<Picker>("DeliveryOrderTypePicker");
            var supplier = All<Button>(create).First(b => b.Text == Glass);
            Host.Invoke(() => type.SelectedItem = "Bon de livraison");
            Tap(supplier);
            Popup<PopupSupplierSelect>();
            Pick("F001");
            Assert.True(create.FindByName<Button>("btnValidate").IsEnabled);

            Host.Invoke(() => type.SelectedItem = "Sortie de stock");
            // Assert.Empty needs an empty string here; a null code would make the assertion throw
            // rather than pass.
            Assert.Empty(((ViewModels.CreateDeliveryOrderViewModel)create.BindingContext).DeliveryOrder.CodeFournisseur);
            Assert.Equal("Code dépot", create.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("InputCodeFournisseur").Hint);
            Assert.False(create.FindByName<Button>("btnValidate").IsEnabled);
            Tap(supplier);
            Popup<PopupDepotSelect>();
            Pick("DEP02");
            Tap(create.FindByName<Button>("btnCodeReceptionneur"));
            Popup<PopupSelectEmployeeKey>();
            Pick("S002");
            Tap(All<Button>(create).Single(b => b.Text == "Ajouter une ligne"));
            var line = Popup<PopupCreateLigneBL>();
            Tap(line.FindByName<Button>("btnOpenRessource"));
            var stock = Popup<PopupResourcesDepotSelect>();
            // Waits for the depot's stock list to load its single item before Pick searches the
            // list.
            Host.WaitUntil(() => All<Syncfusion.ListView.XForms.SfListView>(stock).Single().DataSource.Items.Count == 1);
            Pick("CIM35");
            TypeIn(line, "5");
            Tap(line.FindByName<Button>("btnValidate"));
            Host.WaitUntil(() => Host.TopPopup == create);
            Tap(create.FindByName<Button>("btnValidate"));
            Host.WaitUntil(() => Host.TopPopup == null);

            var saved = Order(app.Server, "SS-0001");
            // The depot code is stored in CodeFournisseur, and 47.5 = 5 CIM35 at 9.5.
            Assert.Equal(("DEP02", "S002", 47.5), ((string)saved["CodeFournisseur"], (string)saved["CodeReceptionneur"], (double)saved["TotalFRF"]));
        }

        /// <summary>
        /// A line with only family MAT picked is refused with a message. The line popup stays on
        /// top and the order's grid stays empty.
        /// </summary>
        [Fact]
        public void ALineNeedsAResourceCodeAsWellAsAFamily()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab<SaisieDepense>();
            Host.Invoke(((IButtonController)All<ImageButton>(tab).Single()).SendClicked);
            var create = Popup<CreateDeliveryOrder>();
            Tap(All<Button>(create).Single(b => b.Text == "Ajouter une ligne"));
            var line = Popup<PopupCreateLigneBL>();
            Tap(line.FindByName<Button>("btnOpenFamily"));
            Popup<PopupListFamille>();
            Pick("MAT");

            Tap(line.FindByName<Button>("btnValidate"));

            Assert.Equal("Impossible d'ajouter cette ligne: Le code ou la famille est manquant", Host.LastDialog.Message);
            Assert.Same(line, Host.TopPopup);
            Assert.Empty(create.FindByName<SfDataGrid>("dataGrid").View.Records);
        }
    }
}
