/*
 * Lists the tasks of the current worksite in a Syncfusion tree view and loads a node's child tasks
 * only when that node is expanded. LoadListeTache fetches the first level and keeps it both as the
 * unfiltered source and as the bound ListeTache. FilterListeTache rebuilds ListeTache from that
 * source by a case-insensitive match on Code. Expanding a node runs LoadTreeViewOnDemandCommand,
 * which queries children by the node's EmplacementBudget into ListeTacheChildren, then populates
 * the node on the main thread. Filtering reads the unfiltered source, so LoadListeTache must have
 * succeeded first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.TreeView.Engine;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
	/// <summary>
	/// Vue d'affichage d'une liste
	/// </summary>
	public class PopupSelectTacheViewModel : BaseViewModel
	{
		#region Private Fields

		private readonly IWorksiteDataService WorksiteDataService;

		/// <summary>
		/// Holds the last successful first-level result, so a filter can narrow ListeTache and a
		/// later filter can widen it again.
		/// </summary>
		private ObservableCollection<WebTache> unfilteredListeTache;
		private ObservableCollection<WebTache> _listeTache;
		private ICommand _loadTreeViewOnDemandCommand;
		private ObservableCollection<WebTache> _listeTacheChildren;

		#endregion Private Fields

		#region Public Properties

		public ObservableCollection<WebTache> ListeTache
		{
			get => _listeTache;
			set
			{
				if (Equals(_listeTache, value))
				{
					return;
				}

				_listeTache = value;
				OnPropertyChanged(nameof(ListeTache));
			}
		}

		public ICommand LoadTreeViewOnDemandCommand
		{
			get => _loadTreeViewOnDemandCommand;
			set
			{
				if (Equals(_loadTreeViewOnDemandCommand, value))
				{
					return;
				}

				_loadTreeViewOnDemandCommand = value;
				OnPropertyChanged(nameof(LoadTreeViewOnDemandCommand));
			}
		}

		#endregion Public Properties

		#region Private Properties

		private ObservableCollection<WebTache> ListeTacheChildren
		{
			get => _listeTacheChildren;
			set
			{
				if (Equals(_listeTacheChildren, value))
				{
					return;
				}

				_listeTacheChildren = value;
				OnPropertyChanged(nameof(ListeTacheChildren));
			}
		}

		#endregion Private Properties

		#region Public Constructors

		/// <summary>
		/// ctor with parameters
		/// </summary>
		/// <param name="newWorksiteDataService"></param>
		public PopupSelectTacheViewModel(IWorksiteDataService newWorksiteDataService)
		{
			WorksiteDataService = newWorksiteDataService;
			// The tree view passes the node to CanExecute, and only nodes whose task reports
			// HasChildrenTache may load children.
			LoadTreeViewOnDemandCommand = new Command(ExecuteOnDemandLoading, CanExecuteOnDemandLoading);
		}

		#endregion Public Constructors

		#region Private Methods

		private bool CanExecuteOnDemandLoading(object sender)
		{
			// The sender is expected to be a TreeViewNode whose Content is a WebTache.
			if (((sender as TreeViewNode).Content as WebTache).HasChildrenTache)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private async void ExecuteOnDemandLoading(object obj)
		{
			// The collection is reset first, so if the query fails the node is populated with an
			// empty collection.
			ListeTacheChildren = new ObservableCollection<WebTache>();
			TreeViewNode node = obj as TreeViewNode;
			// A node that already has child nodes from an earlier expansion is expanded again
			// without a new query.
			if (node.ChildNodes.Count > 0)
			{
				node.IsExpanded = true;
				return;
			}

			// The expander animation runs while the query is pending and is turned off once the
			// children are populated.
			node.ShowExpanderAnimation = true;

			WebTache tache = node.Content as WebTache;

			await GetListeTacheChildren(tache);
			// Kept for this node: another node expanded meanwhile replaces ListeTacheChildren.
			var children = ListeTacheChildren;


				// PopulateChildNodes and the expansion flags change the tree view, so they are
				// dispatched to the UI thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					node.PopulateChildNodes(children);
					// The node is only expanded when children came back, but HasChildNodes is set
					// in every case. For example, a failed query yields zero children, leaving the
					// node collapsed and marked as having child nodes.
					if (children.Count() > 0)
					{
						node.IsExpanded = true;
					}
					node.ShowExpanderAnimation = false;
					node.HasChildNodes = true;
				});

			
		}

		#endregion Private Methods

		#region Public Methods

		/// <summary>
		/// Get the liste of tache available for the selected worksite
		/// </summary>
		/// <returns></returns>
		[LoadingIndicator("Récupération des tâches")]
		public async Task LoadListeTache(LoadType loadType)
		{
			TacheEmplacementBudgetParameters parameter = new TacheEmplacementBudgetParameters(GlobaleContext.WorkSite.Code, string.Empty);
			QueryAnswer<ObservableCollection<WebTache>> resultat = await WorksiteDataService.GetTacheAsync(parameter, loadType);
			if (resultat.Status == ResponseStatus.Ok)
			{
				// ListeTache shares this same instance until a filter assigns a new collection.
				unfilteredListeTache = resultat.Value;
				ListeTache = unfilteredListeTache;
			}
			else
			{
				LastException = resultat.Exception;
			}
		}

		[LoadingIndicator("Récupération des tâches")]
		public async Task GetListeTacheChildren(WebTache tache)
		{
			TacheEmplacementBudgetParameters parameter = new TacheEmplacementBudgetParameters(GlobaleContext.WorkSite.Code, tache.EmplacementBudget);

			// Children are always fetched from the server, whatever load type the first-level list
			// used.
			QueryAnswer<ObservableCollection<WebTache>> queryResult = await WorksiteDataService.GetTacheAsync(parameter, LoadType.LoadFromServer);
			if (queryResult.Status == ResponseStatus.Ok)
			{
				ListeTacheChildren = queryResult.Value;

			}
			else
			{
				LastException = queryResult.Exception;
			}
		}

		/// <summary>
		/// This method is used to filter the liste tache
		/// </summary>
		/// <param name="filter"></param>
		/// <returns></returns>
		public async Task<ObservableCollection<WebTache>> FilterListeTache(string filter)
		{
			// A null or empty filter becomes "", and every Code contains "", so the full list
			// comes back. For example, the filter "ab" matches the codes "AB12" and "xaB".
			filter = string.IsNullOrEmpty(filter) ? string.Empty : filter;
			filter = filter.ToLowerInvariant();
			var valueReturned = unfilteredListeTache.Where(value => value.Code.ToLowerInvariant().Contains(filter)).ToList();
			// A new collection is built each time, so the property's Equals check sees a new
			// reference and raises PropertyChanged.
			ListeTache = new ObservableCollection<WebTache>(valueReturned);
			return ListeTache;
		}

		#endregion Public Methods
	}
}
