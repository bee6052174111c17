/*
 * Filters the equipment list on a page as the user types, keeping KeyDto items whose code or
 * description contains the search text, ignoring case.
 */
using System;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Dto;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Behavior
{
    public class EquipmentSearchBehavior : Behavior<ContentPage>
    {
        private SfListView ListView;
        private SearchBar SearchBar;

        /// <summary>
        /// Finds the list and the search bar by their XAML names on the host page and hooks the
        /// text change handler.
        /// </summary>
        protected override void OnAttachedTo(ContentPage bindable)
        {
            ListView = bindable.FindByName<SfListView>("lvListEquipments");
            SearchBar = bindable.FindByName<SearchBar>("txtEquipmentFilter");
            SearchBar.TextChanged += SearchBar_TextChanged;
            base.OnAttachedTo(bindable);
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.ListView.DataSource != null)
            {
                // Each keystroke sets the filter again and reruns it over every item; without a
                // DataSource, only the view is refreshed.
                this.ListView.DataSource.Filter = FilterEquipment;
                this.ListView.DataSource.RefreshFilter();
            }
            this.ListView.RefreshView();
        }

        private bool FilterEquipment(object obj)
        {
            if (SearchBar == null || SearchBar.Text == null)
                return true;

            KeyDto equipment = obj as KeyDto;

            // Both sides are lower-cased, so typing "ab" keeps an item with code "AB12"; a match
            // in either code or description keeps the item.
            return equipment.Code.ToLower().Contains(SearchBar.Text.ToLower()) || equipment.Description.ToLower().Contains(SearchBar.Text.ToLower());
        }
    }
}
