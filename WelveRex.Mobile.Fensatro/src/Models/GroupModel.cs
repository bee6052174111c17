using System.Collections.Generic;

namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// The items of one group of a list, under its title.
    /// </summary>
    public class GroupModel<T> : List<T>
    {
        public string Title { get; }

        public GroupModel(string title, List<T> items) : base(items)
        {
            Title = title;
        }
    }
}
