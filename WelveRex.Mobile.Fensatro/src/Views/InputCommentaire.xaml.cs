/*
 * Code-behind for a Xamarin.Forms view where a day's journal comment and weather comment are
 * edited through an InputCommentaireViewModel resolved from the service provider. Loading, day
 * navigation and saving are passed on to the view model. The view itself manages the validate
 * button: it is enabled once either comment differs from its initial value, and disabled again
 * after each reload, day change or validation.
 */
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views.Components;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputCommentaire : FensatroContentView
    {
        private readonly InputCommentaireViewModel viewModel;

        public InputCommentaire()
        {
            InitializeComponent();
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<InputCommentaireViewModel>();
        }

        public override void LoadTab()
        {
            // Runs the server load on a background task and discards it, so base.LoadTab runs
            // without waiting for the data; the null-conditional operator skips the load if no
            // view model was resolved.
            _ = Task.Run(() => viewModel?.LoadInputCommentaireAsync(LoadType.LoadFromServer));

            base.LoadTab();
        }

        private async void SwipeGestureEvent(object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            await viewModel.SwipeGestureEvent(e);
        }

        private async void OnClose_SfDatePicker(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            await viewModel.LoadInputCommentaireAsync(LoadType.LoadFromServer);
            // Disabled after the reload, so the button stays off until a new edit makes a comment
            // differ from its initial value.
            this.btnValidate.IsEnabled = false;
        }

        private void OnToolbarCalendarClicked(object sender, System.EventArgs e)
        {
            this.viewModel.DisplayDatePopup = true;
        }

        private async void OnButtonNextDayClicked(object sender, System.EventArgs e)
        {
            await this.viewModel.GoToNextDay();
            this.btnValidate.IsEnabled = false;
        }

        private async void OnButtonPreviousDayClicked(object sender, System.EventArgs e)
        {
            await this.viewModel.GoToPreviousDay();
            this.btnValidate.IsEnabled = false;
        }

        private async void BtnValidate_Clicked(object sender, System.EventArgs e)
        {
            await viewModel.Validate();
            this.btnValidate.IsEnabled = false;
        }

        private void InputCommentaire_Changed(object sender, System.EventArgs e)
        {
            // This handler only ever enables the button, so editing a comment back to its initial
            // text leaves it enabled.
            if (this.HasCommentaireChanged())
            {
                this.btnValidate.IsEnabled = true;
            }
        }

        private bool HasCommentaireChanged()
        {
            // Either field differing is enough: an unchanged journal comment with an edited
            // weather comment returns true.
            if (this.viewModel.CommentaireJournal != this.viewModel.InitialCommentaireJournal
                || this.viewModel.CommentaireMeteo != this.viewModel.InitialCommentaireMeteo)
            {
                return true;
            }

            return false;
        }
    }
}
