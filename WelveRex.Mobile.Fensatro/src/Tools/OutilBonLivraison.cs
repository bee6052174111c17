using System.Collections.Generic;
using System.Linq;
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.Tools
{
    /// <summary>
    /// The kinds of expense documents and transport states, between their numbers, their full names
    /// and their short names.
    /// </summary>
    public static class OutilBonLivraison
    {
        /// <summary>
        /// Full name of each kind, in the order they are offered, with its number; 2 and 3 are the
        /// stock kinds taken from a depot.
        /// </summary>
        public static Dictionary<string, int> DicTypeValueDeliveryOrder { get; } = new Dictionary<string, int>
        {
            { "Bon de livraison", 0 },
            { "Bon de commande", 1 },
            { "Sortie de stock", 2 },
            { "Réservation stock", 3 },
            { "Facture d'achat", 5 },
            { "Demande d'achat", 6 },
            { "Demande de prix", 7 }
        };

        private static readonly Dictionary<string, string> ShortNames = new Dictionary<string, string>
        {
            { "Bon de livraison", "BL" },
            { "Bon de commande", "BC" },
            { "Sortie de stock", "SS" },
            { "Réservation stock", "RS" },
            { "Facture d'achat", "FA" },
            { "Demande d'achat", "DA" },
            { "Demande de prix", "DP" }
        };

        /// <summary>
        /// The full name of a kind; empty for no kind (-1) or an unknown one.
        /// </summary>
        public static string TypeNumeriqueVersTypeChaineComplet(int type)
        {
            return DicTypeValueDeliveryOrder.FirstOrDefault(pair => pair.Value == type).Key ?? string.Empty;
        }

        /// <summary>
        /// The number of a kind given by its full name; -1 for none.
        /// </summary>
        public static int TypeChaineVersTypeNumerique(string type)
        {
            return type != null && DicTypeValueDeliveryOrder.TryGetValue(type, out int value) ? value : -1;
        }

        public static string GetChaineCourteFromChaineLongue(string type)
        {
            return type != null && ShortNames.TryGetValue(type, out string shortName) ? shortName : string.Empty;
        }

        /// <summary>
        /// The dossier's transport states, read from its "number=name;..." list.
        /// </summary>
        public static Dictionary<string, int> GetDicStatutTransportValueDeliveryOrder()
        {
            return ParseComboIntString(GlobaleContext.Dossier?.ComboIntStringStatutTransport);
        }

        public static string StatutTransportNumeriqueVersTypeChaineComplet(int statut)
        {
            return GetDicStatutTransportValueDeliveryOrder().FirstOrDefault(pair => pair.Value == statut).Key ?? string.Empty;
        }

        /// <summary>
        /// The dossier's document states, read from its "number=name;..." list.
        /// </summary>
        public static Dictionary<string, int> GetDicEtatValueDeliveryOrder()
        {
            return ParseComboIntString(GlobaleContext.Dossier?.ComboIntStringEtatBonLivraison);
        }

        private static Dictionary<string, int> ParseComboIntString(string combo)
        {
            var result = new Dictionary<string, int>();
            foreach (string entry in (combo ?? string.Empty).Split(';'))
            {
                string[] parts = entry.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && int.TryParse(parts[0], out int value))
                    result[parts[1]] = value;
            }
            return result;
        }
    }
}
