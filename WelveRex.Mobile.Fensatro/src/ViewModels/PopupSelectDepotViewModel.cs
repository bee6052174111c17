using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
	/// <summary>
	/// Page containing the stuffs to select a depot
	/// </summary>
	public class PopupSelectDepotViewModel : BaseViewModel
	{
		private readonly IDepotDataService _depotDataService;
		private IList<WebKey> _depotList;

		/// <summary>
		/// Each read of this property builds a new command; a null parameter loads from the server.
		/// </summary>
		public ICommand LoadCommand => new Command<LoadType?>(async loadType =>
		{
			await LoadDepots(loadType ?? LoadType.LoadFromServer);
		});

		/// <summary>
		/// The depots of the selected dossier
		/// </summary>
		public IList<WebKey> DepotList
		{
			get => _depotList;
			set
			{
				if (Equals(_depotList, value))
				{
					return;
				}

				_depotList = value;
				OnPropertyChanged(nameof(DepotList));
			}
		}

		public PopupSelectDepotViewModel(IDepotDataService depotDataService)
		{
			_depotDataService = depotDataService;
		}

		/// <summary>
		/// Reload the depot list for the selected dossier; on failure the previous list is kept.
		/// </summary>
		[RefreshList]
		public async Task<QueryAnswer> LoadDepots(LoadType loadType)
		{
			QueryAnswer<ObservableCollection<WebKey>> resultat = await _depotDataService.GetDepotListKeyAsync(GlobaleContext.Dossier.Code, loadType);
			if (resultat.Status == ResponseStatus.Ok)
			{
				DepotList = resultat.Value;
			}
			else
			{
				LastException = resultat.Exception;
			}

			return resultat;
		}
	}
}
