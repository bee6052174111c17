// Stands in for the web service's expense documents: delivery orders and the like, their matching, mail and PDF edition.
using System.Globalization;
using Newtonsoft.Json.Linq;
using static FensatroServer.Store;

namespace FensatroServer
{
    static partial class Routes
    {
        /// <summary>TypeDeBon: its label and short code. 2 and 3 are taken from a depot, the others from a supplier.</summary>
        static readonly Dictionary<int, (string label, string code)> Types = new()
        {
            [0] = ("Bon de livraison", "BL"), [1] = ("Bon de commande", "BC"), [2] = ("Sortie de stock", "SS"),
            [3] = ("Réservation stock", "RS"), [5] = ("Facture d'achat", "FA"), [6] = ("Demande d'achat", "DA"), [7] = ("Demande de prix", "DP"),
        };

        static bool FromDepot(int type) => type == 2 || type == 3;

        /// <summary>A type given as a number, a short code ("BC") or a label; -1 (every type) when empty.</summary>
        static int TypeFrom(string text)
        {
            if (string.IsNullOrEmpty(text))
                return -1;
            if (int.TryParse(text, out int number))
                return number;
            var match = Types.Where(t => Same(t.Value.code, text) || Same(t.Value.label, text)).ToList();
            return match.Count > 0 ? match[0].Key : throw new ApiError(400, "Type de bon inconnu : " + text);
        }

        static IEnumerable<JObject> LinesOf(JObject order) => (order["LignesDetail"] as JArray ?? new JArray()).OfType<JObject>();

        static bool FullyMatched(JObject order) => LinesOf(order).Any() && LinesOf(order).All(l => l["IsTotalementRapprochee"]?.Value<bool>() == true);

        static IEnumerable<JObject> FilterOrders(Call c, string dossier, string chantier, string fournisseur, string code, int type) =>
            c.Store.Rows("BonsLivraison", dossier)
                .Where(o => (chantier == null || Same(o["CodeChantier"], chantier)) && (fournisseur == null || Same(o["CodeFournisseur"], fournisseur))
                    && (code == null || Same(o["Code"], code)) && (type < 0 || (int)o["TypeDeBon"] == type))
                .OrderBy(o => (string)o["Code"]);

        /// <summary>The orders that BonLivraisonParameters ask for; IsFilterByRapprochement keeps those whose matching is IsTotalementRapproche.</summary>
        static IEnumerable<JObject> Orders(Call c)
        {
            var orders = FilterOrders(c, c.Dossier(), c.Q("CodeChantier"), c.Q("CodeFournisseur"), c.Q("CodeBon"), TypeFrom(c.Q("TypeBon")));
            return Flag(c.Q("IsFilterByRapprochement")) ? orders.Where(o => FullyMatched(o) == Flag(c.Q("IsTotalementRapproche"))) : orders;
        }

        static JObject Order(Call c) =>
            Orders(c).FirstOrDefault(o => Same(o["Code"], c.Need("CodeBon"))) ?? throw new ApiError(404, $"Bon {c.Q("CodeBon")} introuvable.");

        static JObject Header(JObject order)
        {
            var header = Without(order, "LignesDetail", "TotalFRF", "ReceptionTotale");
            header["DateLivraison"] = order["DateLivraison"] ?? order["DateLivraisonPrevue"];
            header["IsTotalementRapproche"] = FullyMatched(order);
            return header;
        }

        /// <summary>
        /// The matching: a line's QuantiteRapprochee is the sum of the quantities of the lines made
        /// from it (GuidLigneARapprocher = its Guid); it is fully matched when that reaches its quantity.
        /// </summary>
        internal static void Rematch(Store store, string dossier)
        {
            var lines = store.Rows("BonsLivraison", dossier).SelectMany(LinesOf).ToList();
            var matched = lines.Where(l => !string.IsNullOrEmpty((string)l["GuidLigneARapprocher"]))
                .GroupBy(l => ((string)l["GuidLigneARapprocher"]).ToLowerInvariant())
                .ToDictionary(g => g.Key, g => g.Sum(l => (double?)l["Quantite"] ?? 0));
            foreach (JObject line in lines)
            {
                double quantity = matched.GetValueOrDefault(((string)line["Guid"] ?? "").ToLowerInvariant());
                line["QuantiteRapprochee"] = quantity;
                line["IsTotalementRapprochee"] = ((double?)line["Quantite"] ?? 0) > 0 && quantity >= (double)line["Quantite"] - 1e-9;
            }
        }

