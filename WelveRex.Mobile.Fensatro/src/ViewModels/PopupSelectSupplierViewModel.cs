/*
 * Loads the supplier keys for the current dossier through the supplier data service and exposes
 * them for binding. LoadCommand forwards to LoadFournisseurs and uses a server load when the
 * command parameter is null. On success the answer's value replaces SupplierList and raises change
 * notification. On failure the exception goes to LastException and the previous list stays in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
	/// <summary>
	/// Page containing the stuffs to select a supplier
	/// </summary>
	public class PopupSelectSupplierViewModel : BaseViewModel
	{
		#region Private Fields

		private readonly ISupplierDataService _supplierDataService;
		private IList<KeyDto> _supplierList;

		#endregion Private Fields

		#region Public Properties

		/// <summary>
		/// A new Command is built on every read of this property. A null parameter becomes
		/// LoadType.LoadFromServer.
		/// </summary>
		public ICommand LoadCommand => new Command<LoadType?>(async loadType =>
		{
			await LoadFournisseurs(loadType ?? LoadType.LoadFromServer);
		});

		/// <summary>
		/// Get the liste of supplier available for the selected dossier
		/// </summary>
		public IList<KeyDto> SupplierList
		{
			get => _supplierList;
			set
			{
				// Assigning the list already held raises no PropertyChanged, so bound views are
				// not refreshed for it.
				if (Equals(_supplierList, value))
				{
					return;
				}

				_supplierList = value;
				OnPropertyChanged(nameof(SupplierList));
			}
		}

		#endregion Public Properties

		#region Public Constructors

		/// <summary>
		/// ctor
		/// </summary>
		public PopupSelectSupplierViewModel(ISupplierDataService supplierDataService)
		{
			_supplierDataService = supplierDataService;
		}

		#endregion Public Constructors

		#region Public Methods

		/// <summary>
		/// Reload the supplier liste for the selected dossier
		/// </summary>
		/// <returns></returns>
		[RefreshList]
		public async Task<QueryAnswer> LoadFournisseurs(LoadType loadType)
		{
			// The query is keyed on the dossier code held in GlobaleContext, so a dossier must be
			// selected before loading.
			KeyFournisseurParameters parameter = new KeyFournisseurParameters(GlobaleContext.Dossier.Code);
			QueryAnswer<ObservableCollection<KeyDto>> resultat = await _supplierDataService.GetSupplierKeysAsync(parameter, loadType);
			if (resultat.Status == ResponseStatus.Ok)
			{
				SupplierList = resultat.Value;
			}
			else
			{
				LastException = resultat.Exception;
			}

			// The answer is returned whatever its status, so callers can check Status or Exception
			// themselves.
			return resultat;
		}

		#endregion Public Methods
	}
}
