/*
 * Declares a lookup of depot keys, as WebKey values, for one dossier code with a LoadType.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.Services.Interfaces
{
    public interface IDepotDataService
    {
        Task<QueryAnswer<ObservableCollection<WebKey>>> GetDepotListKeyAsync(string codeDossier, LoadType loadType);
    }
}
