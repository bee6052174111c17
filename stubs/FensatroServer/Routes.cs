// Stands in for the web service's controllers: the route table, then the token, user, dossier and version routes.
using Newtonsoft.Json.Linq;
using static FensatroServer.Store;

namespace FensatroServer
{
    /// <summary>
    /// Each route is "VERB /path" under /api/FensatroWebService, as Services/Constants.cs builds
    /// it; "/TIAMPMOBILE" is the mobile prefix. Query keys and body members are matched without
    /// regard to case.
    /// </summary>
    static partial class Routes
    {
        const string M = "/TIAMPMOBILE";

        internal static Dictionary<string, (Handler handler, bool open)> All()
        {
            var table = new Dictionary<string, (Handler, bool)>(StringComparer.OrdinalIgnoreCase);
            void Add(string verb, string path, Handler handler, bool open = false) => table[verb + " " + path] = (handler, open);
            Account(Add);
            Site(Add);
            Pointage(Add, Labour);
            Pointage(Add, Equipment);
            Purchase(Add);
            Orders(Add);
            Ged(Add);
            return table;
        }

        delegate void Adder(string verb, string path, Handler handler, bool open = false);

        static JArray Arr(IEnumerable<JToken> items) => new JArray(items);

        static bool Flag(string text) => bool.TryParse(text, out bool value) && value;

        static readonly JObject Refused = new JObject { ["Token"] = null, ["Error"] = "Mauvais identifiant ou mot de passe" };

        static void Account(Adder add)
        {
            // Log in: the user's password (in the body, never in the address) and a dossier he may
            // open; else an AuthResponse with Error.
            add("POST", "/Token", c =>
            {
                JObject user = c.Store.Find("Utilisateurs", null, c.Q("userName") ?? c.BodyText("userName"));
                JObject dossier = c.Store.Find("Dossiers", null, c.Q("codeDossier") ?? c.BodyText("codeDossier"));
                if (user == null || dossier == null || (string)user["MotDePasse"] != c.BodyText("password")
                    || !(user["Dossiers"] ?? new JArray()).Any(d => Same(d, (string)dossier["Code"])))
                    return new Plain(Refused);
                return new Plain(new JObject { ["Token"] = c.Tokens.Issue((string)user["Code"], (string)dossier["Code"]), ["Error"] = null });
            }, open: true);

            // A token of ours, expired or not (but not logged out), gets a new one for the same user and dossier.
            add("POST", "/Token/Regenerate", c =>
            {
                var claims = c.Tokens.Validate(c.Q("token") ?? Bearer(c), checkLifetime: false);
                if (claims == null || c.Store.Find("Utilisateurs", null, claims.User) == null)
                    throw new ApiError(401, "Jeton invalide : reconnectez-vous.");
                return new Plain(new JObject { ["Token"] = c.Tokens.Issue(claims.User, claims.Dossier), ["Error"] = null });
            }, open: true);

            add("POST", "/Token/Logout", c =>
            {
                var claims = c.Tokens.Validate(Bearer(c), checkLifetime: false) ?? throw new ApiError(401, "Jeton invalide.");
                c.Tokens.Revoke(claims);
                return true;
            }, open: true);

            add("GET", M + "/version", c => c.Store["Version"], open: true);

            add("GET", "/Utilisateur/GetByCode", c =>
                Without(c.Store.Get("Utilisateurs", null, c.Need("Code"), "Utilisateur"), "MotDePasse", "Dossiers"), open: true);

            add("GET", "/Utilisateur/GetKeys", c => Arr(c.Store.Rows("Utilisateurs", null).Select(Key)), open: true);

            // The dossiers a user may open (all of them when no user is given).
            add("GET", "/Dossier/GetKeys", c =>
            {
                string code = c.Q("CodeUtilisateur");
                JToken allowed = code == null ? null : c.Store.Get("Utilisateurs", null, code, "Utilisateur")["Dossiers"] ?? new JArray();
                return Arr(c.Store.Rows("Dossiers", null).Where(d => allowed == null || allowed.Any(a => Same(a, (string)d["Code"]))).Select(Key));
            }, open: true);

            add("GET", "/Dossier/GetByCode", c => c.Store.Get("Dossiers", null, c.Need("Code"), "Dossier"));
        }

        static string Bearer(Call c)
        {
            string header = c.Request.Headers.Authorization.FirstOrDefault();
            return header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
        }
    }
}
