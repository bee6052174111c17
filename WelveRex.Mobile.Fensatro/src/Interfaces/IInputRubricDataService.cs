/*
 * Declares one RubriqueDto list lookup, overloaded on the parameter type:
 * RubriqueSalarieParameters or RubriqueMaterielParameters. The compiler picks the overload from
 * the static type of param, so a bare null argument is ambiguous and will not compile.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IInputRubricDataService
    {
        Task<QueryAnswer<ObservableCollection<RubriqueDto>>> GetRubricListAsync(RubriqueSalarieParameters param, Enum.LoadType loadType);

        Task<QueryAnswer<ObservableCollection<RubriqueDto>>> GetRubricListAsync(RubriqueMaterielParameters param, Enum.LoadType loadType);
    }
}
