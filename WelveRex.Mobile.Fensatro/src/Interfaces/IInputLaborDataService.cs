/*
 * Declares the same five asynchronous operations as the equipment service (add, list, remove,
 * update and copy) for WebLigneSaisieSalarie lines. Every write wraps the line in a generic
 * Pointage model and returns a QueryAnswer of that same model type, so calling code uses the same
 * generic wrappers for both services.
 */
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Models;
using System.Collections.ObjectModel;
using WelveRex.Mobile.Fensatro.Models.DTO;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IInputLaborDataService
    {
        Task<QueryAnswer<AddPointageModel<WebLigneSaisieSalarie>>> AddInputLaborLineAsync(AddPointageModel<WebLigneSaisieSalarie> item);
        /// <summary>
        /// The filter list matches the equipment lookup except that the nature argument is
        /// nNatureMO, and it still carries a szCodeMateriel argument.
        /// </summary>
        Task<QueryAnswer<ObservableCollection<WebLigneSaisieSalarie>>> GetInputLaborLinesAsync(string szCodeDossier, System.DateTime date, string szCodeChantier, int nNatureMO, string uuidChefChantier, string szCodeMateriel, Enum.LoadType loadType);
        Task<QueryAnswer<DeletePointageModel<WebLigneSaisieSalarie>>> RemoveInputLaborLineAsync(DeletePointageModel<WebLigneSaisieSalarie> model);
        Task<QueryAnswer<UpdatePointageModel<WebLigneSaisieSalarie>>> UpdateInputLaborLineAsync(UpdatePointageModel<WebLigneSaisieSalarie> item);
        Task<QueryAnswer<CopyPointageModel<WebLigneSaisieSalarie>>> CopyInputLaborLineAsync(CopyPointageModel<WebLigneSaisieSalarie> item);
    }
}
