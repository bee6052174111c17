/*
 * Tests the worksite-side data services against the test server, with each test logging in through
 * LoggedIn. They cover worksite reads per user, weekly labour and equipment time lines, rubric and
 * activity lists, the task tree, a daily report and site documents. The time-line tests add lines,
 * change one day of one line, copy that day to the other lines, re-read the week and delete a
 * line, so each later check depends on the earlier calls having reached the server. A week is read
 * by passing a date inside it together with CH001 and the Guid held in Chef.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xunit;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>The worksite jobs' data services against FensatroServer.</summary>
    [Collection(ServerCollection.Name)]
    public class ServerSiteTests
    {
        const LoadType Fresh = LoadType.LoadFromServer;
        const string Chef = "7c9e6679-7425-40de-944b-e07fc1f90ae7";
        /// <summary>
        /// Weeks are read with this mid-week date. Labour lines are added with the Monday three
        /// days earlier and equipment lines with this date itself, and both kinds are expected
        /// back.
        /// </summary>
        static readonly DateTime Thursday = new DateTime(2026, 3, 5);

        /// <summary>
        /// Creates and logs in an AppOnServer; the caller owns the returned app and disposes it
        /// with its using declaration.
        /// </summary>
        static async Task<AppOnServer> LoggedIn()
        {
            var app = new AppOnServer();
            await app.LoginAsync();
            return app;
        }

        [Fact]
        public async Task WorksitesFollowTheUserAndAreReadWhole()
        {
            using var app = await LoggedIn();
            var sites = app.Get<IWorksiteDataService>();

            var durand = await sites.GetWorksiteKeysAsync(new KeyChantierParameters("D01", "DURAND"), Fresh);
            var martin = await sites.GetWorksiteKeysAsync(new KeyChantierParameters("D01", "MARTIN"), Fresh);
            ChantierDto site = (await sites.GetWorksiteAsync(new ChantierParameters { Code = "CH001" })).Value;

            Assert.Equal("CH001", Assert.Single(durand.Value).Code);
            // The descriptions are sorted before comparing, so the order in which the server
            // returns keys does not matter.
            Assert.Equal(new[] { "École Jean Moulin", "Résidence Les Tilleuls" }, martin.Value.Select(k => k.Description).OrderBy(d => d));
            // AdresseChantier is cast to AdresseDto to read its town, so the read must produce
            // that concrete type.
            Assert.Equal(("Villeurbanne", new DateTime(2025, 9, 1)), (((AdresseDto)site.AdresseChantier).Ville, site.DateDebutChantier));
            Assert.Equal("Bernard", Assert.Single(site.ListeContact).Nom);
        }

        [Fact]
        public async Task LabourLinesAreAddedUpdatedCopiedAndDeleted()
        {
            using var app = await LoggedIn();
            var labour = app.Get<IInputLaborDataService>();
            ChantierDto site = (await app.Get<IWorksiteDataService>().GetWorksiteAsync(new ChantierParameters { Code = "CH001" })).Value;
            var employeeService = app.Get<IEmployeeDataService>();
            Assert.Equal(3, (await employeeService.GetKeysAsync(new KeySalarieParameters("D01"), Fresh)).Value.Count);
            // Nature 1 narrows the three employees down to S003, the employee whose rubric list is
            // read in the rubric test.
            Assert.Equal("S003", Assert.Single((await employeeService.GetKeysByNatureAsync(new KeySalarieNatureParameters(1), Fresh)).Value).Code);
            var employees = await employeeService.GetSalariesAsync(new SalarieListParameters(new List<string> { "S001", "S002" }));
            foreach (SalarieDto employee in employees.Value)
            {
                var line = new WebLigneSaisieSalarie { Chantier = site, Salarie = employee, GuidChefChantier = Chef, DateDebutSemaine = Thursday.AddDays(-3) };
                var added = await labour.AddInputLaborLineAsync(new AddPointageModel<WebLigneSaisieSalarie> { dossier = "D01", oWebLigneToAdd = line });
                // Each added line comes back with eight day entries, and the checks below expect
                // index 7 to equal the only filled day, as a week total would.
                Assert.Equal(8, added.Value.oWebLigneToAdd.Jours.Count);
            }
            // Re-reads the week's labour lines on each call, finding them by the mid-week date
            // rather than the Monday they were added with.
            async Task<ObservableCollection<WebLigneSaisieSalarie>> Week() =>
                (await labour.GetInputLaborLinesAsync("D01", Thursday, "CH001", 0, Chef, "", Fresh)).Value;

            WebLigneSaisieSalarie karim = (await Week()).Single(l => l.Salarie.Code == "S002");
            // Day 0 of the S002 line gets 7.5 hours and one meal rubric worth 1, and the update
            // below saves both before the copy spreads them.
            karim.Jours[0].HeuresJour = 7.5;
            karim.Jours[0].SaisieRubrique.Add(new WebRubriqueImpl(new RubriqueDto { Code = "PAN", Libelle = "Panier repas" }) { Valeur = 1 });
            await labour.UpdateInputLaborLineAsync(new UpdatePointageModel<WebLigneSaisieSalarie> { dossier = "D01", oWebLigneToUpdate = karim });
            // Copying day 0 of this line is expected to give the other line of the week the same
            // hours and rubric on day 0, which the checks confirm on the S001 line.
            var copied = await labour.CopyInputLaborLineAsync(new CopyPointageModel<WebLigneSaisieSalarie> { dossier = "D01", webLigneOrigin = karim, day = 0 });
            var week = await Week();

            Assert.Equal(ResponseStatus.Ok, copied.Status);
            // Lines come back ordered by description, so week[0] is the S002 line and week[1] is
            // the S001 line that received the copy.
            Assert.Equal(new[] { "Karim Benali", "Pierre Lefèvre" }, week.Select(l => l.Description));
            // Both lines show 7.5 on day 0 and 7.5 at index 7, and day 0 falls on the Monday of
            // the week read.
            Assert.All(week, l => Assert.Equal((7.5, 7.5, new DateTime(2026, 3, 2)), (l.Jours[0].HeuresJour, l.Jours[7].HeuresJour, l.Jours[0].DateJour)));
            Assert.Equal("PAN", week[1].Jours[0].SaisieRubrique.Single().CodeRubrique.Code);

            // Deleting the S002 line leaves only the S001 line in the week.
            await labour.RemoveInputLaborLineAsync(new DeletePointageModel<WebLigneSaisieSalarie> { dossier = "D01", oWebLigneToDelete = week[0] });
            Assert.Equal("Pierre Lefèvre", Assert.Single(await Week()).Description);
        }

        [Fact]
        public async Task EquipmentLinesCarryTheirUnitsAndQuantities()
        {
            using var app = await LoggedIn();
            var equipment = app.Get<IInputEquipmentDataService>();
            ChantierDto site = (await app.Get<IWorksiteDataService>().GetWorksiteAsync(new ChantierParameters { Code = "CH001" })).Value;
            // Nature 0 selects the machines whose full records are then fetched, and each machine
            // gets one line for the week.
            var keys = await app.Get<IEquipmentDataService>().GetKeysByNatureAsync(new KeyMaterielNatureParameters(0), Fresh);
            var machines = await app.Get<IEquipmentDataService>().GetMaterielsAsync(new MaterielListParameters(keys.Value.Select(k => k.Code).ToList()));
            foreach (MaterielDto machine in machines.Value)
                await equipment.AddInputEquipmentLineAsync(new AddPointageModel<WebLigneSaisieMateriel>
                {
                    dossier = "D01",
                    oWebLigneToAdd = new WebLigneSaisieMateriel { Chantier = site, Equipment = machine, GuidChefChantier = Chef, DateDebutSemaine = Thursday },
                });
            async Task<ObservableCollection<WebLigneSaisieMateriel>> Week() =>
                (await equipment.GetInputEquipmentLinesAsync("D01", Thursday, "CH001", 0, Chef, "", Fresh)).Value;

            WebLigneSaisieMateriel pelle = (await Week()).Single(l => l.Equipment.Code == "M001");
            // Day 1 of the M001 line gets 6 hours and 35 in the second quantity, which are then
            // saved and copied to the other line.
            pelle.Jours[1].HeuresJour = 6;
            pelle.Jours[1].QuantiteMateriel2 = 35;
            await equipment.UpdateInputEquipmentLineAsync(new UpdatePointageModel<WebLigneSaisieMateriel> { dossier = "D01", oWebLigneToUpdate = pelle });
            await equipment.CopyInputEquipmentLineAsync(new CopyPointageModel<WebLigneSaisieMateriel> { dossier = "D01", webLigneOrigin = pelle, day = 1 });
            var week = await Week();

            Assert.Equal(new[] { "Bétonnière 350 L", "Mini-pelle Kubota U27" }, week.Select(l => l.Description));
            // On the M001 line, day 3 still carries the machine's own units even though only day 1
            // was filled, and index 7 totals the second quantity to 35.
            Assert.Equal(("Heure", "KM", true, 35.0), (week[1].Jours[3].UniteMateriel1, week[1].Jours[3].CodeDossierUniteMateriel2, week[1].Jours[3].IsMateriel, week[1].Jours[7].QuantiteMateriel2));
            // On the M002 line, the copied day 1 shows 6 hours under that machine's own unit, so
            // the copy moves values and keeps each machine's unit.
            Assert.Equal(("Jour", 6.0, 6.0), (week[0].Jours[1].UniteMateriel1, week[0].Jours[1].HeuresJour, week[0].Jours[7].HeuresJour));

            await equipment.RemoveInputEquipmentLineAsync(new DeletePointageModel<WebLigneSaisieMateriel> { dossier = "D01", oWebLigneToDelete = week[1] });
            Assert.Equal("M002", Assert.Single(await Week()).Equipment.Code);
        }

        [Fact]
        public async Task AWeeksLinesAreFoundWhateverTheCalendarOfThePhone()
        {
            using var app = await LoggedIn();
            CultureInfo phone = CultureInfo.CurrentCulture;
            // The th-TH culture uses the Thai Buddhist calendar by default, so a date turned into
            // text with the current culture would show a different year; the week must still be
            // found.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                // DateTime.Today is used here, so the test expects exactly one labour line and one
                // equipment line in whatever week it runs.
                var labour = await app.Get<IInputLaborDataService>().GetInputLaborLinesAsync("D01", DateTime.Today, "CH001", 0, Chef, "", Fresh);
                var equipment = await app.Get<IInputEquipmentDataService>().GetInputEquipmentLinesAsync("D01", DateTime.Today, "CH001", 0, Chef, "", Fresh);

                Assert.Equal(("S001", "M002"), (Assert.Single(labour.Value).Salarie.Code, Assert.Single(equipment.Value).Equipment.Code));
            }
            finally
            {
                // The culture is restored in finally so a failed assertion cannot leave the Thai
                // culture on the thread for later tests.
                CultureInfo.CurrentCulture = phone;
            }
        }

        [Fact]
        public async Task RubricsAndActivitiesFollowTheLineKind()
        {
            using var app = await LoggedIn();
            var rubrics = app.Get<IInputRubricDataService>();

            // The same rubric call takes either employee or machine parameters, and each returns
            // its own list in the server's order.
            var interim = await rubrics.GetRubricListAsync(new RubriqueSalarieParameters { Dossier = "D01", CodeChantier = "CH001", Utilisation = "2", NatureMO = "1", CodeSalarie = "S003" }, Fresh);
            var machine = await rubrics.GetRubricListAsync(new RubriqueMaterielParameters { Dossier = "D01", CodeChantier = "CH001", Utilisation = "2", CodeMateriel = "M001" }, Fresh);
            var activities = await app.Get<IActivityService>().GetActivityListAsync("D01", Fresh);

            Assert.Equal(new[] { "PAN", "TRAJ", "OBS" }, interim.Value.Select(r => r.Code));
            Assert.Equal(new[] { ("TRAJ", (short)1), ("OBS", (short)3), ("CARB", (short)1) }, machine.Value.Select(r => (r.Code, r.Type)));
            Assert.Equal(new[] { ("TERR", 2), ("COFF", 1), ("TRSP", 0) }, activities.Value.Select(a => (a.Code, a.Utilisation)));
        }

        [Fact]
        public async Task TheTaskTreeIsReadLevelByLevel()
        {
            using var app = await LoggedIn();
            var sites = app.Get<IWorksiteDataService>();

            // An empty location reads the top level of CH001's task tree, and passing a task's
            // EmplacementBudget reads the tasks under it; only LOT01 has children.
            var top = (await sites.GetTacheAsync(new TacheEmplacementBudgetParameters("CH001", ""), Fresh)).Value;
            var under = (await sites.GetTacheAsync(new TacheEmplacementBudgetParameters("CH001", top[0].EmplacementBudget), Fresh)).Value;

            Assert.Equal(new[] { ("LOT01", "Titre", true), ("LOT02", "Ouvrage", false) }, top.Select(t => (t.Code, t.Classe, t.HasChildrenTache)));
            Assert.Equal(new[] { "Fondations", "Élévation des murs" }, under.Select(t => t.Description));
        }

        [Fact]
        public async Task ADailyReportIsCreatedThenUpdated()
        {
            using var app = await LoggedIn();
            var reports = app.Get<IRapportJournalierChantierDataService>();
            // The date is passed as slash-separated text, and the same parameters serve the reads
            // both before and after the changes.
            var day = new RapportJournalierChantierParameters("CH001", "2026/03/04");

            // A day with no report still answers with a value, and only its Guid is null.
            Assert.Null((await reports.GetAsync(day, Fresh)).Value.Guid);
            var created = await reports.CreateAsync(new RapportJournalierChantierCreateParameters("CH001", "2026/03/04", "Dalle coulée", "Pluie"));
            // The update is addressed by the Guid that creation returned, not by worksite and
            // date.
            await reports.UpdateAsync(new RapportJournalierChantierUpdateParameters(created.Value.Guid, "Dalle coulée et talochée", "Pluie fine"));
            RapportJournalierChantierDto read = (await reports.GetAsync(day, Fresh)).Value;

            Assert.NotNull(created.Value.Guid);
            Assert.Equal((created.Value.Guid, "Dalle coulée et talochée", "Pluie fine"), (read.Guid, read.CommentaireJournal, read.CommentaireMeteo));
        }

        [Fact]
        public async Task SiteDocumentsAreListedReadAddedRenamedAndDeleted()
        {
            using var app = await LoggedIn();
            var ged = app.Get<IDocumentGedDataService>();
            async Task<ObservableCollection<WebDocumentGed>> List() => (await ged.GetListeDocuments("D01", "CH001", Fresh)).Value;

            WebDocumentGed rules = (await List()).Single(d => d.Nom == "Consignes de sécurité");
            Assert.StartsWith("Port du casque", Encoding.UTF8.GetString((await ged.GetRenduFromGuid(rules.RenduGUID)).Value.DocumentBrut));

            // The extension is split off the file name: the document is listed as facade-nord with
            // Extension .jpg, filed under Photos, with the logged-in user as creator.
            var added = await ged.AddDocument(new AddDocumentModel { strCodeDossier = "D01", strCodeChantier = "CH001", strFileName = "facade-nord.jpg", fileData = new byte[] { 1, 2, 3 } });
            WebDocumentGed photo = (await List()).Single(d => d.Nom == "facade-nord");
            Assert.Equal((ResponseStatus.Ok, ".jpg", "Photos", "MARTIN"), (added.Status, photo.Extension, photo.Classification, photo.CodeCreateur.Code));
            Assert.Equal(new byte[] { 1, 2, 3 }, (await ged.GetRenduFromGuid(photo.RenduGUID)).Value.DocumentBrut);

            // Rename and delete are addressed by the document's guid, and each answers true on
            // success.
            Assert.True((await ged.RenameDocument(new DocumentRenameParameters(photo.guid, "Façade nord"))).Value);
            Assert.Equal("Façade nord", (await List()).Single(d => d.guid == photo.guid).Nom);
            Assert.True((await ged.DeleteDocument(new DocumentDeleteParameters(photo.guid))).Value);
            Assert.Equal(2, (await List()).Count);
        }
    }
}
