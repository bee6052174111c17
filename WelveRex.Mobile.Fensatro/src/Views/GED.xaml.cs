/*
 * Displays documents in a Syncfusion list grouped by classification and hands every user gesture
 * to GEDViewModel, which opens, renames, uploads, deletes and reloads them. The constructor
 * resolves the view model, makes it the binding context and subscribes the handlers. LoadTab then
 * fills the list from cache in the background, while pull-to-refresh reloads from the server.
 */
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GroupDescriptor = Syncfusion.DataSource.GroupDescriptor;
using SortDescriptor = Syncfusion.DataSource.SortDescriptor;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SwipeEndedEventArgs = Syncfusion.ListView.XForms.SwipeEndedEventArgs;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GED : FensatroContentView
    {
        /// <summary>
        /// Resolved once in the constructor and used by every handler below.
        /// </summary>
        private readonly GEDViewModel viewModel;

        public GED()
        {
            InitializeComponent();
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<GEDViewModel>();
            lvListDocumentChantier.ItemTapped += OnDocumentTapped;
            lvListDocumentChantier.ItemHolding += OnDocumentLongPress;
            btnTakePicture.Pressed += OnTakePicture;
            btnSelectMedia.Pressed += OnSelectMedia;
            refreshViewDocument.Refreshing += RefreshDocumentList;
            
            // Items that are not WebDocumentGed, or have no classification, all share one group
            // with an empty key.
            lvListDocumentChantier.DataSource.GroupDescriptors.Add(new GroupDescriptor()
                {PropertyName = "Classification", KeySelector = obj =>
                {
                    var item = obj as WebDocumentGed;

                    return item != null && !string.IsNullOrEmpty(item.Classification) ? item.Classification : string.Empty;
                }});
        }

        public override void LoadTab()
        {
            // Started on a thread-pool task and not awaited, so tab loading is not blocked and
            // errors from RefreshList are not observed here; the null check skips the refresh when
            // no view model was resolved.
            _ = Task.Run(() => viewModel?.RefreshList(LoadType.UseCache));
            base.LoadTab();
        }

        private async void OnDocumentTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on anything that is not a WebDocumentGed are ignored.
            if (e.ItemData is WebDocumentGed item)
            {
                await viewModel.OpenDocument(item);
            }
        }    
        
        private async void OnDocumentLongPress(object sender, ItemHoldingEventArgs e)
        {
            if (e.ItemData is WebDocumentGed item)
            {
                await viewModel.RenameDocument(item);
            }
        }

        private async void OnTakePicture(object sender, System.EventArgs e)
        {
            await viewModel.SendDocumentFromCamera();
        }

        private async void OnSelectMedia(object sender, System.EventArgs e)
        {
            await viewModel.SendDocumentFromMediaPicker();
        }

        /// <summary>
        /// Pull-to-refresh bypasses the cache, unlike LoadTab.
        /// </summary>
        private async void RefreshDocumentList(object sender, System.EventArgs e)
        {
            await viewModel.RefreshList(LoadType.LoadFromServer);
        }

        private async void OnSwipeEnd(object sender, SwipeEndedEventArgs e)
        {
            // Only swipes of at least 100 ask for confirmation; an offset of 80, for example, goes
            // straight to the reset below.
            if (e.SwipeOffset >= 100)
            {
                var deleteChoice = await Application.Current.MainPage.DisplayAlert("Suppression",
                    "Etes-vous sûr(e) de vouloir supprimer ce document ?",
                    "Oui", "Non");

                if (deleteChoice)
                {
                    if (viewModel!=null && e.ItemData is WebDocumentGed item)
                    {
                        await viewModel.DeleteDocument(item);
                    }
                }
            }

            // Reached on every path, so the swiped item is reset whether the swipe was short,
            // declined or confirmed.
            lvListDocumentChantier.ResetSwipe(false);
        }
    }
}
