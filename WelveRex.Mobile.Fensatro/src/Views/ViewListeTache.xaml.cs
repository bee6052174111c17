/*
 * Shows the task list of one entry line in a popup, lets the user remove tasks from it, and hands
 * the resulting list to whoever awaits PopupClosedTask. The view model comes from the service
 * provider and is used as the binding context; search and task selection are passed to it.
 */
using System;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewListeTache : AwaitableRgPopup
    {
        private readonly TaskCompletionSource<System.Collections.Generic.IList<WebLigneSaisie>> _taskCompletionSource = new TaskCompletionSource<System.Collections.Generic.IList<WebLigneSaisie>>();
        public Task<System.Collections.Generic.IList<WebLigneSaisie>> PopupClosedTask => _taskCompletionSource.Task;

        private readonly ListeTacheViewModel viewModel;
        private AwaitableRgPopup SelectTaskList;
        private SearchBar searchBox;

        public ViewListeTache()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chains to the parameterless constructor so the XAML is loaded before the binding context
        /// is set.
        /// </summary>
        public ViewListeTache(WebLigneSaisie LigneToUse) : this()
        {
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<ListeTacheViewModel>();
            viewModel.LibelleMOML = "Liste de tâches " + LigneToUse.Description;
            viewModel.LigneSaisie = LigneToUse;
        }

        protected override void OnDisappearing()
        {
            // With no view model or no list, Result is null and PopupClosedTask is never
            // completed.
            var Result = (BindingContext as ListeTacheViewModel)?.LigneSaisie?.ListeLigne;
            if (Result != null)
            {
                _taskCompletionSource.SetResult(Result);
            }
            base.OnDisappearing();
        }

        async void DeleteItem(object sender, EventArgs e)
        {
            if ((sender as SwipeItem).BindingContext is WebLigneSaisie item)
            {
                // Removes only after the user confirms, editing the same list that is later
                // returned through PopupClosedTask.
                if (await Application.Current.MainPage.DisplayAlert("Suppression", $"Etes-vous sûr(e) de vouloir supprimer cette tâche?", "Oui", "Non"))
                {
                    ((BindingContext as ListeTacheViewModel)?.LigneSaisie?.ListeLigne)?.Remove(item);
                }
            }

        }

        async void OpenSearchBox(object sender, EventArgs e)
        {
            await (BindingContext as ListeTacheViewModel)?.ToggleSearchBar();
        }

        async void OpenTaskSelect(object sender, EventArgs e)
        {
            // Opening the task selection is left entirely to the view model.
            await (BindingContext as ListeTacheViewModel)?.OpenSelectTache();
        }
    }
}
