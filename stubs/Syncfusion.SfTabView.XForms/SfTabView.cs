// Stand-in for Syncfusion's SfTabView and SfTabItem (Syncfusion.SfTabView.XForms), written from the app's callers.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public enum TabHeaderPosition { Top, Bottom }
    public enum OverflowMode { Scroll, DropDown, CenterButton }
    public enum TabDisplayMode { Default, NoHeader }

    public class SelectionChangedEventArgs : EventArgs
    {
        /// <summary>Index in Items, hidden items included.</summary>
        public int Index { get; internal set; }
        /// <summary>Title of the selected item.</summary>
        public string Name { get; internal set; }
    }

    public class SelectionIndicatorSettings
    {
        public Color Color { get; set; }
    }

    public class CenterButtonSettings
    {
        public double Height { get; set; }
        public double Width { get; set; }
    }

    /// <summary>One tab: a header (Title; hidden with IsVisible=false) and its Content.</summary>
    public class SfTabItem : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfTabItem), null, propertyChanged: (b, o, n) => (((SfTabItem)b).Parent as SfTabView)?.BuildHeader());
        public static readonly BindableProperty SelectionColorProperty = BindableProperty.Create(nameof(SelectionColor), typeof(Color), typeof(SfTabItem), Color.Default);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color SelectionColor { get => (Color)GetValue(SelectionColorProperty); set => SetValue(SelectionColorProperty, value); }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsVisibleProperty.PropertyName) (Parent as SfTabView)?.BuildHeader();
        }
    }

    /// <summary>
    /// A header bar (a Button per visible item, plus CenterButtonView in the middle when OverflowMode is
    /// CenterButton) and the items, of which only the selected one is laid out. Every item stays a child,
    /// so all of them get the BindingContext. SelectTab(i) is what a finger tapping a header does.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class SfTabView : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged());
        /// <summary>
        /// VisibleHeaderCount is stored but never read here, and each visible item gets a header
        /// button with an equal share of the width. Syncfusion's control fits that many headers
        /// into the visible header area.
        /// </summary>
        public static readonly BindableProperty VisibleHeaderCountProperty = BindableProperty.Create(nameof(VisibleHeaderCount), typeof(int), typeof(SfTabView), -1);
        /// <summary>
        /// EnableSwiping is only stored. This stub has no swipe gesture, so only a header tap or
        /// code changes the tab. Syncfusion's tab view, when this is true, moves to the
        /// neighbouring tab on a horizontal swipe over the content.
        /// </summary>
        public static readonly BindableProperty EnableSwipingProperty = BindableProperty.Create(nameof(EnableSwiping), typeof(bool), typeof(SfTabView), true);
        public static readonly BindableProperty TabHeaderPositionProperty = BindableProperty.Create(nameof(TabHeaderPosition), typeof(TabHeaderPosition), typeof(SfTabView), TabHeaderPosition.Top, propertyChanged: (b, o, n) => ((SfTabView)b).PlaceHeader());
        public static readonly BindableProperty OverflowModeProperty = BindableProperty.Create(nameof(OverflowMode), typeof(OverflowMode), typeof(SfTabView), OverflowMode.Scroll, propertyChanged: (b, o, n) => ((SfTabView)b).BuildHeader());
        public static readonly BindableProperty DisplayModeProperty = BindableProperty.Create(nameof(DisplayMode), typeof(TabDisplayMode), typeof(SfTabView), TabDisplayMode.Default, propertyChanged: (b, o, n) => ((SfTabView)b).header.IsVisible = (TabDisplayMode)n != TabDisplayMode.NoHeader);
        public static readonly BindableProperty CenterButtonViewProperty = BindableProperty.Create(nameof(CenterButtonView), typeof(View), typeof(SfTabView), null, propertyChanged: (b, o, n) => ((SfTabView)b).BuildHeader());
        /// <summary>
        /// SelectionIndicatorSettings, like SfTabItem.SelectionColor, is never drawn in this stub,
        /// so the selected header looks like the others. Syncfusion's control marks the selected
        /// tab with an indicator in that colour.
        /// </summary>
        public static readonly BindableProperty SelectionIndicatorSettingsProperty = BindableProperty.Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), typeof(SfTabView), null);
        public static readonly BindableProperty CenterButtonSettingsProperty = BindableProperty.Create(nameof(CenterButtonSettings), typeof(CenterButtonSettings), typeof(SfTabView), null);

        private readonly StackLayout header = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public SfTabView()
        {
            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Children.Add(header);
            PlaceHeader();
            Items.CollectionChanged += OnItemsChanged;
        }

        public ObservableCollection<SfTabItem> Items { get; } = new ObservableCollection<SfTabItem>();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public int VisibleHeaderCount { get => (int)GetValue(VisibleHeaderCountProperty); set => SetValue(VisibleHeaderCountProperty, value); }
        public bool EnableSwiping { get => (bool)GetValue(EnableSwipingProperty); set => SetValue(EnableSwipingProperty, value); }
        public TabHeaderPosition TabHeaderPosition { get => (TabHeaderPosition)GetValue(TabHeaderPositionProperty); set => SetValue(TabHeaderPositionProperty, value); }
        public OverflowMode OverflowMode { get => (OverflowMode)GetValue(OverflowModeProperty); set => SetValue(OverflowModeProperty, value); }
        public TabDisplayMode DisplayMode { get => (TabDisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
        public View CenterButtonView { get => (View)GetValue(CenterButtonViewProperty); set => SetValue(CenterButtonViewProperty, value); }
        public SelectionIndicatorSettings SelectionIndicatorSettings { get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty); set => SetValue(SelectionIndicatorSettingsProperty, value); }
        public CenterButtonSettings CenterButtonSettings { get => (CenterButtonSettings)GetValue(CenterButtonSettingsProperty); set => SetValue(CenterButtonSettingsProperty, value); }

        /// <summary>Raised after SelectedIndex changed, by a tap or from code; the TwoWay binding has been written first.</summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>Gesture: a finger taps the header of item index (it must be visible).</summary>
        public void SelectTab(int index)
        {
            if (index < 0 || index >= Items.Count || !Items[index].IsVisible || DisplayMode == TabDisplayMode.NoHeader)
                throw new ArgumentOutOfRangeException(nameof(index), "No visible tab header has this index.");
            SelectedIndex = index;
        }

        private void OnSelectedIndexChanged()
        {
            ShowSelected();
            int index = SelectedIndex;
            if (index >= 0 && index < Items.Count)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Index = index, Name = Items[index].Title });
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.OldItems?.Cast<SfTabItem>() ?? Enumerable.Empty<SfTabItem>()) Children.Remove(item);
            foreach (var item in e.NewItems?.Cast<SfTabItem>() ?? Enumerable.Empty<SfTabItem>())
            {
                SetRow(item, 1);
                Children.Add(item);
            }
            ShowSelected();
            BuildHeader();
        }

        private void PlaceHeader() => SetRow(header, TabHeaderPosition == TabHeaderPosition.Bottom ? 2 : 0);

        /// <summary>Only the selected item is laid out; the others stay children at zero size.</summary>
        private void ShowSelected() => InvalidateLayout();

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            for (int i = 0; i < Items.Count; i++)
                if (i != SelectedIndex) Items[i].Layout(new Rectangle(x, y, 0, 0));
        }

        internal void BuildHeader()
        {
            header.Children.Clear();
            var visible = Items.Where(i => i.IsVisible).ToList();
            for (int n = 0; n < visible.Count; n++)
            {
                if (OverflowMode == OverflowMode.CenterButton && CenterButtonView != null && n == (visible.Count + 1) / 2)
                    header.Children.Add(CenterButtonView);
                var item = visible[n];
                var button = new Button { Text = item.Title, HorizontalOptions = LayoutOptions.FillAndExpand };
                button.Clicked += (s, e) => SelectTab(Items.IndexOf(item));
                header.Children.Add(button);
            }
            if (OverflowMode == OverflowMode.CenterButton && CenterButtonView != null && !header.Children.Contains(CenterButtonView))
                header.Children.Add(CenterButtonView);
        }
    }
}
