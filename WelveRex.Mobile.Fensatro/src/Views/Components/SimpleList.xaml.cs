/*
 * Wraps a Syncfusion list view in a pull-to-refresh control and exposes a few bindable properties
 * that are copied onto the inner list view, its data source or the EmptyText element. Each
 * property's change callback casts the bindable back to SimpleList and writes the new value onto
 * those children. The item source also drives visibility: when it is swapped, or its collection
 * reports a change, OnListViewChanged shows the list only when it has at least one item and shows
 * EmptyText otherwise. OnSelectionChanged re-raises its arguments through SelectionChanged.
 */
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimpleList : SfPullToRefresh
    {
        /// <summary>
        /// By default this binds TwoWay, so a value set on the control is written back to a bound
        /// source. The real work happens in ItemTemplateChanged, which pushes each new template
        /// onto listView.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(propertyName: nameof(ItemTemplate), returnType: typeof(DataTemplate), defaultValue: default(DataTemplate), defaultBindingMode: BindingMode.TwoWay, validateValue: default(BindableProperty.ValidateValueDelegate), declaringType: typeof(SimpleList), defaultValueCreator: default(BindableProperty.CreateDefaultValueDelegate), propertyChanged: ItemTemplateChanged);
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            // Bindings and XAML call SetValue directly and never reach this setter. Any logic that
            // must run on every change therefore belongs in the propertyChanged callback, not
            // here.
            set
            {
                var oldValue = ItemTemplate;
                if (!Equals(oldValue, value))
                {
                    SetValue(ItemTemplateProperty, value);
                    OnPropertyChanged(nameof(ItemTemplate));
                }
            }
        }
        /// <summary>
        /// Xamarin.Forms calls this only after the new value is stored. A null template is passed
        /// on to listView unchanged.
        /// </summary>
        static void ItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var current = GetThis(bindable);
            current.listView.ItemTemplate = (DataTemplate)newValue;
        }

        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(propertyName: nameof(ItemSource), returnType: typeof(IEnumerable), defaultValue: default(IEnumerable), defaultBindingMode: BindingMode.TwoWay, validateValue: default(BindableProperty.ValidateValueDelegate), declaringType: typeof(SimpleList), defaultValueCreator: default(BindableProperty.CreateDefaultValueDelegate), propertyChanged: ItemSourceChanged);
        public IEnumerable ItemSource
        {
            get => (IEnumerable)GetValue(ItemSourceProperty);
            set
            {
                var oldValue = ItemSource;
                if (!Equals(oldValue, value))
                {
                    SetValue(ItemSourceProperty, value);
                    OnPropertyChanged(nameof(ItemSource));
                }
            }
        }
        /// <summary>
        /// Unsubscribing from the old collection stops a replaced collection from toggling this
        /// control's visibility. It also stops that collection from keeping the control referenced.
        /// </summary>
        static void ItemSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var current = GetThis(bindable);
            // Items added to or removed from the collection later show or hide the list too.
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= current.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += current.OnItemsChanged;
            // The property's declared type is IEnumerable, so the cast only turns a null value
            // into a null ItemsSource.
            current.listView.ItemsSource = newValue as IEnumerable;
        }

        public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(propertyName: nameof(HeaderTemplate), returnType: typeof(DataTemplate), defaultValue: default(DataTemplate), defaultBindingMode: BindingMode.TwoWay, validateValue: default(BindableProperty.ValidateValueDelegate), declaringType: typeof(SimpleList), defaultValueCreator: default(BindableProperty.CreateDefaultValueDelegate), propertyChanged: HeaderTemplateChanged);
        public DataTemplate HeaderTemplate
        {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set
            {
                var oldValue = HeaderTemplate;
                if (!Equals(oldValue, value))
                {
                    SetValue(HeaderTemplateProperty, value);
                    OnPropertyChanged(nameof(HeaderTemplate));
                }
            }
        }
        static void HeaderTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var current = GetThis(bindable);
            // This template goes to the group headers, so it only shows once GroupUsing has
            // created groups.
            current.listView.GroupHeaderTemplate = (DataTemplate)newValue;
        }

        public static readonly BindableProperty EmptyListTextProperty = BindableProperty.Create(propertyName: nameof(EmptyListText), returnType: typeof(string), defaultValue: default(string), defaultBindingMode: BindingMode.TwoWay, validateValue: default(BindableProperty.ValidateValueDelegate), declaringType: typeof(SimpleList), defaultValueCreator: default(BindableProperty.CreateDefaultValueDelegate), propertyChanged: EmptyListTextChanged);
        public string EmptyListText
        {
            get => (string)GetValue(EmptyListTextProperty);
            set
            {
                var oldValue = EmptyListText;
                if (!string.Equals(oldValue, value, StringComparison.Ordinal))
                {
                    SetValue(EmptyListTextProperty, value);
                    OnPropertyChanged(nameof(EmptyListText));
                }
            }
        }
        static void EmptyListTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var current = GetThis(bindable);
            // A null text is passed through as null rather than as an empty string.
            current.EmptyText.Text = newValue?.ToString();
        }

        /// <summary>
        /// The default is 0. The value is copied to listView.ItemSize as is, with no range check.
        /// </summary>
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(propertyName: nameof(ItemSize), returnType: typeof(int), defaultValue: default(int), defaultBindingMode: BindingMode.TwoWay, validateValue: default(BindableProperty.ValidateValueDelegate), declaringType: typeof(SimpleList), defaultValueCreator: default(BindableProperty.CreateDefaultValueDelegate), propertyChanged: ItemSizeChanged);
        public int ItemSize
        {
            get => (int)GetValue(ItemSizeProperty);
            set
            {
                var oldValue = ItemSize;
                if (oldValue != value)
                {
                    SetValue(ItemSizeProperty, value);
                    OnPropertyChanged(nameof(ItemSize));
                }
            }
        }
        static void ItemSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var current = GetThis(bindable);
            current.listView.ItemSize = (int)newValue;
        }

        public static readonly BindableProperty GroupUsingProperty = BindableProperty.Create(propertyName: nameof(GroupUsing), returnType: typeof(string), defaultValue: default(string), defaultBindingMode: BindingMode.TwoWay, validateValue: default(BindableProperty.ValidateValueDelegate), declaringType: typeof(SimpleList), defaultValueCreator: default(BindableProperty.CreateDefaultValueDelegate), propertyChanged: GroupUsingChanged);
        public string GroupUsing
        {
            get => (string)GetValue(GroupUsingProperty);
            set
            {
                var oldValue = GroupUsing;
                if (!string.Equals(oldValue, value, StringComparison.Ordinal))
                {
                    SetValue(GroupUsingProperty, value);
                    OnPropertyChanged(nameof(GroupUsing));
                }
            }
        }
        static void GroupUsingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var current = GetThis(bindable);
            // Clearing first leaves at most one group descriptor. For example, changing GroupUsing
            // from "Name" to "City" replaces the grouping instead of nesting it.
            current.listView.DataSource.GroupDescriptors.Clear();
            // A null GroupUsing takes the grouping away.
            if (newValue == null)
                return;
            // The named property must be a public property on every item's runtime type.
            // GetProperty's result is used without a check.
            current.listView.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = (string)current.GetValue(GroupUsingProperty),
                KeySelector = (item) =>
                {
                    // The group key is the upper-cased first character of the named property's
                    // value, e.g. "martin" gives 'M'. The property is looked up on each item's
                    // runtime type, and GroupUsing is read at call time rather than captured. A
                    // null value gives a null key, an empty one the key '\0'.
                    return (item.GetType().GetProperty((string)current.GetValue(GroupUsingProperty)).GetValue(item, null))
                                            ?.ToString().ToUpper().FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Raised only through OnSelectionChanged.
        /// </summary>
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        /// <summary>
        /// Gives callers direct access to list view settings that SimpleList does not mirror.
        /// </summary>
        public SfListView ListView => listView;
        /// <summary>
        /// Returns null for any bindable that is not a SimpleList. The callbacks are registered
        /// only on SimpleList's properties.
        /// </summary>
        static SimpleList GetThis(BindableObject bindable) => bindable as SimpleList;
        /// <summary>
        /// InitializeComponent must run before any property callback uses listView or EmptyText.
        /// </summary>
        public SimpleList() => InitializeComponent();

        private void OnSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // The original sender is passed through, not this SimpleList.
            SelectionChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Every collection change, whether add, remove, move, replace or reset, reruns the
        /// visibility check. The synthetic "ItemsSource" name makes OnListViewChanged's check pass.
        /// For example, removing the last item from an ObservableCollection gives a count of 0,
        /// which hides the list and shows EmptyText.
        /// </summary>
        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => OnListViewChanged(listView, new PropertyChangedEventArgs("ItemsSource"));

        void OnListViewChanged(object sender, PropertyChangedEventArgs e)
        {
            // This runs when ItemsSource itself is replaced, and through OnItemsChanged when items
            // are added to or removed from it.
            if (e.PropertyName == "ItemsSource")
            {
                // A null source compares as false, which hides the list and shows the empty text.
                var hasItems = (listView.ItemsSource as IEnumerable)?.OfType<object>().ToList().Count > 0;
                // The two flags are always opposite, so exactly one of listView and EmptyText is
                // visible. For example, a source with 3 items gives hasItems true: the list is
                // shown and the text is hidden.
                listView.IsVisible = hasItems;
                EmptyText.IsVisible = !hasItems;
            }
        }
    }
}
