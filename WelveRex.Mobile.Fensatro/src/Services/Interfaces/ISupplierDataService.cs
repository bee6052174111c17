/*
 * Declares two supplier key lookups, one general and one for rapprochement. Each has its own
 * parameter type and a LoadType, and both return KeyDto collections.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Services.Interfaces
{
    public interface ISupplierDataService
    {
        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetSupplierKeysAsync(KeyFournisseurParameters param, Enum.LoadType loadType);

        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetSupplierForRapprochementKeysAsync(KeyFournisseurRapprochementParameters param, Enum.LoadType loadType);
    }
}
