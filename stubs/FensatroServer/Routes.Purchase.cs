// Stands in for the web service's purchasing lookups: suppliers, depots, resources and units.
using Newtonsoft.Json.Linq;
using static FensatroServer.Store;

namespace FensatroServer
{
    static partial class Routes
    {
        /// <summary>
        /// RessourceDto: a resource of the base ("BBase"), of the user library ("BU"), of a
        /// worksite's budget (RessourcesChantier) or of a depot's stock (Stocks), with its unit.
        /// </summary>
        static JObject Ressource(Call c, string dossier, JObject row, JToken quantite = null) => new JObject
        {
            ["Dossier"] = dossier,
            ["Code"] = row["Code"],
            ["Description"] = row["Description"],
            ["CodeFamille"] = row["CodeFamille"],
            ["PrixVente"] = row["PrixVente"],
            ["Quantite"] = quantite ?? 0.0,
            ["Unite"] = c.Store.Find("Unites", dossier, (string)row["Unite"])?.DeepClone(),
        };

        static JObject FromSource(Call c, string dossier, string source, string code) =>
            c.Store.Rows("Ressources", dossier).FirstOrDefault(r => Same(r["Source"], source) && Same(r["Code"], code))
                ?? throw new ApiError(404, $"Ressource {code} introuvable ({(source == "BU" ? "bibliothèque" : "base")}).");

        static void Purchase(Adder add)
        {
            add("GET", M + "/Fournisseur/GetKeys", c => Arr(c.Store.Rows("Fournisseurs", c.Dossier()).Select(Key)));

            // The suppliers having orders of that type (short code, e.g. "BC") on the worksite not yet fully matched.
            add("GET", M + "/Fournisseur/GetKeysForRapprochement", c =>
            {
                string dossier = c.Dossier();
                int type = TypeFrom(c.Q("TypeBon"));
                var open = FilterOrders(c, dossier, c.Q("CodeChantier"), null, null, type).Where(o => !FullyMatched(o));
                return Arr(open.Select(o => (string)o["CodeFournisseur"]).Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(code => c.Store.Find("Fournisseurs", dossier, code) ?? c.Store.Find("Depots", dossier, code))
                    .Where(s => s != null).Select(Key));
            });

            add("GET", M + "/Depot/GetListKey", c =>
            {
                string dossier = c.Dossier();
                return Arr(c.Store.Rows("Depots", dossier).Select(d => new JObject { ["Dossier"] = dossier, ["Code"] = d["Code"], ["Description"] = d["Description"] }));
            });

            add("GET", M + "/Ressource/GetKeysBBase", c => Arr(c.Store.Rows("Ressources", c.Dossier()).Where(r => Same(r["Source"], "BBase")).Select(Key)));
            add("GET", M + "/Ressource/GetKeysBU", c => Arr(c.Store.Rows("Ressources", c.Dossier()).Where(r => Same(r["Source"], "BU")).Select(Key)));
            add("GET", M + "/Ressource/GetFromBBase", c => Ressource(c, c.Dossier(), FromSource(c, c.Dossier(), "BBase", c.Need("Code"))));
            add("GET", M + "/Ressource/GetFromBU", c => Ressource(c, c.Dossier(), FromSource(c, c.Dossier(), "BU", c.Need("Code"))));

            // A worksite's budgeted resources, all of them or those under one budget location.
            JArray Budget(Call c, string emplacement)
            {
                string dossier = c.Dossier();
                string chantier = (string)Chantier(c, c.Need("CodeChantier"))["Code"];
                return Arr(c.Store.Rows("RessourcesChantier", dossier)
                    .Where(b => Same(b["CodeChantier"], chantier) && ((string)b["EmplacementBudget"]).StartsWith(emplacement))
                    .Select(b => (b, r: c.Store.Find("Ressources", dossier, (string)b["Code"]))).Where(x => x.r != null)
                    .Select(x => Ressource(c, dossier, x.r, x.b["Quantite"])));
            }
            add("GET", M + "/Ressource/GetListByChantier", c => Budget(c, ""));
            add("GET", M + "/Ressource/GetListByEmplacementBudget", c => Budget(c, Emplacement(c.Q("EmplacementBudget"))));

            // A depot's stock: the resources it holds, with the quantity in stock.
            IEnumerable<JObject> Stock(Call c, string dossier)
            {
                string depot = (string)c.Store.Get("Depots", dossier, c.Need("CodeDepot"), "Dépôt")["Code"];
                return c.Store.Rows("Stocks", dossier).Where(s => Same(s["CodeDepot"], depot));
            }
            add("GET", M + "/Ressource/GetKeysByDepot", c =>
            {
                string dossier = c.Dossier();
                return Arr(Stock(c, dossier).Select(s => c.Store.Find("Ressources", dossier, (string)s["Code"])).Where(r => r != null).Select(Key));
            });
            add("GET", M + "/Ressource/GetFromDepot", c =>
            {
                string dossier = c.Dossier();
                JObject stock = Stock(c, dossier).FirstOrDefault(s => Same(s["Code"], c.Need("Code")))
                    ?? throw new ApiError(404, $"Ressource {c.Need("Code")} absente du dépôt {c.Q("CodeDepot")}.");
                return Ressource(c, dossier, c.Store.Get("Ressources", dossier, (string)stock["Code"], "Ressource"), stock["Quantite"]);
            });

            // A new resource of the user library.
            add("POST", M + "/Ressource/CreateRessource", c =>
            {
                string dossier = c.Dossier(c.BodyText("Dossier"));
                string code = c.BodyText("Code")?.Trim();
                if (string.IsNullOrEmpty(code) || string.IsNullOrWhiteSpace(c.BodyText("Description")))
                    throw new ApiError(400, "Le code et la désignation de la ressource sont obligatoires.");
                if (c.Store.Find("Ressources", dossier, code) != null)
                    throw new ApiError(400, $"La ressource {code} existe déjà.");
                var row = new JObject
                {
                    ["Dossier"] = dossier, ["Source"] = "BU", ["Code"] = code, ["Description"] = c.BodyText("Description"),
                    ["CodeFamille"] = c.Store.Get("Familles", dossier, c.BodyText("CodeFamille"), "Famille")["Code"],
                    ["PrixVente"] = (double?)c.B("PrixU") ?? 0.0,
                    ["Unite"] = c.Store.Get("Unites", dossier, c.BodyText("CodeUnite"), "Unité")["Code"],
                };
                c.Store.Table("Ressources").Add(row);
                return Ressource(c, dossier, row);
            });

            add("GET", M + "/Unite/GetByCode", c => c.Store.Get("Unites", c.Dossier(), c.Need("Code"), "Unité"));
            add("GET", M + "/Unite/GetKeys", c => Arr(c.Store.Rows("Unites", c.Dossier()).Select(Key)));
        }
    }
}
