/*
 * Tests the purchase-side data services against the test server after a login. They cover lookups
 * of suppliers, depots, families, units and resources, creation of a resource, and the life of a
 * delivery note matched against an order line. The delivery test takes one note through create,
 * update and delete, re-reading the order after each step to see how much of its line is matched,
 * so those steps must run in this order. The last test fetches an order's mail details and its PDF
 * edition.
 */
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
    /// <summary>The expense documents' data services against FensatroServer.</summary>
    [Collection(ServerCollection.Name)]
    public class ServerPurchaseTests
    {
        const LoadType Fresh = LoadType.LoadFromServer;

        /// <summary>
        /// Builds the parameters that name one document by code in dossier D01 and worksite CH001.
        /// Every single-document read, delete, mail and PDF call here uses them.
        /// </summary>
        static BonLivraisonParameters Order(string code) => new BonLivraisonParameters { Dossier = "D01", CodeChantier = "CH001", CodeBon = code };

        [Fact]
        public async Task SuppliersDepotsResourcesUnitsAndFamiliesAreLookedUpAndResourcesCreated()
        {
            using var app = new AppOnServer();
            await app.LoginAsync();
            var suppliers = app.Get<ISupplierDataService>();
            var resources = app.Get<IResourcesDataService>();
            var units = app.Get<IUniteDataService>();

            Assert.Equal(new[] { "F001", "F002", "F003" }, (await suppliers.GetSupplierKeysAsync(new KeyFournisseurParameters("D01"), Fresh)).Value.Select(k => k.Code));
            // The matching lookup also takes the worksite and a document type, and it returns one
            // supplier where the plain lookup returns three.
            Assert.Equal("F001", Assert.Single((await suppliers.GetSupplierForRapprochementKeysAsync(new KeyFournisseurRapprochementParameters("D01", "CH001", "BC"), Fresh)).Value).Code);
            Assert.Equal(new[] { "DEP01", "DEP02" }, (await app.Get<IDepotDataService>().GetDepotListKeyAsync("D01", Fresh)).Value.Select(k => k.Code));
            Assert.Equal(new[] { "MAT", "LOC", "FOU" }, (await app.Get<IFamilyDataService>().GetFamilyKeysAsync(new KeyFamilleParameters("D01"), Fresh)).Value.Select(k => k.Code));
            Assert.Contains("M3", (await units.GetKeysAsync(new KeyUniteParameters("D01"), Fresh)).Value.Select(k => k.Code));
            Assert.Equal(3, (await units.GetUniteAsync(new UniteParameters("D01", "M3"))).Value.Decimale);

            Assert.Equal(new[] { "CIM35", "PARP20", "BPE25" }, (await resources.GetKeysRessourcesBBaseAsync(new KeyRessourceParameters("D01"), Fresh)).Value.Select(k => k.Code));
            RessourceDto ciment = (await resources.GetRessourceBBaseAsync(new RessourceParameters("D01", "CIM35"))).Value;
            Assert.Equal((9.5, "U"), (ciment.PrixVente, ciment.Unite.Code));
            Assert.Equal(2, (await resources.GetResourcesListChantierAsync(new RessourceChantierParameters("D01", "CH001"), Fresh)).Value.Count);
            // The budget read also takes a budget location code and yields only BPE25, with
            // quantity 40.
            RessourceDto beton = Assert.Single((await resources.GetResourcesListBudgetAsync(new RessourceBudgetChantierParameters("D01", "CH001", "C$$-00010001"), Fresh)).Value);
            Assert.Equal(("BPE25", 40.0), (beton.Code, beton.Quantite));
            Assert.Equal("CIM35", Assert.Single((await resources.GetKeysRessourceDepotAsync(new KeyRessourceDepotParameters("D01", "DEP02"), Fresh)).Value).Code);
            Assert.Equal(3000, (await resources.GetRessourceDepotAsync(new RessourceDepotParameters("D01", "DEP01", "PARP20"))).Value.Quantite);

            // The resource is created with unit code J, and the reply carries that unit as a full
            // record, whose description is checked next.
            var created = await resources.CreateRessourceAsync(new RessourceCreationParameters { Dossier = "D01", Code = "ECHAF", Description = "Location échafaudage", CodeFamille = "LOC", CodeUnite = "J", PrixU = 45 });
            Assert.Equal(("ECHAF", "Jour"), (created.Value.Code, created.Value.Unite.Description));
            // The new resource must appear among the BU keys, with the PrixU it was created with
            // returned as PrixVente.
            Assert.Contains("ECHAF", (await resources.GetKeysRessourcesBUAsync(new KeyRessourceParameters("D01"), Fresh)).Value.Select(k => k.Code));
            Assert.Equal(45, (await resources.GetRessourceBUAsync(new RessourceParameters("D01", "ECHAF"))).Value.PrixVente);
        }

        [Fact]
        public async Task DeliveryOrdersAreCreatedMatchedUpdatedAndDeleted()
        {
            using var app = new AppOnServer();
            await app.LoginAsync();
            var orders = app.Get<IDeliveryOrderDataService>();
            var source = (await orders.GetDeliveryOrderByCode(Order("BC-0001"))).Value.LignesDetail;
            Assert.Equal((20.0, false), (source[0].QuantiteRapprochee, source[0].IsTotalementRapprochee)); // matched by BL-0001
            LigneBLDto ordered = source[1];
            var delivery = new BonLivraisonDto { CodeChantier = "CH001", CodeFournisseur = "F001" };
            // GuidLigneARapprocher links the note line to the order line by its Guid. Code,
            // description and unit are copied from that line so both describe the same item.
            delivery.LignesDetail.Add(new LigneBLDto { Code = ordered.Code, Description = ordered.Description, PrixU = 1.35, Quantite = 600, Unite = ordered.Unite, GuidLigneARapprocher = ordered.Guid });
            // Re-reads the order on each call so every check sees the server's current matched
            // quantity; each assertion calls it twice and so makes two reads.
            async Task<LigneBLDto> Ordered() => (await orders.GetDeliveryOrderByCode(Order("BC-0001"))).Value.LignesDetail[1];

            var created = await orders.CreateDeliveryOrderAsync(new BonLivraisonCreateModel { BonLivraison = delivery, Parameters = new BonLivraisonCreationParameters("D01", 0) });
            BonLivraisonDto bl = created.Value.BonLivraison;
            // 600 × 1.35 = 810 gives the expected total, and the new note is numbered BL-0002,
            // after the existing BL-0001.
            Assert.Equal(("BL-0002", "Bon de livraison", 810.0), (bl.Code, bl.TypeDeBonLitteral, bl.TotalFRF));
            // Matching 600 against the order line is expected to mark it fully matched.
            Assert.Equal((600.0, true), ((await Ordered()).QuantiteRapprochee, (await Ordered()).IsTotalementRapprochee));
            var headers = await orders.GetDeliveryOrderListEnteteAsync(new BonLivraisonParameters { Dossier = "D01", CodeChantier = "CH001" }, Fresh);
            // No header counts as fully matched, because BC-0001's first line is still only partly
            // matched (20), even though its second line now is.
            Assert.Equal(new[] { ("BC-0001", false), ("BL-0001", false), ("BL-0002", false) }, headers.Value.Select(h => (h.Code, h.IsTotalementRapproche)));
            // Filtering by supplier F001, type 1 and matching state leaves only BC-0001 of the
            // three headers.
            var toMatch = await orders.GetDeliveryOrderListAsync(new BonLivraisonParameters { Dossier = "D01", CodeChantier = "CH001", CodeFournisseur = "F001", TypeBon = 1, IsFilterByRapprochement = true }, Fresh);
            Assert.Equal("BC-0001", Assert.Single(toMatch.Value).Code);

            // Lowering the note line to 500 must flow through to the order line, which then shows
            // 500 matched and is no longer fully matched. The new total is 500 × 1.35 = 675.
            bl.LignesDetail[0].Quantite = 500;
            bl.CodeExterne = "BL-9001";
            var updated = await orders.UpdateDeliveryOrderAsync(new BonLivraisonUpdateModel { BonLivraison = bl });
            Assert.Equal(("BL-9001", 675.0), (updated.Value.BonLivraison.CodeExterne, updated.Value.BonLivraison.TotalFRF));
            Assert.Equal((500.0, false), ((await Ordered()).QuantiteRapprochee, (await Ordered()).IsTotalementRapprochee));

            // Deleting the note frees its matched quantity and brings the order line back to 0,
            // and a later read of the note fails with the server's not-found message.
            Assert.Equal(ResponseStatus.Ok, (await orders.DeleteBonLivraisonAsync(Order("BL-0002"))).Status);
            Assert.Equal("Bon BL-0002 introuvable.", (await orders.GetDeliveryOrderByCode(Order("BL-0002"))).Exception.Message);
            Assert.Equal(0, (await Ordered()).QuantiteRapprochee);
        }

        [Fact]
        public async Task AnOrderIsMailedWithItsPdfEdition()
        {
            using var app = new AppOnServer();
            await app.LoginAsync();
            var orders = app.Get<IDeliveryOrderDataService>();

            InfosMailEditionDto mail = (await orders.GetInfosMailEditionBonLivraison(Order("BC-0001"))).Value;
            byte[] pdf = (await orders.DownloadEditionBonLivraisonAsync(Order("BC-0001"))).Value;

            Assert.Equal(("commandes@materiaux-lyonnais.fr", "BC-0001.pdf"), (mail.AddressTo, mail.FileName));
            Assert.StartsWith("Bon de commande BC-0001", mail.MailObject);
            // Latin1 maps each byte to one character, so the raw PDF bytes can be searched as
            // text. The parenthesised title is how a PDF literal string appears in the content.
            string text = Encoding.Latin1.GetString(pdf);
            Assert.StartsWith("%PDF-1.4", text);
            Assert.Contains("(Bon de commande BC-0001)", text);
            // The total is printed with a comma as the decimal separator.
            Assert.Contains("Total : 1285,00", text);
        }
    }
}
