/*
 * Loads user keys from the user data service, keeps the flat list, and builds from it alphabetical
 * groups keyed by the first letter of each description. LoadUserList fills both properties.
 * FilterUser later regroups a subset of the flat list, so it needs a successful load first. Each
 * regrouping produces a new ObservableCollection that is assigned to ListGroupedUsers, rather than
 * editing the existing collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MethodBoundaryAspect.Fody.Attributes;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class PopupSelectUserViewModel : BaseViewModel
    {
        private readonly IUserDataService userDataService;

        /// <summary>
        /// Holds the unfiltered result of the last successful load. FilterUser always filters from
        /// this list, never from the grouped one.
        /// </summary>
        private IList<KeyDto> _UserListRaw;

        public IList<KeyDto> UserListRaw
        {
            get => _UserListRaw;
            set
            {
                if (Equals(_UserListRaw, value)) return;
                _UserListRaw = value;
                OnPropertyChanged();
            }
        }

        private ICollection<GroupModel<KeyDto>> _ListGroupedUsers;

        public ICollection<GroupModel<KeyDto>> ListGroupedUsers
        {
            get => _ListGroupedUsers;
            set
            {
                if (Equals(_ListGroupedUsers, value)) return;
                _ListGroupedUsers = value;
                OnPropertyChanged();
            }
        }

        public ICommand LoadCommand
        {
            get => new Command(async () => { await LoadUserList(); });
        }

        public PopupSelectUserViewModel(IUserDataService userDataService)
        {
            this.userDataService = userDataService;
        }

        [RefreshList]
        public async Task<QueryAnswer> LoadUserList()
        {
            var ans = await userDataService.GetKeys();
            if (ans.Status == ResponseStatus.Ok)
            {
                UserListRaw = ans.Value;
                ListGroupedUsers = Regroup(UserListRaw);
            }
            else LastException = ans.Exception;
            // The answer is returned so callers can check its status. On failure, both lists keep
            // their previous values.
            return ans;
        }

        private ICollection<GroupModel<KeyDto>> Regroup(IList<KeyDto> originalList)
        {
            ICollection<GroupModel<KeyDto>> newList = new ObservableCollection<GroupModel<KeyDto>>();

            // Sorting is case-insensitive, and grouping uses the lowercased first character, with
            // '#' for an empty description. For example, alice, Bob, bert sort as alice, bert, Bob
            // and give groups a [alice] and b [bert, Bob].
            var groups = originalList.OrderBy(x => x.Description.ToLower()).GroupBy(x => string.IsNullOrEmpty(x.Description) ? '#' : char.ToLower(x.Description[0]));

            foreach (var group in groups)
            {
                var first = group.FirstOrDefault();
                // The title keeps the original case of the group's first item. The b group above
                // is titled "b" from bert, while a group holding only Bob would be titled "B".
                string title = !string.IsNullOrEmpty(first?.Description) ? $"{first.Description[0]}" : "#";
                newList.Add(new GroupModel<KeyDto>(title, group.ToList()));
            }

            return newList;
        }

        public ICollection<GroupModel<KeyDto>> FilterUser(string text)
        {
            // The text itself is not lowercased here and is searched for in the lowercased
            // Description and Code. Each call replaces ListGroupedUsers, and UserListRaw must
            // already be loaded.
            ListGroupedUsers = Regroup(UserListRaw.Where(x => (x.Description.ToLower().Contains(text) || x.Code.ToLower().Contains(text))).ToList());
            return ListGroupedUsers;
        }
    }
}
