/*
 * Filters the rows of a page's SfListView by the text in its SearchBar, matching
 * case-insensitively against each item's Code or Description. On attach, the behavior finds the
 * list and the search bar by their names on the page. Each later text change installs the
 * predicate on the list's data source, reapplies it and redraws the view. The predicate chooses a
 * matcher by the item's runtime type, and a null search text shows every row.
 */
using System;
using System.Linq;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Behavior
{
    public class UniversalSearchBehavior : Xamarin.Forms.Behavior<ContentPage>
    {
        SfListView ListView;
        SearchBar SearchBar;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            ListView = bindable.FindByName<SfListView>("lvListObject");
            SearchBar = bindable.FindByName<SearchBar>("srchBoxFilter");
            SearchBar.TextChanged += SearchBar_TextChanged;
            base.OnAttachedTo(bindable);
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListView?.DataSource != null)
            {
                // Filter is set again on each keystroke, but it is always the same method, so this
                // only ensures the filter is in place. RefreshFilter then re-runs it against the
                // current SearchBar.Text.
                ListView.DataSource.Filter = FilterItem;
                ListView.DataSource.RefreshFilter();
                ListView.RefreshView();
            }
        }

        private bool FilterItem(object obj)
        {
            // A null Text keeps every row. Empty text also keeps every row, because Contains("")
            // is always true.
            if (SearchBar == null || SearchBar.Text == null)
                return true;

            if (obj is WebObject)
                return FilterObject(obj as WebObject);

            if (obj is WebKey)
                return FilterKey(obj as WebKey);

            if (obj is ObjectDto)
                return FilterDto(obj as ObjectDto);

            // Items of any other type are never hidden.
            return true;
        }

        private bool FilterObject(WebObject obj)
        {
            // Both sides are lowercased, so typing "ab" matches a Code of "XAB1".
            return obj.Code.ToLower().Contains(SearchBar.Text.ToLower()) || obj.Description.ToLower().Contains(SearchBar.Text.ToLower());
        }

        private bool FilterKey(WebKey obj)
        {
            return obj.Code.ToLower().Contains(SearchBar.Text.ToLower()) || obj.Description.ToLower().Contains(SearchBar.Text.ToLower());
        }

        private bool FilterDto(ObjectDto dto)
        {
            return dto.Code.ToLower().Contains(SearchBar.Text.ToLower()) || dto.Description.ToLower().Contains(SearchBar.Text.ToLower());
        }

    }
}
