// Stand-in for Syncfusion's SfDataGrid (Syncfusion.SfDataGrid.XForms), written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    /// <summary>Row 0 is the header row; records are rows 1..n.</summary>
    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; }
        public int ColumnIndex { get; }
    }

    public class GridTappedEventArgs : EventArgs
    {
        public RowColumnIndex RowColumnIndex { get; internal set; }
        /// <summary>The record of the tapped row; null for the header row.</summary>
        public object RowData { get; internal set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public int RowIndex { get; internal set; }
        public object RowData { get; internal set; }
        public double SwipeOffset { get; internal set; }
    }

    public class GridCurrentCellEndEditEventArgs : EventArgs
    {
        public RowColumnIndex RowColumnIndex { get; internal set; }
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public abstract class GridColumn
    {
        /// <summary>Property path of the record shown in the column, e.g. "Unite.Code".</summary>
        public string MappingName { get; set; }
        public string HeaderText { get; set; }
        public bool AllowEditing { get; set; } = true;
    }

    public class GridTextColumn : GridColumn { }

    /// <summary>The records the grid shows.</summary>
    public class GridCollectionView
    {
        private readonly SfDataGrid grid;
        internal GridCollectionView(SfDataGrid grid) => this.grid = grid;

        public IReadOnlyList<object> Records { get; internal set; } = new object[0];

        /// <summary>Reads the records again and rebuilds the rows.</summary>
        public void Refresh() => grid.Rebuild();
    }

    /// <summary>
    /// A header row and one row per record of ItemsSource, a Label per column bound to its MappingName.
    /// TapRow, SwipeRow and EditCell are what a finger does (row 0 is the header row).
    /// </summary>
    public class SfDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfDataGrid), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty AllowSwipingProperty = BindableProperty.Create(nameof(AllowSwiping), typeof(bool), typeof(SfDataGrid), false);
        public static readonly BindableProperty AllowEditingProperty = BindableProperty.Create(nameof(AllowEditing), typeof(bool), typeof(SfDataGrid), false);
        public static readonly BindableProperty LeftSwipeTemplateProperty = BindableProperty.Create(nameof(LeftSwipeTemplate), typeof(DataTemplate), typeof(SfDataGrid), null);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(double), typeof(SfDataGrid), 48d, propertyChanged: (b, o, n) => ((SfDataGrid)b).Rebuild());

        private readonly StackLayout rows = new StackLayout { Spacing = 0 };
        private readonly Dictionary<Grid, View> swipeViews = new Dictionary<Grid, View>();

        public SfDataGrid()
        {
            View = new GridCollectionView(this);
            // Only the columns added to Columns are shown, because this stub never generates
            // columns from the record's properties. Syncfusion's grid does generate them when
            // AutoGenerateColumns is on, which is its default.
            Columns.CollectionChanged += (s, e) => Rebuild();
            Content = new ScrollView { Content = rows };
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        /// <summary>Shown on a row swiped to the right (positive offset).</summary>
        public DataTemplate LeftSwipeTemplate { get => (DataTemplate)GetValue(LeftSwipeTemplateProperty); set => SetValue(LeftSwipeTemplateProperty, value); }
        public double RowHeight { get => (double)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
        public GridCollectionView View { get; }

        public event EventHandler<GridTappedEventArgs> GridTapped;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;
        public event EventHandler<GridCurrentCellEndEditEventArgs> CurrentCellEndEdit;

        /// <summary>Gesture: a finger taps a cell of row rowIndex (0 = header).</summary>
        public void TapRow(int rowIndex, int columnIndex = 0)
        {
            EnsureRow(rowIndex);
            GridTapped?.Invoke(this, new GridTappedEventArgs { RowColumnIndex = new RowColumnIndex(rowIndex, columnIndex), RowData = RecordAt(rowIndex) });
        }

        /// <summary>Gesture: a finger swipes record row rowIndex by offset (positive = to the right) and lifts; the swipe view stays until ResetSwipeOffset.</summary>
        public void SwipeRow(int rowIndex, double offset)
        {
            EnsureRow(rowIndex);
            // A swipe to the left (negative offset) shows nothing here, because the stub has no
            // RightSwipeTemplate. Syncfusion's grid shows its RightSwipeTemplate for that swipe.
            if (!AllowSwiping || rowIndex == 0) return;
            var row = (Grid)rows.Children[rowIndex];
            var record = RecordAt(rowIndex);
            if (offset > 0 && LeftSwipeTemplate != null)
            {
                var view = LeftSwipeTemplate.CreateContent() as View ?? new Label();
                view.BindingContext = record;
                Grid.SetColumnSpan(view, Math.Max(1, Columns.Count));
                row.Children.Add(view);
                swipeViews[row] = view;
            }
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs { RowIndex = rowIndex, RowData = record, SwipeOffset = offset });
        }

        /// <summary>Gesture: a finger edits the cell of column mappingName in record row rowIndex, types text and commits.</summary>
        public void EditCell(int rowIndex, string mappingName, string text)
        {
            EnsureRow(rowIndex);
            var column = Columns.FirstOrDefault(c => c.MappingName == mappingName) ?? throw new ArgumentException("No such column.", nameof(mappingName));
            if (!AllowEditing || !column.AllowEditing || rowIndex == 0) return;
            object target = RecordAt(rowIndex);
            var names = mappingName.Split('.');
            foreach (var name in names.Take(names.Length - 1)) target = target?.GetType().GetProperty(name)?.GetValue(target);
            var property = target?.GetType().GetProperty(names.Last()) ?? throw new InvalidOperationException("The cell has no record property.");
            var oldValue = property.GetValue(target);
            var newValue = ConvertText(text, property.PropertyType);
            property.SetValue(target, newValue);
            UpdateDataRow(rowIndex);
            CurrentCellEndEdit?.Invoke(this, new GridCurrentCellEndEditEventArgs { RowColumnIndex = new RowColumnIndex(rowIndex, Columns.IndexOf(column)), OldValue = oldValue, NewValue = newValue });
        }

        /// <summary>Commits the cell being edited; EditCell commits at once, so there is none left.</summary>
        public void EndEdit() { }

        /// <summary>Reads the record of row rowIndex again into its cells.</summary>
        public void UpdateDataRow(int rowIndex)
        {
            if (rowIndex <= 0 || rowIndex >= rows.Children.Count) return;
            var row = rows.Children[rowIndex];
            var record = row.BindingContext;
            row.BindingContext = null;
            row.BindingContext = record;
        }

        public void ResetSwipeOffset()
        {
            foreach (var pair in swipeViews) pair.Key.Children.Remove(pair.Value);
            swipeViews.Clear();
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (SfDataGrid)bindable;
            if (oldValue is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= grid.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems) newItems.CollectionChanged += grid.OnItemsChanged;
            grid.Rebuild();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        /// <summary>Changes made off the UI thread are shown on it.</summary>
        internal void Rebuild()
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(Rebuild);
                return;
            }
            View.Records = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            swipeViews.Clear();
            rows.Children.Clear();
            rows.Children.Add(MakeRow(null, c => new Label { Text = c.HeaderText ?? c.MappingName, FontAttributes = FontAttributes.Bold }));
            foreach (var record in View.Records)
                rows.Children.Add(MakeRow(record, c => { var label = new Label(); label.SetBinding(Label.TextProperty, c.MappingName); return label; }));
        }

        private Grid MakeRow(object record, Func<GridColumn, View> cell)
        {
            var row = new Grid { HeightRequest = RowHeight, ColumnSpacing = 0, BindingContext = record };
            for (int i = 0; i < Columns.Count; i++)
            {
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                var view = cell(Columns[i]);
                Grid.SetColumn(view, i);
                row.Children.Add(view);
            }
            return row;
        }

        private object RecordAt(int rowIndex) => rowIndex == 0 ? null : View.Records[rowIndex - 1];

        private void EnsureRow(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex > View.Records.Count) throw new ArgumentOutOfRangeException(nameof(rowIndex), "The grid shows no such row.");
        }

        private static object ConvertText(string text, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (string.IsNullOrWhiteSpace(text) && (target != type || !target.IsValueType)) return target == typeof(string) ? text : null;
            if (target == typeof(string)) return text;
            if (target == typeof(bool)) return bool.Parse(text);
            if (target == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.CurrentCulture);
            var invariant = text.Trim().Replace(" ", string.Empty).Replace(',', '.');
            return Convert.ChangeType(decimal.Parse(invariant, NumberStyles.Number, CultureInfo.InvariantCulture), target, CultureInfo.InvariantCulture);
        }
    }
}

namespace Syncfusion.Data.Extensions
{
    /// <summary>Placeholder so that the app's `using Syncfusion.Data.Extensions;` compiles; the app uses nothing from it.</summary>
    internal static class NamespacePlaceholder { }
}
