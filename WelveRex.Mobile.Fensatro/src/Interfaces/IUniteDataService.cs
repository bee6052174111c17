/*
 * Declares two unit lookups: a list of KeyDto keys, which takes a LoadType, and a single UniteDto,
 * which takes none.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IUniteDataService
    {
        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysAsync(KeyUniteParameters param, LoadType loadType);
        Task<QueryAnswer<UniteDto>> GetUniteAsync(UniteParameters param);
    }
}
