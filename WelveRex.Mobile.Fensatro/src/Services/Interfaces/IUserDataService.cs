/*
 * Declares a user key list, which takes no arguments at all, and a single UtilisateurDto read
 * driven by UtilisateurParameters.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Services.Interfaces
{
    public interface IUserDataService
    {
        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeys();

        Task<QueryAnswer<UtilisateurDto>> GetUserAsync(UtilisateurParameters param);
    }
}
