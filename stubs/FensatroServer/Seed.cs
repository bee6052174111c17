// Stands in for the web service's database set-up: turns seed.json's short rows into stored objects.
using System.Text;
using Newtonsoft.Json.Linq;
using static FensatroServer.Store;

namespace FensatroServer
{
    static class Seed
    {
        /// <summary>
        /// Time-entry lines are written short ({Dossier, Chantier, Salarie or Materiel, Semaine,
        /// Heures}); a whole number of weeks or days counts from the current one. Documents carry
        /// their content as Texte.
        /// </summary>
        internal static void Expand(Store store)
        {
            foreach (var kind in new[] { Routes.Labour, Routes.Equipment })
            {
                var lines = store.Table(kind.Table).OfType<JObject>().ToList();
                store.Table(kind.Table).Clear();
                foreach (JObject row in lines)
                {
                    string dossier = (string)row["Dossier"];
                    JObject line = Routes.NewLine(store, kind, dossier, store.Find("Chantiers", dossier, (string)row["Chantier"]),
                        store.Find(kind.WhoTable, dossier, (string)row[kind.Who == "Salarie" ? "Salarie" : "Materiel"]), Day(row["Semaine"], 7), null);
                    var hours = row["Heures"] as JArray ?? new JArray();
                    for (int i = 0; i < hours.Count && i < 7; i++)
                        line["Jours"][i]["HeuresJour"] = hours[i];
                    Routes.Fix(line, kind.Materiel);
                    store.Table(kind.Table).Add(line);
                }
            }
            foreach (JObject dossier in store.Table("Dossiers").OfType<JObject>())
                Routes.Rematch(store, (string)dossier["Code"]);
            foreach (JObject report in store.Table("Rapports").OfType<JObject>())
                report["Date"] = Day(report["Date"], 1).ToString("yyyy-MM-dd");
            foreach (JObject document in store.Table("Documents").OfType<JObject>())
            {
                document["Contenu"] = Convert.ToBase64String(Encoding.UTF8.GetBytes((string)document["Texte"] ?? ""));
                document.Remove("Texte");
                document["DateDerniereModification"] = Format(Day(document["DateDerniereModification"], 1));
            }
        }

        /// <summary>A date, or a number of weeks (step 7) or days (step 1) from today.</summary>
        static DateTime Day(JToken token, int step) =>
            token == null ? DateTime.Today : token.Type == JTokenType.Integer ? DateTime.Today.AddDays(step * (int)token) : ParseDate((string)token);
    }
}
