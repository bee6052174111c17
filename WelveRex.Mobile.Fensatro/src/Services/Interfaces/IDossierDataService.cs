/*
 * Declares dossier lookups: the user's dossier keys and one DossierDto. Each is driven by its own
 * parameter object and each takes a LoadType.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Services.Interfaces
{
    public interface IDossierDataService
    {
        /// <summary>
        /// Retourne la liste des dossiers auquel a accès l'utilisateur
        /// </summary>
        Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeysByUser(KeyDossierParameters param, Enum.LoadType loadType);

        Task<QueryAnswer<DossierDto>> GetDossierAsync(DossierParameters param, Enum.LoadType loadType);
    }
}
