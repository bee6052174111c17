// Stands in for the web service's time-entry controllers: the week's labour and equipment lines.
using System.Globalization;
using Newtonsoft.Json.Linq;
using static FensatroServer.Store;

namespace FensatroServer
{
    static partial class Routes
    {
        /// <summary>What differs between labour lines (WebLigneSaisieSalarie) and equipment lines (WebLigneSaisieMateriel).</summary>
        internal sealed record Kind(string Route, string Table, string Who, string WhoTable, string Nature, string WhoName, bool Materiel);

        internal static readonly Kind Labour = new("PointageSalarie", "PointagesSalarie", "Salarie", "Salaries", "NatureMO", "Salarié", false);
        internal static readonly Kind Equipment = new("PointageMateriel", "PointagesMateriel", "Equipment", "Materiels", "NatureML", "Matériel", true);

        static readonly string[] Quantities = { "QuantiteMateriel1", "QuantiteMateriel2", "QuantiteMateriel3" };

        static void Pointage(Adder add, Kind kind)
        {
            string route = M + "/" + kind.Route;

            // The lines of a worksite for the week holding Date, of one nature (TypeInterneExterne; -1 = all).
            add("GET", route + "/GetList", c =>
            {
                string dossier = c.Dossier();
                string chantier = (string)Chantier(c, c.Need("CodeChantier"))["Code"];
                string monday = Format(Monday(ParseDate(c.Need("Date"))));
                int nature = int.TryParse(c.Q("TypeInterneExterne"), out int n) ? n : -1;
                string materiel = kind.Materiel ? c.Q("CodeMateriel") : null;
                return Arr(Lines(c, kind, dossier, chantier, monday)
                    .Where(l => nature < 0 || (int?)l[kind.Who]?[kind.Nature] == nature)
                    .Where(l => materiel == null || Same(l[kind.Who]?["Code"], materiel))
                    .OrderBy(l => (string)l["Description"]).Select(l => l.DeepClone()));
            });

            // A new line for one employee or machine and week; the server fills in its days.
            add("POST", route + "/AddPointage", c =>
            {
                string dossier = c.Dossier(c.BodyText("dossier"));
                JObject sent = c.B("oWebLigneToAdd") as JObject ?? throw new ApiError(400, "Ligne à ajouter manquante.");
                JObject chantier = Chantier(c, (string)sent["Chantier"]?["Code"]);
                JObject who = c.Store.Get(kind.WhoTable, dossier, (string)sent[kind.Who]?["Code"], kind.WhoName);
                DateTime monday = Monday(ParseDate((string)sent["DateDebutSemaine"]));
                if (monday.Year < 1900)
                    throw new ApiError(400, "DateDebutSemaine manquante.");
                if (Lines(c, kind, dossier, (string)chantier["Code"], Format(monday)).Any(l => Same(l[kind.Who]?["Code"], (string)who["Code"])))
                    throw new ApiError(400, $"{who["Description"]} a déjà une ligne sur ce chantier cette semaine.");
                JObject line = NewLine(c.Store, kind, dossier, chantier, who, monday, (string)sent["GuidChefChantier"]);
                c.Store.Table(kind.Table).Add(line);
                c.Body["oWebLigneToAdd"] = line.DeepClone();
                return c.Body;
            });

            // The days and task sub-lines as sent; dates, totals, the units and the line's identity stay the server's.
            add("PUT", route + "/UpdatePointage", c =>
            {
                JObject sent = c.B("oWebLigneToUpdate") as JObject ?? throw new ApiError(400, "Ligne à modifier manquante.");
                JObject line = Stored(c, kind, sent);
                var units = ((JArray)line["Jours"]).Select(d => ((JObject)d).Properties().Where(p => p.Name.Contains("Unite")).ToList()).ToList();
                line["Jours"] = sent["Jours"]?.DeepClone() ?? line["Jours"];
                for (int i = 0; i < units.Count && i < ((JArray)line["Jours"]).Count; i++)
                    foreach (var unit in units[i])
                        line["Jours"][i][unit.Name] = unit.Value.DeepClone();
                line["ListeLigne"] = sent["ListeLigne"]?.DeepClone() ?? new JArray();
                foreach (string name in new[] { "NiveauSd", "LibelleLigneChantier", "GuidChefChantier" })
                    if (sent[name] != null)
                        line[name] = sent[name].DeepClone();
                Fix(line, kind.Materiel);
                c.Body["oWebLigneToUpdate"] = line.DeepClone();
                return c.Body;
            });

            add("DELETE", route + "/DeletePointage", c =>
            {
                JObject line = Stored(c, kind, c.B("oWebLigneToDelete") as JObject ?? throw new ApiError(400, "Ligne à supprimer manquante."));
                line.Remove();
                return c.Body;
            });

            // Day `day` (0 = Monday) of the origin line onto the same day of the worksite's other lines
            // of that week and nature (days that are not modifiable are left alone).
            add("PUT", route + "/CopyPointage", c =>
            {
                JObject sent = c.B("webLigneOrigin") as JObject ?? throw new ApiError(400, "Ligne d'origine manquante.");
                int day = (int?)c.B("day") ?? -1;
                if (day < 0 || day > 6)
                    throw new ApiError(400, "Jour à copier invalide : " + day);
                JObject origin = Stored(c, kind, sent);
                JObject source = (sent["Jours"] as JArray)?.ElementAtOrDefault(day) as JObject ?? (JObject)origin["Jours"][day];
                foreach (JObject line in Lines(c, kind, (string)origin["Dossier"], (string)origin["Chantier"]["Code"], (string)origin["DateDebutSemaine"]))
                {
                    var jour = (JObject)line["Jours"][day];
                    if (line == origin || !Same(line[kind.Who]?[kind.Nature], (string)origin[kind.Who]?[kind.Nature]) || jour["IsModifiable"]?.Value<bool>() == false)
                        continue;
                    var copy = (JObject)source.DeepClone();
                    foreach (var kept in jour.Properties().Where(p => p.Name.Contains("Unite") || p.Name == "DateJour"))
                        copy[kept.Name] = kept.Value.DeepClone();
                    line["Jours"][day] = copy;
                    Fix(line, kind.Materiel);
                }
                return c.Body;
            });
        }

