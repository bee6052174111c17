/*
 * Declares worksite reads: WebTache objects driven by TacheEmplacementBudgetParameters, worksite
 * keys as KeyDto, and one ChantierDto. The first two take a LoadType; the single read does not.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Services.Interfaces
{
    public interface IWorksiteDataService
    {
        Task<QueryAnswer<ObservableCollection<WebTache>>> GetTacheAsync(TacheEmplacementBudgetParameters parameters, Enum.LoadType loadType);

        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetWorksiteKeysAsync(KeyChantierParameters parameters, Enum.LoadType loadType);

        Task<QueryAnswer<ChantierDto>> GetWorksiteAsync(ChantierParameters param);
    }
}
