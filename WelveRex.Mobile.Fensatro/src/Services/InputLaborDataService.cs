/*
 * Sends add, remove, update, copy and list requests for WebLigneSaisieSalarie lines to REST
 * endpoints through the inherited FensatroDataService helpers. Each write wraps the line in a
 * pointage model, and the helper chosen sets the request kind: post for add, delete for remove,
 * and put for both update and copy. The list call builds its parameter dictionary by hand from
 * loose arguments and passes the caller's LoadType through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Services.API;

namespace WelveRex.Mobile.Fensatro.Services
{
    public class InputLaborDataService : FensatroDataService, IInputLaborDataService
    {
        public InputLaborDataService(IRestClientService restService) : base(restService)
        {
        }

        public async Task<QueryAnswer<AddPointageModel<WebLigneSaisieSalarie>>> AddInputLaborLineAsync(AddPointageModel<WebLigneSaisieSalarie> item)
        {
            return await PostDataAsync(Constants.AddNewInputLaborLine, item);
        }
        public async Task<QueryAnswer<DeletePointageModel<WebLigneSaisieSalarie>>> RemoveInputLaborLineAsync(DeletePointageModel<WebLigneSaisieSalarie> model)
        {
            return await DeleteDataAsync(Constants.RemoveInputLaborLine, model);
        }
        public async Task<QueryAnswer<UpdatePointageModel<WebLigneSaisieSalarie>>> UpdateInputLaborLineAsync(UpdatePointageModel<WebLigneSaisieSalarie> item)
        {
            return await PutDataAsync(Constants.UpdateInputLaborLine, item);
        }
        /// <summary>
        /// Copy goes through PutDataAsync, the same helper as update; only the endpoint constant
        /// tells the two requests apart.
        /// </summary>
        public async Task<QueryAnswer<CopyPointageModel<WebLigneSaisieSalarie>>> CopyInputLaborLineAsync(CopyPointageModel<WebLigneSaisieSalarie> item)
        {
            return await PutDataAsync(Constants.CopyInputLaborLine, item);
        }
        public async Task<QueryAnswer<ObservableCollection<WebLigneSaisieSalarie>>> GetInputLaborLinesAsync(string szCodeDossier, DateTime date, string szCodeChantier, int nNatureMO, string uuidChefChantier, string szCodeMateriel,
            LoadType loadType)
        {
            // The date is formatted with the invariant culture as month/day/year, so a date with
            // month 3 and day 5 is always sent as 03/05 plus the four-digit year, never 05/03,
            // whatever the device culture. nNatureMO is sent as its decimal string, and null
            // string arguments go into the dictionary as null values.
            var param = new Dictionary<string, string>
                {
                    { "dossier", szCodeDossier },
                    { "CodeChantier", szCodeChantier},
                    { "Date", date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)},
                    { "TypeInterneExterne", nNatureMO.ToString() },
                    { "CodeMateriel", szCodeMateriel },
                    { "GuidChefChantier", uuidChefChantier },

                };
            return await GetNewDataAsync<ObservableCollection<WebLigneSaisieSalarie>>(Constants.GetListInputLaborLine,
            param, loadType);
        }
    }
}
