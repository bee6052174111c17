// Stands in for the web service's worksite controllers: worksites, employees, equipment, families,
// rubrics, activities, the task tree and the daily reports.
using Newtonsoft.Json.Linq;
using static FensatroServer.Store;

namespace FensatroServer
{
    static partial class Routes
    {
        static JObject Chantier(Call c, string code) =>
            c.Store.Get("Chantiers", c.TokenDossier, code ?? throw new ApiError(400, "Le paramètre CodeChantier est manquant."), "Chantier");

        /// <summary>A budget location as sent: "C$$-" (the app's prefix for a line's NiveauSd) taken off.</summary>
        static string Emplacement(string text) =>
            text == null ? "" : text.StartsWith("C$$-") ? text.Substring(4) : text;

        static void Site(Adder add)
        {
            add("GET", M + "/Chantier/GetByCode", c => Without(Chantier(c, c.Need("Code")), "Utilisateurs"));

            // The dossier's worksites that the user is named on (a worksite naming nobody is everyone's).
            add("GET", M + "/Chantier/GetKeys", c =>
            {
                string user = c.Q("CodeUtilisateur");
                return Arr(c.Store.Rows("Chantiers", c.Dossier())
                    .Where(w => user == null || w["Utilisateurs"] == null || w["Utilisateurs"].Any(u => Same(u, user))).Select(Key));
            });

            add("GET", M + "/Salarie/GetKeys", c => Arr(c.Store.Rows("Salaries", c.Dossier()).Select(Key)));
            add("GET", M + "/Salarie/GetKeysByNature", c => Arr(c.Store.Rows("Salaries", c.Dossier())
                .Where(s => Same(s["NatureMO"], c.Need("NatureMO"))).Select(Key)));
            add("POST", M + "/Salarie/GetList", c => ByCodes(c, "Salaries"));

            add("GET", M + "/Materiel/GetKeysByNature", c => Arr(c.Store.Rows("Materiels", c.Dossier())
                .Where(m => Same(m["NatureML"], c.Need("NatureML"))).Select(Key)));
            add("POST", M + "/Materiel/GetList", c => ByCodes(c, "Materiels"));

            add("GET", M + "/Famille/GetKeys", c => Arr(c.Store.Rows("Familles", c.Dossier()).Select(Key)));

            // Labour rubrics (Utilisation 1) for an employee, equipment rubrics (0) for a machine, 2 for both;
            // a rubric may also be kept to one NatureMO.
            add("GET", M + "/Rubrique/GetList", c =>
            {
                int kind = c.Q("CodeSalarie") != null ? 1 : c.Q("CodeMateriel") != null ? 0 : 2;
                string nature = kind == 1 ? c.Q("NatureMO") : null;
                return Arr(c.Store.Rows("Rubriques", c.Dossier())
                    .Where(r => kind == 2 || (int)r["Utilisation"] == 2 || (int)r["Utilisation"] == kind)
                    .Where(r => nature == null || r["NatureMO"] == null || Same(r["NatureMO"], nature))
                    .Select(r => Without(r, "Utilisation", "NatureMO")));
            });

            // WebActivite: Utilisation 0 = equipment only, 1 = labour only, 2 = both.
            add("GET", M + "/Activite/GetList", c =>
            {
                string dossier = c.Dossier();
                return Arr(c.Store.Rows("Activites", dossier).Select(a => new JObject
                {
                    ["Clef"] = new JObject { ["Dossier"] = dossier, ["Code"] = a["Code"], ["Description"] = a["Description"] },
                    ["Description"] = a["Description"],
                    ["Utilisation"] = a["Utilisation"],
                }));
            });

            // The tasks one level under a budget location ("" = the top); budget locations grow by 4 characters a level.
            add("GET", M + "/Tache/GetListeTacheFromEmplacementBudget", c =>
            {
                string chantier = (string)Chantier(c, c.Q("CodeChantier"))["Code"];
                string parent = Emplacement(c.Q("EmplacementBudget"));
                var tasks = c.Store.Rows("Taches", c.TokenDossier).Where(t => Same(t["CodeChantier"], chantier)).ToList();
                return Arr(tasks.Where(t => ((string)t["EmplacementBudget"]).Length == parent.Length + 4 && ((string)t["EmplacementBudget"]).StartsWith(parent))
                    .Select(t => new JObject
                    {
                        ["Clef"] = new JObject { ["Dossier"] = c.TokenDossier, ["Code"] = t["Code"], ["Description"] = t["Description"] },
                        ["guid"] = t["EmplacementBudget"],
                        ["Description"] = t["Description"],
                        ["Classe"] = t["Classe"],
                        ["EmplacementBudget"] = t["EmplacementBudget"],
                        ["HasChildrenTache"] = tasks.Any(o => ((string)o["EmplacementBudget"]).Length > ((string)t["EmplacementBudget"]).Length
                            && ((string)o["EmplacementBudget"]).StartsWith((string)t["EmplacementBudget"])),
                        ["ListeTache"] = new JArray(),
                    }));
            });

            Reports(add);
        }

