/*
 * Gives a user list the same per-keystroke filtering, using the names "lvListUsers" and
 * "txtUserFilter" and treating every item as a UtilisateurDto.
 */
using System;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Dto;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Behavior
{
    public class UserSearchBehavior : Xamarin.Forms.Behavior<ContentPage>
    {
        SfListView ListView;
        SearchBar SearchBar;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            ListView = bindable.FindByName<SfListView>("lvListUsers");
            SearchBar = bindable.FindByName<SearchBar>("txtUserFilter");
            SearchBar.TextChanged += SearchBar_TextChanged;
            base.OnAttachedTo(bindable);
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListView.DataSource != null)
            {
                ListView.DataSource.Filter = FilterUser;
                ListView.DataSource.RefreshFilter();
            }
            // This sits outside the null check, so the list is redrawn on every text change even
            // when it has no data source.
            ListView.RefreshView();
        }

        private bool FilterUser(object obj)
        {
            if (SearchBar == null || SearchBar.Text == null)
                return true;

            UtilisateurDto dto = obj as UtilisateurDto;
            // A row stays visible when the lowercased search text appears in its Code or its
            // Description, for example "adm" against a Code of "ADM01".
            return dto.Code.ToLower().Contains(SearchBar.Text.ToLower()) || dto.Description.ToLower().Contains(SearchBar.Text.ToLower());
        }

    }
}
