using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Services.API;

namespace WelveRex.Mobile.Fensatro.Services
{
    /// <summary>
    /// Adds, updates, deletes, copies and lists equipment time entries.
    /// </summary>
    public class InputEquipmentDataService : FensatroDataService, IInputEquipmentDataService
    {
        public InputEquipmentDataService(IRestClientService restService) : base(restService)
        {
        }

        /// <summary>
        /// Create new <see cref="WebLigneSaisieMateriel"/> on server.
        /// </summary>
        /// <param name="item">Provide <see cref="AddPointageModel{WebLigneSaisieMateriel}"/> to create input equipment line on server.</param>
        /// <returns><see cref="QueryAnswer"/> containing newly created <see cref="WebLigneSaisieMateriel"/>.</returns>
        public async Task<QueryAnswer<AddPointageModel<WebLigneSaisieMateriel>>> AddInputEquipmentLineAsync(AddPointageModel<WebLigneSaisieMateriel> item)
        {
            return await PostDataAsync<AddPointageModel<WebLigneSaisieMateriel>>(Constants.AddNewInputEquipmentLine, item);
        }

        /// <summary>
        /// Remove <see cref="WebLigneSaisieMateriel"/> entry from server.
        /// </summary>
        /// <param name="model">Provide <see cref="DeletePointageModel{WebLigneSaisieMateriel}"/> to delete entry on server.</param>
        /// <returns><see cref="QueryAnswer"/> containing if entry has been deleted.</returns>
        public async Task<QueryAnswer<DeletePointageModel<WebLigneSaisieMateriel>>> RemoveInputEquipmentLineAsync(DeletePointageModel<WebLigneSaisieMateriel> model)
        {
            // The delete sends a model rather than a dictionary, so this uses a different
            // DeleteDataAsync overload than the document and delivery note deletes.
            return await DeleteDataAsync<DeletePointageModel<WebLigneSaisieMateriel>>(Constants.RemoveInputEquipmentLine, model);
        }

        /// <summary>
        /// Update <see cref="WebLigneSaisieMateriel"/> on server.
        /// </summary>
        /// <param name="item">Provide <see cref="UpdatePointageModel{WebLigneSaisieMateriel}"/> to update input equipment line on server.</param>
        /// <returns><see cref="QueryAnswer"/> containing updated <see cref="WebLigneSaisieMateriel"/>.</returns>
        public async Task<QueryAnswer<UpdatePointageModel<WebLigneSaisieMateriel>>> UpdateInputEquipmentLineAsync(UpdatePointageModel<WebLigneSaisieMateriel> item)
        {
            return await PutDataAsync<UpdatePointageModel<WebLigneSaisieMateriel>>(Constants.UpdateInputEquipmentLine, item);
        }

        /// <summary>
        /// Copy <see cref="WebLigneSaisieMateriel"/> from a date to an other. 
        /// It runs deleting what is already there, at target date in the process.
        /// </summary>
        /// <param name="item">Provide <see cref="CopyPointageModel{WebLigneSaisieMateriel}"/> to copy input lines on server.</param>
        /// <returns><see cref="QueryAnswer"/> containing the number of copied <see cref="WebLigneSaisieMateriel"/>.</returns>
        public async Task<QueryAnswer<CopyPointageModel<WebLigneSaisieMateriel>>> CopyInputEquipmentLineAsync(CopyPointageModel<WebLigneSaisieMateriel> item)
        {
            // Copy goes through PUT, and its summary says entries already at the target date are
            // deleted, so calling it twice replaces rather than duplicates.
            return await PutDataAsync<CopyPointageModel<WebLigneSaisieMateriel>>(Constants.CopyInputEquipmentLine, item);
        }

        /// <summary>
        /// Get <see cref="WebLigneSaisieMateriel"/> from server.
        /// </summary>
        /// <param name="szCodeDossier">Id to query <see cref="WebLigneSaisieMateriel"/> from server.</param>
        /// <param name="date">Date of input lines.</param>
        /// <param name="szCodeChantier">Code of job site.</param>
        /// <param name="nNatureML">Materiel line nature.</param>
        /// <param name="uuidChefChantier"><see cref="WebKey"/> uuid for job site's foreman.</param>
        /// <param name="szCodeMateriel">Material unique code.</param>
        /// <param name="loadType">Force the request to use current remote data from server.</param>
        /// <returns><see cref="QueryAnswer"/> containing a list of <see cref="WebLigneSaisieMateriel"/>.</returns>
        public async Task<QueryAnswer<ObservableCollection<WebLigneSaisieMateriel>>> GetInputEquipmentLinesAsync(
            string szCodeDossier,
            DateTime date,
            string szCodeChantier,
            int nNatureML,
            string uuidChefChantier,
            string szCodeMateriel,
            LoadType loadType)
        {
            // Key casing is mixed ("dossier" but "CodeChantier"), and these must match what the
            // server expects exactly.
            var dict = new System.Collections.Generic.Dictionary<string, string>
            {
                { "dossier", szCodeDossier },
                { "CodeChantier", szCodeChantier },
                { "Date", date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) },
                { "TypeInterneExterne", nNatureML.ToString() },
                { "CodeMateriel", szCodeMateriel },
                { "GuidChefChantier", uuidChefChantier }
            };
            return await GetNewDataAsync<ObservableCollection<WebLigneSaisieMateriel>>(Constants.GetListInputEquipmentLine, dict, loadType);
        }
    }
}