        /// <summary>Checks an order as sent (worksite, supplier or depot, type) and completes it and its lines.</summary>
        static JObject Prepare(Call c, JObject order, string dossier, int type)
        {
            if (!Types.ContainsKey(type))
                throw new ApiError(400, "Type de bon inconnu : " + type);
            order["CodeChantier"] = Chantier(c, (string)order["CodeChantier"])["Code"];
            string supplier = (string)order["CodeFournisseur"];
            if (string.IsNullOrEmpty(supplier))
                throw new ApiError(400, FromDepot(type) ? "Le dépôt est obligatoire." : "Le fournisseur est obligatoire.");
            order["CodeFournisseur"] = FromDepot(type) ? c.Store.Get("Depots", dossier, supplier, "Dépôt")["Code"] : c.Store.Get("Fournisseurs", dossier, supplier, "Fournisseur")["Code"];
            order["Dossier"] = dossier;
            order["TypeDeBon"] = type;
            order["TypeDeBonLitteral"] = Types[type].label;
            if (order["LignesDetail"] is not JArray)
                order["LignesDetail"] = new JArray();
            foreach (JObject line in LinesOf(order))
            {
                line["Guid"] = string.IsNullOrEmpty((string)line["Guid"]) ? NewGuid() : line["Guid"];
                line["GuidBon"] = order["Guid"];
                line["Dossier"] = dossier;
            }
            order["TotalFRF"] = Math.Round(LinesOf(order).Sum(l => ((double?)l["PrixU"] ?? 0) * ((double?)l["Quantite"] ?? 0)), 2);
            return order;
        }

