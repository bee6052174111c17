// Stands in for the web service's document management (GED): a worksite's documents and their content.
using Newtonsoft.Json.Linq;
using static FensatroServer.Store;

namespace FensatroServer
{
    static partial class Routes
    {
        /// <summary>WebDocumentGed: the stored document less its content.</summary>
        static JObject Document(JObject row) => new JObject
        {
            ["Clef"] = new JObject { ["Dossier"] = row["Dossier"], ["Code"] = row["Code"], ["Description"] = row["Nom"] },
            ["guid"] = row["guid"],
            ["Description"] = row["Nom"],
            ["Nom"] = row["Nom"],
            ["RenduGUID"] = row["RenduGUID"],
            ["Extension"] = row["Extension"],
            ["Classification"] = row["Classification"],
            ["CodeCreateur"] = row["CodeCreateur"],
            ["DateDerniereModification"] = row["DateDerniereModification"],
        };

        static JObject StoredDocument(Call c, string guid) =>
            c.Store.Rows("Documents", c.TokenDossier).FirstOrDefault(d => Same(d["guid"], guid)) ?? throw new ApiError(404, $"Document {guid} introuvable.");

        static void Ged(Adder add)
        {
            string route = M + "/Document";
            add("GET", route + "/GetListByChantier", c =>
            {
                string chantier = (string)Chantier(c, c.Q("chantier"))["Code"];
                return Arr(c.Store.Rows("Documents", c.Dossier()).Where(d => Same(d["CodeChantier"], chantier))
                    .OrderBy(d => (string)d["Classification"]).ThenBy(d => (string)d["Nom"]).Select(Document));
            });

            add("GET", route + "/GetRenduFromGuid", c =>
            {
                JObject row = c.Store.Rows("Documents", c.TokenDossier).FirstOrDefault(d => Same(d["RenduGUID"], c.Need("guidRendu")))
                    ?? throw new ApiError(404, $"Document {c.Q("guidRendu")} introuvable.");
                return new JObject { ["DocumentBrut"] = row["Contenu"] };
            });

            // The file as sent (its name gives Nom and Extension), filed under Photos or Documents.
            add("POST", route + "/AddDocument", c =>
            {
                string dossier = c.Dossier(c.BodyText("strCodeDossier"));
                string chantier = (string)Chantier(c, c.BodyText("strCodeChantier"))["Code"];
                string file = Path.GetFileName(c.BodyText("strFileName") ?? "");
                if (file.Length == 0 || c.B("fileData") == null || c.B("fileData").Type == JTokenType.Null)
                    throw new ApiError(400, "Le nom et le contenu du document sont obligatoires.");
                string extension = Path.GetExtension(file).ToLowerInvariant();
                c.Store.Table("Documents").Add(new JObject
                {
                    ["Dossier"] = dossier, ["CodeChantier"] = chantier,
                    ["Code"] = NextCode(c.Store.Rows("Documents", dossier).Select(d => d["Code"]), "DOC"),
                    ["guid"] = NewGuid(), ["RenduGUID"] = NewGuid(),
                    ["Nom"] = Path.GetFileNameWithoutExtension(file), ["Extension"] = extension,
                    ["Classification"] = new[] { ".jpg", ".jpeg", ".png", ".heic" }.Contains(extension) ? "Photos" : "Documents",
                    ["CodeCreateur"] = new JObject { ["Dossier"] = dossier, ["Code"] = c.User["Code"], ["Description"] = c.User["Description"] },
                    ["DateDerniereModification"] = Format(DateTime.Now),
                    ["Contenu"] = Convert.ToBase64String(Convert.FromBase64String((string)c.B("fileData"))),
                });
                return c.Body;
            });

            add("PUT", route + "/RenameDocument", c =>
            {
                JObject row = StoredDocument(c, c.BodyText("Guid"));
                string name = c.BodyText("Name")?.Trim();
                if (string.IsNullOrEmpty(name))
                    throw new ApiError(400, "Le nouveau nom est vide.");
                row["Nom"] = name;
                row["DateDerniereModification"] = Format(DateTime.Now);
                return true;
            });

            add("DELETE", route + "/DeleteDocument", c =>
            {
                StoredDocument(c, c.Need("Guid")).Remove();
                return true;
            });
        }
    }
}
