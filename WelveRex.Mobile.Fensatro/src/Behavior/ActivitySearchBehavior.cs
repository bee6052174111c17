/*
 * Filters a Syncfusion list on a page as the user types in a search bar, keeping activity lines
 * whose description contains the typed text, ignoring case.
 */
using System;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Behavior
{
    public class ActivitySearchBehavior : Behavior<ContentPage>
    {
        private SfListView ListView;
        private SearchBar SearchBar;

        /// <summary>
        /// Finds the list and the search bar by their XAML names on the host page, then reacts to
        /// every text change.
        /// </summary>
        protected override void OnAttachedTo(ContentPage bindable)
        {
            ListView = bindable.FindByName<SfListView>("lvListActivity");
            SearchBar = bindable.FindByName<SearchBar>("txtActivityFilter");
            SearchBar.TextChanged += SearchBar_TextChanged;
            base.OnAttachedTo(bindable);
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.ListView.DataSource != null)
            {
                // The filter is set again on each keystroke and RefreshFilter runs it over every
                // item; with no DataSource, only the view is redrawn.
                this.ListView.DataSource.Filter = FilterActivity;
                this.ListView.DataSource.RefreshFilter();
            }
            this.ListView.RefreshView();
        }

        private bool FilterActivity(object obj)
        {
            // Items of other types pass, and so does everything when the text is null; empty text
            // keeps every item, since each string contains "".
            if (SearchBar == null || SearchBar.Text == null || !(obj is LigneActiviteViewModel))
                return true;

            LigneActiviteViewModel ligneActivite = obj as LigneActiviteViewModel;

            return ligneActivite.Activite.Description.ToLower().Contains(SearchBar.Text.ToLower());
        }
    }
}
