using System.Collections.Generic;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using System.Collections.ObjectModel;

namespace WelveRex.Mobile.Fensatro.Services
{
    /// <summary>
    /// Lists, adds, renames and deletes worksite documents and fetches a rendering by GUID.
    /// </summary>
    public class DocumentGedDataService : FensatroDataService, IDocumentGedDataService
    {
        public DocumentGedDataService(IRestClientService restService) : base(restService)
        {
        }

        /// <summary>
        /// Gets list of documents from server.
        /// </summary>
        /// <param name="strCodeDossier">Dossier code from which to get the data.</param>
        /// <param name="strCodeChantier">Chantier code to which the document is linked</param>
        /// <param name="loadType">Provide if local or remote data is needed.</param>
        /// <returns>Documents ged from remote host.</returns>
        public async Task<QueryAnswer<ObservableCollection<WebDocumentGed>>> GetListeDocuments(string strCodeDossier, string strCodeChantier, LoadType loadType = LoadType.UseCache)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "dossier", strCodeDossier },
                { "chantier", strCodeChantier }
            };
            return await GetNewDataAsync<ObservableCollection<WebDocumentGed>>(Constants.GetListDocumentChantier, parameters, loadType);
        }

        /// <summary>
        /// Delete document
        /// </summary>
        /// <param name="param"><see cref="DocumentDeleteParameters"/> to use to find the expected document.</param>
        /// <returns><see cref="QueryAnswer{Boolean}"/> with boolean.</returns>
        public async Task<QueryAnswer<bool>> DeleteDocument(DocumentDeleteParameters param)
        {
            // Delete parameters travel as a dictionary, while rename sends the parameter object as
            // the PUT body.
            return await DeleteDataAsync<bool>(Constants.DeleteDocument, param.ToDictionary());
        }

        /// <summary>
        /// Rename document
        /// </summary>
        /// <param name="param"><see cref="DocumentRenameParameters"/> to use to find the expected document.</param>
        /// <returns><see cref="QueryAnswer{Boolean}"/> with boolean.</returns>
        public async Task<QueryAnswer<bool>> RenameDocument(DocumentRenameParameters param)
        {
            // Rename uses PUT with the whole parameter object as its body.
            return await PutDataAsync<bool>(Constants.RenameDocument, param);
        }

        /// <summary>
        /// Get document object from GUID
        /// </summary>
        /// <param name="guid">Guid to use to find the expected document.</param>
        /// <returns><see cref="QueryAnswer{WebRenduGed}"/> with document object.</returns>
        public async Task<QueryAnswer<WebRenduGed>> GetRenduFromGuid(string guid)
        {
            // The server expects the key "guidRendu". The GUID is passed as a string and is not
            // parsed or checked here.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "guidRendu", guid }
            };
            // Renderings always come from the server.
            return await GetNewDataAsync<WebRenduGed>(Constants.GetDocumentRendu, parameters, LoadType.LoadFromServer);
        }

        /// <summary>
        /// Create document
        /// </summary>
        /// <param name="model"><see cref="AddDocumentModel"/> model to use to create a remote document.</param>
        /// <returns><see cref="QueryAnswer{AddDocumentModel}"/> with Add document model if created.</returns>
        public async Task<QueryAnswer<AddDocumentModel>> AddDocument(AddDocumentModel model)
        {
            return await PostDataAsync<AddDocumentModel>(Constants.AddDocument, model);
        }
    }
}
