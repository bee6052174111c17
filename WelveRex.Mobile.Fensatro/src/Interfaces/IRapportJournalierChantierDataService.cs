/*
 * Declares read, update and create for RapportJournalierChantierDto. Each has its own parameter
 * type and each returns the DTO inside a QueryAnswer. Only the read takes an Enum.LoadType.
 */
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IRapportJournalierChantierDataService
    {
        Task<QueryAnswer<RapportJournalierChantierDto>> GetAsync(RapportJournalierChantierParameters param, Enum.LoadType loadType);

        Task<QueryAnswer<RapportJournalierChantierDto>> UpdateAsync(RapportJournalierChantierUpdateParameters param);

        Task<QueryAnswer<RapportJournalierChantierDto>> CreateAsync(RapportJournalierChantierCreateParameters param);
    }
}
