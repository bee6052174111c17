/*
 * Loads, for a popup, the suppliers that match the current Dossier code, WorkSite code and
 * TypeBon, and exposes them as a bindable list. The command turns a null load type into
 * LoadFromServer and calls LoadFournisseursList. On success that method replaces ListFournisseurs;
 * otherwise it stores the exception in LastException. It returns the answer in both cases. TypeBon
 * is read when the query is built, so it must be set before loading.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Contracts;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class PopupSelectFournisseurForRapprochementViewModel : BaseViewModel
    {
        #region Members
        
        /// <summary>
        /// Starts as an empty collection so the view has a list before the first load; a successful
        /// load swaps in a new instance rather than filling this one.
        /// </summary>
        private ICollection<KeyDto> _listFournisseurs = new ObservableCollection<KeyDto>();
        private string _typeBon;
        private ICommand _refreshFournisseursCommand;
        private readonly ISupplierDataService _supplierService;
        public string CodeUtilisateur;

        #endregion

        #region Propriétés

        public ICollection<KeyDto> ListFournisseurs
        {
            get => _listFournisseurs;
            set
            {
                // Assigning the same instance raises no notification, while a different collection
                // holding the same items still notifies.
                if (Equals(_listFournisseurs, value))
                {
                    return;
                }
                _listFournisseurs = value;
                OnPropertyChanged(nameof(ListFournisseurs));
            }
        }
        
        public string TypeBon
        {
            get => _typeBon;
            set
            {
                // Ordinal comparison, so a value that differs only in letter case counts as a
                // change and notifies.
                if (string.Equals(_typeBon, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _typeBon = value;
                OnPropertyChanged(nameof(TypeBon));
            }
        }
        
        public ICommand RefreshFournisseursCommand
        {
            get
            {
                // Built once and cached by ??=. The lambda awaits the load, so the returned
                // QueryAnswer is not passed back to whoever runs the command.
                return _refreshFournisseursCommand ??= new Command<LoadType?>(async loadType => await LoadFournisseursList(loadType ?? LoadType.LoadFromServer));
            }
        }

        #endregion

        #region Constructeur

        public PopupSelectFournisseurForRapprochementViewModel(ISupplierDataService supplierService)
        {
            _supplierService = supplierService;
        }
        #endregion

        #region Methodes

        /// <summary>
        /// Permet de charger la liste des fournisseurs
        /// </summary>
        [RefreshList]
        public async Task<QueryAnswer> LoadFournisseursList(LoadType loadType)
        {
            QueryAnswer<ObservableCollection<KeyDto>> answer = await _supplierService.GetSupplierForRapprochementKeysAsync(new KeyFournisseurRapprochementParameters(GlobaleContext.Dossier.Code, GlobaleContext.WorkSite.Code, TypeBon), loadType);

            // On failure the previous list stays bound and only LastException changes.
            if (answer.Status == (ResponseStatus.Ok))
            {
                ListFournisseurs = answer.Value;
            }
            else
            {
                LastException = answer.Exception;
            }
            
            // Returning the answer lets a direct caller inspect the status that the command path
            // discards.
            return answer;
        }
        

        #endregion
    }
}
