/*
 * Lists the employee keys of one labour nature and holds those chosen in a multi-selection list.
 * NatureMO should be set before LoadEmployeeList, which passes it to the employee service;
 * otherwise its starting value of -1 is sent as is. LoadingEmployeeList is raised and lowered
 * around that call by hand rather than through an aspect.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// The employees of one nature to add to the week's labour lines; several can be picked.
    /// </summary>
    public class PopupSelectEmployeeViewModel : BaseViewModel
    {
        private readonly IEmployeeDataService employeeDataService;

        public PopupSelectEmployeeViewModel(IEmployeeDataService employeeDataService)
        {
            this.employeeDataService = employeeDataService;
        }

        private ObservableCollection<KeyDto> _listEmployeeKeys = new ObservableCollection<KeyDto>();
        public ObservableCollection<KeyDto> ListEmployeeKeys
        {
            get => _listEmployeeKeys;
            set => SetProperty(ref _listEmployeeKeys, value);
        }

        /// <summary>
        /// Holds items typed as object, so any reader must cast each one back to KeyDto.
        /// </summary>
        private ObservableCollection<object> _listSelectedEmployeeKeys = new ObservableCollection<object>();
        public ObservableCollection<object> ListSelectedEmployeeKeys
        {
            get => _listSelectedEmployeeKeys;
            set => SetProperty(ref _listSelectedEmployeeKeys, value);
        }

        private bool _loadingEmployeeList;
        public bool LoadingEmployeeList
        {
            get => _loadingEmployeeList;
            set => SetProperty(ref _loadingEmployeeList, value);
        }

        private int _natureMO = -1;
        public int NatureMO
        {
            get => _natureMO;
            set => SetProperty(ref _natureMO, value);
        }

        /// <summary>
        /// LoadingEmployeeList returns to false only after the answer is handled. If the call
        /// throws, it is left true. On a refused answer the old list remains and LastException is
        /// set.
        /// </summary>
        public async Task LoadEmployeeList(LoadType loadType)
        {
            LoadingEmployeeList = true;
            var answer = await employeeDataService.GetKeysByNatureAsync(new KeySalarieNatureParameters(NatureMO), loadType);
            if (answer.Status == ResponseStatus.Ok)
                ListEmployeeKeys = answer.Value;
            else
                LastException = answer.Exception;
            LoadingEmployeeList = false;
        }

        /// <summary>
        /// Flips IsSearchVisible in the base class and completes at once.
        /// </summary>
        public Task OpenCloseSearch() => ToggleSearchBar();
    }
}
