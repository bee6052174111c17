// Stand-in for Syncfusion's DataSource (Syncfusion.DataSource.Portable): filter, sort and group over a source, written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Syncfusion.SfListView.XForms")]

namespace Syncfusion.DataSource
{
    public enum ListSortDirection { Ascending, Descending }

    public class SortDescriptor
    {
        public string PropertyName { get; set; }
        public ListSortDirection Direction { get; set; }
    }

    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
        /// <summary>Gives the group key of an item; without it the key is the value of PropertyName.</summary>
        public Func<object, object> KeySelector { get; set; }
    }

    /// <summary>One group of the displayed items; group header templates bind to Key.</summary>
    public class GroupResult
    {
        public object Key { get; internal set; }
        public IList<object> Items { get; } = new List<object>();
        public int Count => Items.Count;
        public override string ToString() => Key?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Holds the source items and shows them filtered, then sorted, then grouped (one level: the first
    /// group descriptor). Groups are ordered by key. Any change of the source, the descriptors or a call
    /// of RefreshFilter rebuilds the view and raises Changed.
    /// </summary>
    public class DataSource
    {
        private IEnumerable source;

        public DataSource()
        {
            SortDescriptors.CollectionChanged += (s, e) => Refresh();
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        public ObservableCollection<SortDescriptor> SortDescriptors { get; } = new ObservableCollection<SortDescriptor>();
        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        /// <summary>Receives each raw source item; false hides it. Applied by RefreshFilter.</summary>
        public Predicate<object> Filter { get; set; }

        public IEnumerable Source
        {
            get => source;
            set
            {
                if (source is INotifyCollectionChanged oldSource) oldSource.CollectionChanged -= OnSourceChanged;
                source = value;
                if (source is INotifyCollectionChanged newSource) newSource.CollectionChanged += OnSourceChanged;
                Refresh();
            }
        }

        /// <summary>The items that pass the filter, sorted (groups flattened in group order).</summary>
        public IReadOnlyList<object> Items { get; private set; } = new object[0];
        /// <summary>The groups, or empty when there is no group descriptor.</summary>
        public IReadOnlyList<GroupResult> Groups { get; private set; } = new GroupResult[0];

        internal event EventHandler Changed;

        public void RefreshFilter() => Refresh();

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        internal void Refresh()
        {
            IEnumerable<object> items = source?.Cast<object>().ToList() ?? new List<object>();
            var filter = Filter;
            if (filter != null) items = items.Where(i => filter(i));

            IOrderedEnumerable<object> sorted = null;
            foreach (var sort in SortDescriptors)
            {
                Func<object, object> key = i => ReadProperty(i, sort.PropertyName);
                bool down = sort.Direction == ListSortDirection.Descending;
                sorted = sorted == null
                    ? (down ? items.OrderByDescending(key, KeyComparer.Instance) : items.OrderBy(key, KeyComparer.Instance))
                    : (down ? sorted.ThenByDescending(key, KeyComparer.Instance) : sorted.ThenBy(key, KeyComparer.Instance));
            }
            var list = (sorted ?? items).ToList();

            var group = GroupDescriptors.FirstOrDefault();
            if (group == null)
            {
                Groups = new GroupResult[0];
                Items = list;
            }
            else
            {
                var groups = new List<GroupResult>();
                foreach (var item in list)
                {
                    var key = group.KeySelector != null ? group.KeySelector(item) : ReadProperty(item, group.PropertyName);
                    var result = groups.FirstOrDefault(g => Equals(g.Key, key));
                    if (result == null) groups.Add(result = new GroupResult { Key = key });
                    result.Items.Add(item);
                }
                Groups = groups.OrderBy(g => g.Key, KeyComparer.Instance).ToList();
                Items = Groups.SelectMany(g => g.Items).ToList();
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private static object ReadProperty(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path)) return item;
            foreach (var name in path.Split('.'))
            {
                item = item?.GetType().GetProperty(name)?.GetValue(item);
            }
            return item;
        }

        /// <summary>Orders keys of one type by their own comparison, mixed types by their text; null first.</summary>
        private sealed class KeyComparer : IComparer<object>
        {
            public static readonly KeyComparer Instance = new KeyComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
                if (x.GetType() == y.GetType() && x is IComparable comparable) return comparable.CompareTo(y);
                return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
            }
        }
    }
}

namespace Syncfusion.DataSource.Helper
{
    /// <summary>Placeholder so that the app's `using Syncfusion.DataSource.Helper;` compiles; the app uses nothing from it.</summary>
    internal static class NamespacePlaceholder { }
}