        static IEnumerable<JObject> Lines(Call c, Kind kind, string dossier, string chantier, string monday) =>
            c.Store.Rows(kind.Table, dossier).Where(l => Same(l["Chantier"]?["Code"], chantier) && Same(l["DateDebutSemaine"], monday)).ToList();

        static JObject Stored(Call c, Kind kind, JObject sent) =>
            c.Store.Rows(kind.Table, c.Dossier(c.BodyText("dossier"))).FirstOrDefault(l => Same(l["guid"], (string)sent["guid"]))
                ?? throw new ApiError(404, $"Ligne de pointage {sent["guid"]} introuvable.");

        internal static JObject NewLine(Store store, Kind kind, string dossier, JObject chantier, JObject who, DateTime monday, string chef)
        {
            var units = (who["Unites"] as JArray ?? new JArray()).Select(u => store.Find("Unites", dossier, (string)u)).ToList();
            var day = new JObject
            {
                ["HeuresJour"] = 0.0, ["HeuresNuit"] = 0.0, ["QuantiteMateriel1"] = 0.0, ["QuantiteMateriel2"] = 0.0, ["QuantiteMateriel3"] = 0.0,
                ["SaisieRubrique"] = new JArray(), ["SaisieActivite"] = new JArray(), ["SaisieActivites2"] = new JArray(),
            };
            for (int u = 0; u < 3; u++)
            {
                day["UniteMateriel" + (u + 1)] = units.ElementAtOrDefault(u)?["Description"];
                day["CodeDossierUniteMateriel" + (u + 1)] = units.ElementAtOrDefault(u)?["Code"];
            }
            var line = new JObject
            {
                ["Clef"] = new JObject { ["Dossier"] = dossier, ["Code"] = who["Code"], ["Description"] = who["Description"] },
                ["Dossier"] = dossier,
                ["Code"] = who["Code"],
                ["guid"] = NewGuid(),
                ["Description"] = who["Description"],
                ["Chantier"] = Without(chantier, "Utilisateurs"),
                ["DateDebutSemaine"] = Format(monday),
                ["GuidChefChantier"] = chef,
                ["NiveauSd"] = null,
                ["LibelleLigneChantier"] = chantier["Description"],
                ["Jours"] = new JArray(Enumerable.Range(0, 8).Select(_ => day.DeepClone())),
                ["ListeLigne"] = new JArray(),
                [kind.Who] = Without(who, "Unites"),
            };
            Fix(line, kind.Materiel);
            return line;
        }

        /// <summary>
        /// Makes a line whole: its week from its Monday, 8 days (Monday..Sunday, then the week's
        /// total, rebuilt: its sums and no rubric), each dated, modifiable inside the worksite's dates, and the
        /// same for its task sub-lines.
        /// </summary>
        internal static void Fix(JObject line, bool materiel)
        {
            DateTime monday = Monday(ParseDate((string)line["DateDebutSemaine"]));
            line["DateDebutSemaine"] = Format(monday);
            line["Annee"] = ISOWeek.GetYear(monday);
            line["NumSemaine"] = ISOWeek.GetWeekOfYear(monday);
            DateTime start = DateOr(line["Chantier"]?["DateDebutChantier"], DateTime.MinValue).Date;
            DateTime end = DateOr(line["Chantier"]?["DateFinChantier"], DateTime.MaxValue);

            var sent = line["Jours"] as JArray ?? new JArray();
            var first = sent.FirstOrDefault() as JObject ?? new JObject();
            var days = new JArray();
            for (int i = 0; i < 8; i++)
            {
                var day = (sent.ElementAtOrDefault(i) as JObject)?.DeepClone() as JObject ?? new JObject();
                foreach (var p in first.Properties().Where(p => p.Name.Contains("Unite") && day[p.Name] == null))
                    day[p.Name] = p.Value.DeepClone();
                foreach (string list in new[] { "SaisieRubrique", "SaisieActivite", "SaisieActivites2" })
                    if (day[list] is not JArray || i == 7)
                        day[list] = new JArray();
                DateTime date = monday.AddDays(Math.Min(i, 6));
                day["DateJour"] = Format(date);
                day["IsModifiable"] = i < 7 && date >= start && date <= end;
                day["IsMateriel"] = materiel;
                days.Add(day);
            }
            foreach (string sum in new[] { "HeuresJour", "HeuresNuit" }.Concat(Quantities))
                days[7][sum] = Enumerable.Range(0, 7).Sum(i => (double?)days[i][sum] ?? 0);
            line["Jours"] = days;

            foreach (JObject sub in (line["ListeLigne"] as JArray ?? new JArray()).OfType<JObject>())
            {
                sub["guid"] = (string)sub["guid"] ?? NewGuid();
                sub["DateDebutSemaine"] = line["DateDebutSemaine"];
                sub["Chantier"] = line["Chantier"].DeepClone();
                Fix(sub, materiel);
            }
        }

        static DateTime DateOr(JToken token, DateTime fallback) =>
            token == null || token.Type == JTokenType.Null ? fallback : ParseDate((string)token);
    }
}