        static void Orders(Adder add)
        {
            string route = M + "/BonLivraison";
            add("GET", route + "/GetList", c => Arr(Orders(c).Select(o => o.DeepClone())));
            add("GET", route + "/GetListEntete", c => Arr(Orders(c).Select(Header)));
            add("GET", route + "/GetByCode", c => Order(c).DeepClone());

            // A new order with a new code (BC-0003...) of the type of Parameters.TypeDeBon.
            add("POST", route + "/CreateBonLivraison", c =>
            {
                JObject order = (c.B("BonLivraison") as JObject)?.DeepClone() as JObject ?? throw new ApiError(400, "Bon à créer manquant.");
                JObject parameters = c.B("Parameters") as JObject;
                string dossier = c.Dossier((string)parameters?["Dossier"] ?? (string)order["Dossier"]);
                int type = (int?)parameters?["TypeDeBon"] ?? (int?)order["TypeDeBon"] ?? -1;
                order["Guid"] = NewGuid();
                // Every line of a new order is a new line, whatever Guid it arrives with (a matched
                // line names its source line in GuidLigneARapprocher).
                foreach (JObject line in LinesOf(order))
                    line["Guid"] = NewGuid();
                Prepare(c, order, dossier, type);
                order["Code"] = NextCode(c.Store.Rows("BonsLivraison", dossier).Select(o => o["Code"]), Types[type].code);
                if (string.IsNullOrEmpty((string)order["Description"]))
                    order["Description"] = $"{Types[type].label} {order["Code"]}";
                c.Store.Table("BonsLivraison").Add(order);
                Rematch(c.Store, dossier);
                c.Body["BonLivraison"] = order.DeepClone();
                return c.Body;
            });

            // The order as sent replaces the stored one of that code; its code, Guid and type stay.
            add("POST", route + "/UpdateBonLivraison", c =>
            {
                JObject order = (c.B("BonLivraison") as JObject)?.DeepClone() as JObject ?? throw new ApiError(400, "Bon à modifier manquant.");
                string dossier = c.Dossier((string)order["Dossier"]);
                JObject stored = c.Store.Rows("BonsLivraison", dossier).FirstOrDefault(o => Same(o["Code"], (string)order["Code"]))
                    ?? throw new ApiError(404, $"Bon {order["Code"]} introuvable.");
                order["Guid"] = stored["Guid"];
                Prepare(c, order, dossier, (int)stored["TypeDeBon"]);
                stored.Replace(order);
                Rematch(c.Store, dossier);
                c.Body["BonLivraison"] = order.DeepClone();
                return c.Body;
            });

            add("DELETE", route + "/DeleteBonLivraison", c =>
            {
                JObject order = Order(c);
                if (LinesOf(order).Any(l => ((double?)l["QuantiteRapprochee"] ?? 0) > 0))
                    throw new ApiError(400, $"Le bon {order["Code"]} est rapproché : il ne peut pas être supprimé.");
                order.Remove();
                Rematch(c.Store, c.Dossier());
                return true;
            });

            add("GET", route + "/GetInfosMailEditionBonLivraison", c =>
            {
                JObject order = Order(c);
                JObject partner = c.Store.Find(FromDepot((int)order["TypeDeBon"]) ? "Depots" : "Fournisseurs", (string)order["Dossier"], (string)order["CodeFournisseur"]);
                JObject chantier = c.Store.Find("Chantiers", (string)order["Dossier"], (string)order["CodeChantier"]);
                return new JObject
                {
                    ["AddressTo"] = partner?["Email"],
                    ["MailObject"] = $"{order["TypeDeBonLitteral"]} {order["Code"]} - {chantier?["Description"]}",
                    ["MailBody"] = $"Bonjour,\n\nVeuillez trouver ci-joint le document {order["TypeDeBonLitteral"]} {order["Code"]} du chantier {chantier?["Description"]}.\n\nCordialement,\n{c.User["Description"]}",
                    ["FileName"] = order["Code"] + ".pdf",
                };
            });

            add("GET", route + "/DownloadEditionBonLivraison", c => new Pdf(Edition(c, Order(c))));
        }

        /// <summary>The order's printed edition: a one-page PDF.</summary>
        static byte[] Edition(Call c, JObject order)
        {
            var fr = CultureInfo.GetCultureInfo("fr-FR");
            string dossier = (string)order["Dossier"];
            JObject partner = c.Store.Find(FromDepot((int)order["TypeDeBon"]) ? "Depots" : "Fournisseurs", dossier, (string)order["CodeFournisseur"]);
            JObject chantier = c.Store.Find("Chantiers", dossier, (string)order["CodeChantier"]);
            string symbol = (string)c.Store.Find("Dossiers", null, dossier)?["DeviseDefaut"]?["Symbole"] ?? "€";
            var text = new List<string>
            {
                $"{order["TypeDeBonLitteral"]} {order["Code"]}",
                $"Date : {ParseDate((string)order["DateBon"] ?? Format(DateTime.Today)):dd/MM/yyyy}",
                $"Chantier : {order["CodeChantier"]} - {chantier?["Description"]}",
                $"{(FromDepot((int)order["TypeDeBon"]) ? "Dépôt" : "Fournisseur")} : {order["CodeFournisseur"]} - {partner?["Description"]}",
                "",
            };
            foreach (JObject line in LinesOf(order))
                text.Add(string.Format(fr, "{0}  {1}  {2:0.##} {3} x {4:0.00} {5} = {6:0.00} {5}", line["Code"], line["Description"],
                    (double?)line["Quantite"] ?? 0, line["Unite"]?["Code"], (double?)line["PrixU"] ?? 0, symbol, ((double?)line["Quantite"] ?? 0) * ((double?)line["PrixU"] ?? 0)));
            text.Add("");
            text.Add(string.Format(fr, "Total : {0:0.00} {1}", (double?)order["TotalFRF"] ?? 0, symbol));
            return PdfWriter.Page(text);
        }
    }
}
