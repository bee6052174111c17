/*
 * Declares document operations: add, delete, list, rendering fetch by guid, and rename. Delete and
 * rename answer with a bool, and add returns its AddDocumentModel. Only the list, scoped by
 * dossier and chantier codes, takes a LoadType.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Services.Interfaces
{
    public interface IDocumentGedDataService
    {
        Task<QueryAnswer<AddDocumentModel>> AddDocument(AddDocumentModel model);

        Task<QueryAnswer<bool>> DeleteDocument(DocumentDeleteParameters param);

        Task<QueryAnswer<ObservableCollection<WebDocumentGed>>> GetListeDocuments(string strCodeDossier, string strCodeChantier, Enum.LoadType cacheUsage);

        Task<QueryAnswer<WebRenduGed>> GetRenduFromGuid(string guid);

        Task<QueryAnswer<bool>> RenameDocument(DocumentRenameParameters param);
    }
}