        /// <summary>The full objects of the codes in the body's Codes, in that order; unknown codes are left out.</summary>
        static JArray ByCodes(Call c, string table)
        {
            string dossier = c.Dossier(c.BodyText("Dossier"));
            return Arr((c.B("Codes") as JArray ?? new JArray()).Select(code => c.Store.Find(table, dossier, (string)code))
                .Where(row => row != null).Select(row => Without(row, "Unites")));
        }

        static void Reports(Adder add)
        {
            static JObject Dto(JObject report, string dossier, string chantier) => new JObject
            {
                ["Dossier"] = dossier,
                ["Code"] = chantier,
                ["Guid"] = report?["Guid"],
                ["CommentaireJournal"] = report?["CommentaireJournal"] ?? "",
                ["CommentaireMeteo"] = report?["CommentaireMeteo"] ?? "",
            };
            static string Day(string text) => ParseDate(text).ToString("yyyy-MM-dd");
            JObject Find(Call c, string chantier, string day) =>
                c.Store.Rows("Rapports", c.TokenDossier).FirstOrDefault(r => Same(r["CodeChantier"], chantier) && Same(r["Date"], day));

            // The worksite's report of that day; one with no Guid when none was written yet.
            add("GET", M + "/RapportJournalierChantier/Get", c =>
            {
                string chantier = (string)Chantier(c, c.Q("CodeChantier"))["Code"];
                return Dto(Find(c, chantier, Day(c.Need("Date"))), c.TokenDossier, chantier);
            });

            add("POST", M + "/RapportJournalierChantier/Create", c =>
            {
                string chantier = (string)Chantier(c, c.BodyText("CodeChantier"))["Code"];
                string day = Day(c.BodyText("Date"));
                if (Find(c, chantier, day) != null)
                    throw new ApiError(400, $"Le rapport du {day} existe déjà pour le chantier {chantier}.");
                var report = new JObject
                {
                    ["Dossier"] = c.TokenDossier, ["Guid"] = NewGuid(), ["CodeChantier"] = chantier, ["Date"] = day,
                    ["CommentaireJournal"] = c.BodyText("CommentaireJournal") ?? "", ["CommentaireMeteo"] = c.BodyText("CommentaireMeteo") ?? "",
                };
                c.Store.Table("Rapports").Add(report);
                return Dto(report, c.TokenDossier, chantier);
            });

            add("PUT", M + "/RapportJournalierChantier/Update", c =>
            {
                JObject report = c.Store.Rows("Rapports", c.TokenDossier).FirstOrDefault(r => Same(r["Guid"], c.BodyText("Guid")))
                    ?? throw new ApiError(404, $"Rapport journalier {c.BodyText("Guid")} introuvable.");
                report["CommentaireJournal"] = c.BodyText("CommentaireJournal") ?? "";
                report["CommentaireMeteo"] = c.BodyText("CommentaireMeteo") ?? "";
                return Dto(report, c.TokenDossier, (string)report["CodeChantier"]);
            });
        }
    }
}
