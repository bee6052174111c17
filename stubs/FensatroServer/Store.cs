// Stands in for the web service's database: one JSON object of tables, loaded from seed.json.
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FensatroServer
{
    /// <summary>
    /// The tables of seed.json (arrays of objects named as the app's classes serialise them),
    /// held in memory. Rows with no "Dossier" belong to every dossier.
    /// </summary>
    public sealed class Store
    {
        JObject data;

        /// <summary>Reads what the server holds, under its lock.</summary>
        public T Read<T>(Func<JObject, T> read) { lock (this) return read(data); }

        /// <summary>Changes what the server holds, under its lock.</summary>
        public void Edit(Action<JObject> edit) { lock (this) edit(data); }

        internal static Store Load(string seedPath)
        {
            string text;
            if (seedPath != null)
                text = File.ReadAllText(seedPath);
            else
                using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("FensatroServer.seed.json"), Encoding.UTF8))
                    text = reader.ReadToEnd();
            var store = new Store { data = (JObject)Parse(text) };
            Seed.Expand(store);
            return store;
        }

        /// <summary>JSON as it is written: dates stay the strings they are.</summary>
        internal static JToken Parse(string text)
        {
            using var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            return JToken.Load(reader);
        }

        internal JArray Table(string name)
        {
            if (data[name] is not JArray table)
                data[name] = table = new JArray();
            return table;
        }

        internal JToken this[string name] => data[name];

        internal IEnumerable<JObject> Rows(string table, string dossier) =>
            Table(table).OfType<JObject>().Where(r => dossier == null || r["Dossier"] == null || Same(r["Dossier"], dossier));

        internal JObject Find(string table, string dossier, string code) =>
            code == null ? null : Rows(table, dossier).FirstOrDefault(r => Same(r["Code"] ?? r["Clef"]?["Code"], code));

        internal JObject Get(string table, string dossier, string code, string what) =>
            Find(table, dossier, code) ?? throw new ApiError(404, $"{what} {code} introuvable.");

        internal static bool Same(JToken token, string text) =>
            token != null && token.Type != JTokenType.Null && string.Equals((string)token, text, StringComparison.OrdinalIgnoreCase);

        internal static JObject Key(JObject row) => new JObject { ["Code"] = row["Code"], ["Description"] = row["Description"] };

        internal static JObject Without(JObject row, params string[] names)
        {
            var copy = (JObject)row.DeepClone();
            foreach (string name in names)
                copy.Remove(name);
            return copy;
        }

        internal static string NewGuid() => Guid.NewGuid().ToString();

        /// <summary>PREFIX-0001, one more than the highest number already used with that prefix.</summary>
        internal static string NextCode(IEnumerable<JToken> codes, string prefix)
        {
            int max = codes.Select(c => (string)c).Where(c => c != null && c.StartsWith(prefix + "-"))
                .Select(c => int.TryParse(c.Substring(prefix.Length + 1), out int n) ? n : 0).DefaultIfEmpty(0).Max();
            return $"{prefix}-{max + 1:0000}";
        }

        /// <summary>
        /// A date as the app sends it: MM/dd/yyyy (its query dates, whatever the separator),
        /// yyyy/MM/dd, or ISO text; the wall-clock date and time of the sender.
        /// </summary>
        internal static DateTime ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new ApiError(400, "Date manquante.");
            var match = Regex.Match(text.Trim(), @"^(\d{1,4})\D(\d{1,2})\D(\d{1,4})");
            if (match.Success && !text.Contains('T'))
            {
                int a = int.Parse(match.Groups[1].Value), b = int.Parse(match.Groups[2].Value), c = int.Parse(match.Groups[3].Value);
                try { return match.Groups[1].Value.Length == 4 ? new DateTime(a, b, c) : new DateTime(c, a, b); }
                catch (ArgumentOutOfRangeException) { }
            }
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var date))
                return date.DateTime;
            throw new ApiError(400, "Date illisible : " + text);
        }

        /// <summary>A date written as Newtonsoft writes an unspecified DateTime.</summary>
        internal static string Format(DateTime date) => date.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

        internal static DateTime Monday(DateTime date) => date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
    }
}
