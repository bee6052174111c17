/*
 * Declares the asynchronous operations on WebLigneSaisieMateriel lines: add, list, remove, update
 * and copy. Each write takes a generic Pointage wrapper around the line type. It returns a
 * QueryAnswer of that same wrapper type, so the caller reads the outcome from the answer.
 */
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Models;
using System.Collections.ObjectModel;
using WelveRex.Mobile.Fensatro.Models.DTO;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IInputEquipmentDataService
    {
        Task<QueryAnswer<AddPointageModel<WebLigneSaisieMateriel>>> AddInputEquipmentLineAsync(AddPointageModel<WebLigneSaisieMateriel> item);
        /// <summary>
        /// Returns the matching lines as an ObservableCollection inside the answer. loadType is an
        /// Enum.LoadType, the same type the list lookups of the other data services take.
        /// </summary>
        Task<QueryAnswer<ObservableCollection<WebLigneSaisieMateriel>>> GetInputEquipmentLinesAsync(string szCodeDossier, System.DateTime date, string szCodeChantier, int nNatureML, string uuidChefChantier, string szCodeMateriel, Enum.LoadType loadType);
        Task<QueryAnswer<DeletePointageModel<WebLigneSaisieMateriel>>> RemoveInputEquipmentLineAsync(DeletePointageModel<WebLigneSaisieMateriel> model);
        Task<QueryAnswer<UpdatePointageModel<WebLigneSaisieMateriel>>> UpdateInputEquipmentLineAsync(UpdatePointageModel<WebLigneSaisieMateriel> item);
        Task<QueryAnswer<CopyPointageModel<WebLigneSaisieMateriel>>> CopyInputEquipmentLineAsync(CopyPointageModel<WebLigneSaisieMateriel> item);
    }
}
