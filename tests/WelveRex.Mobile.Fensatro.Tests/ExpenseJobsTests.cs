using System.IO;
using System.Linq;
using System.Text;
using FormsHost;
using Syncfusion.SfDataGrid.XForms;
using WelveRex.Mobile.Fensatro.Dto;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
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
            using var app = new ExpenseApp(seed: data => data["BonsLivraison"][1]["LignesDetail"][0]["IsTotalementRapprochee"] = true);
            var tab = OpenTab(() => new SaisieDepense());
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

            app.Server.Store.Edit(data => data["BonsLivraison"][0]["Description"] = "Matériaux du RDC");
            Host.Invoke(tab.FindByName<Views.Components.SimpleList>("deliveryOrderList").Pull);
            Idle(tab);
            Assert.Contains("Matériaux du RDC", Text(tab));
        }

        [Fact]
        public void Job28_ASwipeDeletesADocumentOnTheServer()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab(() => new SaisieDepense());

            Swipe(tab, "BL-0001", right: true);

            Assert.Equal("Suppression", Host.Dialogs[0].Title);
            Assert.Null(Order(app.Server, "BL-0001"));
            Assert.Equal(0, (double)Order(app.Server, "BC-0001")["LignesDetail"][0]["QuantiteRapprochee"]);
            Assert.Equal(new[] { "BC-0001" }, tab.ViewModel.ListeDeliveryOrder.Select(d => d.Code));
        }

        [Fact]
        public void Job29_ASwipeMailsThePdfEditionToTheSupplier()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab(() => new SaisieDepense());

            Swipe(tab, "BC-0001", right: false);

            var mail = Assert.Single(Host.SentEmails);
            Assert.Equal(new[] { "commandes@materiaux-lyonnais.fr" }, mail.To);
            Assert.StartsWith("Bon de commande BC-0001", mail.Subject);
            var pdf = File.ReadAllBytes(Assert.Single(mail.Attachments).FullPath);
            Assert.Contains("Total : 1285,00", Encoding.Latin1.GetString(pdf));
        }

        [Fact]
        public void Job30_ThePenCreatesAnOrderWithItsLinesOnTheServer()
        {
            using var app = new ExpenseApp(seed: data => data["Dossiers"][0]["PreferenceEtudeExecution"] = true);
            var tab = OpenTab(() => new SaisieDepense());
            Host.Invoke(((IButtonController)All<ImageButton>(tab).Single()).SendClicked);
            var create = Popup<CreateDeliveryOrder>();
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
                Host.Invoke(() => All<Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox>(resource).Single().TypeValue("45"));
                Tap(resource.FindByName<Button>("btnValidate"));
                Host.WaitUntil(() => Host.TopPopup == line);
            }, "2", null);
            var grid = create.FindByName<SfDataGrid>("dataGrid");
            Assert.Contains("Total : 185", Text(create));
            Host.Invoke(() => grid.TapRow(1));
            var modify = Popup<PopupModifyLigneBL>();
            Host.Invoke(() => All<Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox>(modify).Last().TypeValue("12"));
            Tap(modify.FindByName<Button>("btnValidate"));
            Assert.Contains("Total : 204", Text(create));
            Host.Invoke(() => grid.SwipeRow(2, 250));
            Idle(create);
            Assert.Contains("Total : 114", Text(create));
            Tap(create.FindByName<Button>("btnValidate"));
            Host.WaitUntil(() => Host.TopPopup == null);
            Idle(tab);

            Assert.Equal("Bon BC-0003 créé avec succès", Host.Dialogs.Single(d => d.Title == "Information").Message);
            Assert.Contains("BC-0003", tab.ViewModel.ListeDeliveryOrder.Select(d => d.Code));
            var saved = Order(app.Server, "BC-0003");
            Assert.Equal(("F002", "C$$-0001", 114.0), ((string)saved["CodeFournisseur"], (string)saved["NiveauSd"], (double)saved["TotalFRF"]));
            var line = saved["LignesDetail"].Single();
            Assert.Equal(("CIM35", 12.0, "C$$-00010001"), ((string)line["Code"], (double)line["Quantite"], (string)line["NiveauSd"]));
            Assert.NotNull(app.Server.Store.Read(data => data["Ressources"].FirstOrDefault(r => (string)r["Code"] == "ECHAF")));
        }

        static string Glass => (string)Application.Current.Resources["MagnifyingGlassIcon"];

        /// <summary>"Ajouter une ligne": the resource chosen by pick, the quantity typed, a budget location picked, ✓.</summary>
        static void AddLine(CreateDeliveryOrder create, System.Action<PopupCreateLigneBL> pick, string quantity, string task)
        {
            Tap(All<Button>(create).Single(b => b.Text == "Ajouter une ligne"));
            var line = Popup<PopupCreateLigneBL>();
            pick(line);
            Host.Invoke(() => All<Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox>(line).Last().TypeValue(quantity));
            if (task != null)
            {
                Tap(line.FindByName<Button>("btnEmplacementBudget"));
                PickTask(task);
            }
            Tap(line.FindByName<Button>("btnValidate"));
            Host.WaitUntil(() => Host.TopPopup == create);
        }

        [Fact]
        public void Job31_ATappedCardOpensTheOrderWhoseChangesAreSaved()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab(() => new SaisieDepense());

            Host.Invoke(() => TouchEffect.SendTouch(All<Frame>(Card(tab, "BC-0001")).First()));
            var modify = Popup<ModifyDeliveryOrder>();
            var grid = All<SfDataGrid>(modify).Single();
            Assert.Equal(2, grid.View.Records.Count);
            Host.Invoke(() => grid.TapRow(2));
            var line = Popup<PopupModifyLigneBL>();
            Host.Invoke(() => All<Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox>(line).Last().TypeValue("700"));
            Tap(All<Button>(line).Single(b => b.Text == "✓"));
            Host.Invoke(() => All<Picker>(modify).Single(p => p.Title == "Etat").SelectedItem = "Clôturé");
            Tap(All<Button>(modify).Single(b => b.Text == "✓"));
            Host.WaitUntil(() => Host.TopPopup == null);
            Idle(tab);

            Assert.Equal("Bon mis à jour avec succès", Host.LastDialog.Message);
            var saved = Order(app.Server, "BC-0001");
            Assert.Equal((700.0, 2, 1420.0), ((double)saved["LignesDetail"][1]["Quantite"], (int)saved["Etat"], (double)saved["TotalFRF"]));
        }

        [Fact]
        public void Job32_TickedOrderLinesBecomeADeliveryOrderMatchedToThem()
        {
            using var app = new ExpenseApp();
            var tab = OpenTab(() => new RapprochementBonLivraison());
            Tap(All<Button>(tab).Single(b => b.Text == Glass));
            Popup<PopupFournisseurForRapprochementSelect>();
            Pick("F001");
            var tree = All<Syncfusion.XForms.TreeView.SfTreeView>(tab).Single();
            Host.WaitUntil(() => tree.Nodes.Count == 1);
            Host.Invoke(() => tree.Expand(tree.Nodes[0]));
            Host.WaitUntil(() => tree.Nodes[0].ChildNodes.Count == 2);
            Host.Invoke(() => tree.Check(tree.Nodes[0].ChildNodes[0], true));
            Host.Invoke(((IButtonController)All<ImageButton>(tab).Single(b => b.IsVisible)).SendClicked);
            var create = Popup<CreateDeliveryOrder>();
            Assert.Equal(30, ((LigneBLDto)Assert.Single(All<SfDataGrid>(create).Single().View.Records)).Quantite);
            Tap(All<Button>(create).Single(b => b.Text == "✓"));
            Host.WaitUntil(() => Host.TopPopup == null);
            Host.WaitUntil(() => tree.Nodes.Count == 1 && tree.Nodes[0].ChildNodes.Count == 0);

            Assert.Equal("Bon BL-0002 créé avec succès", Host.LastDialog.Message);
            var ordered = Order(app.Server, "BC-0001")["LignesDetail"][0];
            var delivered = Order(app.Server, "BL-0002")["LignesDetail"].Single();
            Assert.Equal(((string)ordered["Guid"], 30.0), ((string)delivered["GuidLigneARapprocher"], (double)delivered["Quantite"]));
            Assert.Equal((50.0, true), ((double)ordered["QuantiteRapprochee"], (bool)ordered["IsTotalementRapprochee"]));
            Assert.NotEqual((string)ordered["Guid"], (string)delivered["Guid"]);
            Host.Invoke(() => tree.Expand(tree.Nodes[0]));
            Host.WaitUntil(() => tree.Nodes[0].ChildNodes.Count == 1);
            Assert.Equal("PARP20", ((LigneBLDto)tree.Nodes[0].ChildNodes[0].Content).Code);
        }
    }
}
