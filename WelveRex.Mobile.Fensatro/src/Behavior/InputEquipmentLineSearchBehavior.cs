/*
 * Filters the equipment input lines shown in a ContentView as the user types, keeping
 * WebLigneSaisieMateriel items whose description contains the search text, ignoring case.
 */
using System;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Models;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Behavior
{
    public class InputEquipmentLineSearchBehavior : Behavior<ContentView>
    {
        private SfListView ListView;
        private SearchBar SearchBar;

        /// <summary>
        /// Attaches to a ContentView rather than a page; finds the list and the search bar there by
        /// their XAML names.
        /// </summary>
        protected override void OnAttachedTo(ContentView bindable)
        {
            ListView = bindable.FindByName<SfListView>("lvListInputEquipmentLine");
            SearchBar = bindable.FindByName<SearchBar>("txtInputEquipmentLineFilter");
            SearchBar.TextChanged += SearchBar_TextChanged;
            base.OnAttachedTo(bindable);
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.ListView.DataSource != null)
            {
                // Each keystroke sets the filter again and reruns it over every line; without a
                // DataSource, only the view is refreshed.
                this.ListView.DataSource.Filter = FilterInputEquipmentLine;
                this.ListView.DataSource.RefreshFilter();
            }
            this.ListView.RefreshView();
        }

        private bool FilterInputEquipmentLine(object obj)
        {
            if (SearchBar == null || SearchBar.Text == null)
                return true;

            WebLigneSaisieMateriel ligneEquipement = obj as WebLigneSaisieMateriel;

            // Both sides are lower-cased, so "ab" matches a description "Abc"; empty text keeps
            // every line.
            return ligneEquipement.Description.ToLower().Contains(SearchBar.Text.ToLower());
        }
    }
}
