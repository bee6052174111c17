/*
 * Loads the key list of the current dossier's employees from the employee service and holds the
 * one picked in Salarie. LoadSalaries carries the RefreshList aspect, so RefreshingList stays true
 * until its task ends, on success or failure.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// The dossier's employees, to pick the one who receives a delivery.
    /// </summary>
    public class PopupSelectEmployeeKeyViewModel : BaseViewModel
    {
        private readonly IEmployeeDataService employeeDataService;

        public PopupSelectEmployeeKeyViewModel(IEmployeeDataService employeeDataService)
        {
            this.employeeDataService = employeeDataService;
        }

        private IEnumerable<KeyDto> _listSalarie;
        public IEnumerable<KeyDto> ListSalarie
        {
            get => _listSalarie;
            set => SetProperty(ref _listSalarie, value);
        }

        /// <summary>
        /// Has no change notification, so a view bound to it is not told when code sets it.
        /// </summary>
        public KeyDto Salarie { get; set; }

        /// <summary>
        /// A null parameter, as a pull gives, loads from the server.
        /// </summary>
        public ICommand LoadSalarieCommand => new Command<LoadType?>(async loadType => await LoadSalaries(loadType ?? LoadType.LoadFromServer));

        [RefreshList]
        public async Task LoadSalaries(LoadType loadType)
        {
            var answer = await employeeDataService.GetKeysAsync(new KeySalarieParameters(GlobaleContext.Dossier.Code), loadType);
            // On failure the previous list stays in place and only LastException changes.
            if (answer.Status == ResponseStatus.Ok)
                ListSalarie = answer.Value;
            else
                LastException = answer.Exception;
        }
    }
}
