// Stand-in for Syncfusion's SfListView (Syncfusion.SfListView.XForms), written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, Multiple }
    public enum TouchGesture { Tap, DoubleTap, Hold }
    public enum AutoFitMode { None, Height, DynamicHeight }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemHoldingEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
        public double SwipeOffset { get; internal set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public IList<object> RemovedItems { get; internal set; }
    }

    /// <summary>
    /// A scrolling column of rows. Each shown item gets a row made from ItemTemplate (or
    /// SelectedItemTemplate while selected) with the item as BindingContext; each group of the
    /// DataSource gets a header made from GroupHeaderTemplate with the group (Key, Items, Count) as
    /// BindingContext. Tap, Hold and Swipe are what a finger does on a row.
    /// </summary>
    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null, propertyChanged: (b, o, n) => ((SfListView)b).DataSource.Source = (IEnumerable)n);
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(Syncfusion.DataSource.DataSource), typeof(SfListView), null, propertyChanged: OnDataSourceChanged, defaultValueCreator: b => ((SfListView)b).Attach(new Syncfusion.DataSource.DataSource()));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: Rebuild);
        public static readonly BindableProperty SelectedItemTemplateProperty = BindableProperty.Create(nameof(SelectedItemTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: Rebuild);
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: Rebuild);
        public static readonly BindableProperty RightSwipeTemplateProperty = BindableProperty.Create(nameof(RightSwipeTemplate), typeof(DataTemplate), typeof(SfListView), null);
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 48d, propertyChanged: Rebuild);
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness), propertyChanged: Rebuild);
        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None, propertyChanged: Rebuild);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);
        /// <summary>
        /// DoubleTap never selects here, because the stub has no double-tap gesture. Syncfusion
        /// selects on a double tap when SelectionGesture is DoubleTap.
        /// </summary>
        public static readonly BindableProperty SelectionGestureProperty = BindableProperty.Create(nameof(SelectionGesture), typeof(TouchGesture), typeof(SfListView), TouchGesture.Tap);
        public static readonly BindableProperty SelectionBackgroundColorProperty = BindableProperty.Create(nameof(SelectionBackgroundColor), typeof(Color), typeof(SfListView), Color.Default, propertyChanged: Rebuild);
        public static readonly BindableProperty AllowSwipingProperty = BindableProperty.Create(nameof(AllowSwiping), typeof(bool), typeof(SfListView), false);
        /// <summary>
        /// AllowGroupExpandCollapse and IsStickyGroupHeader are stored but never read. Group
        /// headers here neither collapse their group on tap nor stay at the top while scrolling, as
        /// they do in Syncfusion when these are true.
        /// </summary>
        public static readonly BindableProperty AllowGroupExpandCollapseProperty = BindableProperty.Create(nameof(AllowGroupExpandCollapse), typeof(bool), typeof(SfListView), false);
        public static readonly BindableProperty IsStickyGroupHeaderProperty = BindableProperty.Create(nameof(IsStickyGroupHeader), typeof(bool), typeof(SfListView), false);
        /// <summary>
        /// Setting SelectedItem from code selects nothing here, because no change handler reads it.
        /// In Syncfusion, setting it selects that item.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay);
        /// <summary>
        /// Only replacing the whole collection rebuilds the rows. Items added to or removed from it
        /// from code therefore show as selected only after the next rebuild, whereas Syncfusion
        /// updates the selection as the collection changes.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(ObservableCollection<object>), typeof(SfListView), null, propertyChanged: Rebuild, defaultValueCreator: b => new ObservableCollection<object>());
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfListView), null);

        private readonly StackLayout rows = new StackLayout { Spacing = 0 };
        private Dictionary<object, ItemRow> rowsByItem = new Dictionary<object, ItemRow>(ReferenceComparer.Instance);

        public SfListView()
        {
            Content = new ScrollView { Content = rows };
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        /// <summary>Never null: a new list has its own DataSource, to which groups, sorts and filters are added.</summary>
        public Syncfusion.DataSource.DataSource DataSource { get => (Syncfusion.DataSource.DataSource)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate SelectedItemTemplate { get => (DataTemplate)GetValue(SelectedItemTemplateProperty); set => SetValue(SelectedItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate RightSwipeTemplate { get => (DataTemplate)GetValue(RightSwipeTemplateProperty); set => SetValue(RightSwipeTemplateProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public TouchGesture SelectionGesture { get => (TouchGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }
        public bool IsStickyGroupHeader { get => (bool)GetValue(IsStickyGroupHeaderProperty); set => SetValue(IsStickyGroupHeaderProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        /// <summary>Bound to a view model's collection, that very collection is filled by selection.</summary>
        public ObservableCollection<object> SelectedItems { get => (ObservableCollection<object>)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        /// <summary>Executed on each tap with the ItemTappedEventArgs as parameter.</summary>
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemHoldingEventArgs> ItemHolding;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        /// <summary>Gesture: a finger taps the row of item.</summary>
        public void Tap(object item)
        {
            EnsureShown(item);
            var args = new ItemTappedEventArgs { ItemData = item };
            ItemTapped?.Invoke(this, args);
            var command = TapCommand;
            if (command != null && command.CanExecute(args)) command.Execute(args);
            if (SelectionGesture == TouchGesture.Tap) Select(item);
        }

        /// <summary>Gesture: a finger holds the row of item.</summary>
        public void Hold(object item)
        {
            EnsureShown(item);
            ItemHolding?.Invoke(this, new ItemHoldingEventArgs { ItemData = item });
            if (SelectionGesture == TouchGesture.Hold) Select(item);
        }

        /// <summary>Gesture: a finger swipes the row of item by offset (either way) and lifts; RightSwipeTemplate stays open until ResetSwipe.</summary>
        public void Swipe(object item, double offset)
        {
            EnsureShown(item);
            if (!AllowSwiping) return;
            // RightSwipeTemplate opens whatever the sign of offset. Syncfusion shows it only for a
            // swipe toward the left, and shows LeftSwipeTemplate, which this stub lacks, for a
            // swipe to the right.
            if (RightSwipeTemplate != null && rowsByItem.TryGetValue(item, out var row)) row.ShowSwipe(Realise(RightSwipeTemplate, item, this));
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs { ItemData = item, SwipeOffset = offset });
        }

        /// <summary>
        /// The animated argument is ignored, and the swipe views are removed at once, where
        /// Syncfusion can animate the row back.
        /// </summary>
        public void ResetSwipe(bool animated = true)
        {
            foreach (var row in rowsByItem.Values) row.ShowSwipe(null);
        }

        /// <summary>Builds the rows again from the DataSource.</summary>
        public void RefreshView() => Rebuild();

        private Syncfusion.DataSource.DataSource Attach(Syncfusion.DataSource.DataSource dataSource)
        {
            dataSource.Source = ItemsSource;
            dataSource.Changed += OnDataSourceRefreshed;
            return dataSource;
        }

        private static void OnDataSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var list = (SfListView)bindable;
            if (oldValue is Syncfusion.DataSource.DataSource old)
            {
                old.Changed -= list.OnDataSourceRefreshed;
                old.Source = null;
            }
            if (newValue is Syncfusion.DataSource.DataSource dataSource) list.Attach(dataSource);
            list.Rebuild();
        }

        private void OnDataSourceRefreshed(object sender, EventArgs e) => Rebuild();

        private static void Rebuild(BindableObject bindable, object oldValue, object newValue) => ((SfListView)bindable).Rebuild();

        /// <summary>Changes made off the UI thread (a view model filling its list in the background) are shown on it.</summary>
        private void Rebuild()
        {
            if (Device.IsInvokeRequired) Device.BeginInvokeOnMainThread(RebuildNow);
            else RebuildNow();
        }

        private void RebuildNow()
        {
            var dataSource = (Syncfusion.DataSource.DataSource)GetValue(DataSourceProperty);
            var old = rowsByItem;
            rowsByItem = new Dictionary<object, ItemRow>(ReferenceComparer.Instance);
            var views = new List<View>();
            if (dataSource.Groups.Count > 0)
            {
                foreach (var group in dataSource.Groups)
                {
                    if (GroupHeaderTemplate != null) views.Add(Realise(GroupHeaderTemplate, group, this));
                    views.AddRange(group.Items.Select(item => RowFor(item, old)));
                }
            }
            else
            {
                views.AddRange(dataSource.Items.Select(item => RowFor(item, old)));
            }
            rows.Children.Clear();
            foreach (var view in views) rows.Children.Add(view);
        }

        private ItemRow RowFor(object item, Dictionary<object, ItemRow> old)
        {
            if (item == null || rowsByItem.ContainsKey(item) || !old.TryGetValue(item, out var row)) row = new ItemRow(item);
            if (item != null) rowsByItem[item] = row;
            bool selected = SelectedItems?.Contains(item) == true;
            var template = selected && SelectedItemTemplate != null ? SelectedItemTemplate : ItemTemplate;
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, this);
            if (row.Template != template || row.ItemView == null) row.SetItemView(template, Realise(template, item, this));
            row.BackgroundColor = selected && SelectedItemTemplate == null ? SelectionBackgroundColor : Color.Default;
            row.HeightRequest = AutoFitMode == AutoFitMode.None ? ItemSize : -1;
            row.Margin = ItemSpacing;
            return row;
        }

        private void Select(object item)
        {
            if (SelectionMode == SelectionMode.None) return;
            var selected = SelectedItems;
            if (selected == null) SelectedItems = selected = new ObservableCollection<object>();
            var added = new List<object>();
            var removed = new List<object>();
            if (SelectionMode == SelectionMode.Multiple && selected.Contains(item))
            {
                selected.Remove(item);
                removed.Add(item);
            }
            else
            {
                if (SelectionMode == SelectionMode.Single)
                {
                    if (selected.Count == 1 && Equals(selected[0], item)) return;
                    removed.AddRange(selected);
                    selected.Clear();
                }
                selected.Add(item);
                added.Add(item);
            }
            SelectedItem = added.FirstOrDefault() ?? selected.LastOrDefault();
            Rebuild();
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs { AddedItems = added, RemovedItems = removed });
        }

        private void EnsureShown(object item)
        {
            var dataSource = (Syncfusion.DataSource.DataSource)GetValue(DataSourceProperty);
            if (!dataSource.Items.Contains(item)) throw new ArgumentException("The list shows no row for this item.", nameof(item));
        }

        /// <summary>Makes the view of a template for a binding context; a ViewCell gives its View.</summary>
        private static View Realise(DataTemplate template, object context, BindableObject container)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(context, container);
            var content = template?.CreateContent();
            if (content is ViewCell cell)
            {
                cell.BindingContext = context;
                content = cell.View;
            }
            var view = content as View ?? new Label { Text = context?.ToString() };
            view.BindingContext = context;
            return view;
        }

        /// <summary>The row of one item: its item view, and the swipe view while swiped open.</summary>
        private sealed class ItemRow : Grid
        {
            public ItemRow(object item) => BindingContext = item;
            public DataTemplate Template { get; private set; }
            public View ItemView { get; private set; }
            private View swipeView;

            public void SetItemView(DataTemplate template, View view)
            {
                if (ItemView != null) Children.Remove(ItemView);
                Template = template;
                ItemView = view;
                Children.Insert(0, view);
            }

            public void ShowSwipe(View view)
            {
                if (swipeView != null) Children.Remove(swipeView);
                swipeView = view;
                if (view != null) Children.Add(view);
            }
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
