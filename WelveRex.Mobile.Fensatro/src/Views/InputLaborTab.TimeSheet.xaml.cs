/*
 * Code-behind for a labor time-sheet view whose BindingContext is expected to be a
 * TimeSheetService. Typing in the personnel search box swaps the list's ItemsSource between the
 * full LignesLabor collection and a filtered copy of it. Leaving a duration cell rewrites that
 * cell's text from its bound row.
 */
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelveRex.Mobile.Fensatro.Models;
using Microsoft.Extensions.DependencyInjection;
using WelveRex.Mobile.Fensatro.ViewModels;
using Rg.Plugins.Popup.Services;
using WelveRex.Mobile.Fensatro.Interfaces;
using Syncfusion.SfDataGrid.XForms;
using System.Text.RegularExpressions;
using WelveRex.Mobile.Fensatro.Views.Converters;
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Views.Common;
using System.ComponentModel;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputLaborTab : ContentView
    {
        public InputLaborTab()
        {
            // Builds the XAML-declared controls; named elements such as
            // LaborFeuilleDeTempsListView exist only after this call.
            InitializeComponent();
        }
        private void InputDuration_CtrlLost(object sender, EventArgs e)
        {
            // The text becomes HeuresTotales of the Jours entry at index 7, passed through
            // WithoutDecimals, or null when nothing is bound.
            if (sender is TextCell textCell)
                textCell.Text = ((WebLigneSaisieSalarie)textCell.BindingContext)?.Jours[7].
                    HeuresTotales.WithoutDecimals();
        }

        /// <summary>
        /// The typed text is escaped so characters like '.' match literally. Both sides are
        /// FormD-normalized and matched ignoring case, so "ma" finds "Marc".
        /// </summary>
        void OnPersonnelTextChanged(object sender, TextChangedEventArgs e)
        {
            // Blank input restores the original collection instead of a filtered copy, which
            // clears any filter.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
                LaborFeuilleDeTempsListView.ItemsSource = (this.BindingContext as TimeSheetService).LignesLabor;
            else
            {
                // Expression régulière pour accélerer la recherche
                Regex regex = new Regex(Regex.Escape(e.NewTextValue.Normalize(NormalizationForm.FormD)), RegexOptions.IgnoreCase);
                // On ne peut pas faire de multiples filtres sur un ICollectionViews, il faut une liste devant s'y appliquer...
                LaborFeuilleDeTempsListView.ItemsSource = (this.BindingContext as TimeSheetService).LignesLabor.
                    Where(x => regex.IsMatch(x.Description.Normalize(NormalizationForm.FormD))).ToList();
            }
        }
    }
}
