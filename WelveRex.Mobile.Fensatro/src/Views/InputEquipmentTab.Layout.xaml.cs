/*
 * Builds the equipment tab in code: a search bar above a pull-to-refresh, swipeable, grouped list
 * sorted by Description. The controls are registered by name so the search behaviour can find
 * them.
 */
using System;
using WelveRex.Mobile.Fensatro.Behavior;
using WelveRex.Mobile.Fensatro.Converters;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelveRex.Mobile.Fensatro.Views
{
    public partial class InputEquipmentTab : ContentView
    {
        private InputEquipmentTab ContentViewEquipmentTab;
        private SearchBar txtInputEquipmentLineFilter;
        private RefreshView refreshViewList;
        private SfListView lvListInputEquipmentLine;
        private DataTemplate RightSwipeTemplate;

        private void InitializeComponent()
        {
            var styles = new ResourceDictionary();
            styles.SetAndLoadSource(new Uri("../Styles.xaml;assembly=WelveRex.Mobile.Fensatro", UriKind.RelativeOrAbsolute), "Views/Styles.xaml", typeof(InputEquipmentTab).Assembly, null);

            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(styles);
            resources.Add("MultiBindToArray", new MultiBindToArray());
            resources.Add("ByteArrayToImage", new ByteArrayToImageSourceConverter());

            var avatarViewStyle = new Style(typeof(SfAvatarView));
            avatarViewStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            avatarViewStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            avatarViewStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 50d });
            avatarViewStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            avatarViewStyle.Setters.Add(new Setter { Property = SfBorder.BorderWidthProperty, Value = 0d });
            resources.Add("AvatarViewStyle", avatarViewStyle);

            ContentViewEquipmentTab = this;
            if (StyleId == null)
                StyleId = "ContentViewEquipmentTab";
            Resources = resources;

            txtInputEquipmentLineFilter = new SearchBar
            {
                StyleId = "txtInputEquipmentLineFilter",
                VerticalOptions = LayoutOptions.StartAndExpand,
                Placeholder = "Search",
                FontSize = 14d
            };
            txtInputEquipmentLineFilter.SetBinding(VisualElement.IsVisibleProperty, "IsSearchVisible");

            refreshViewList = new RefreshView { StyleId = "refreshViewList" };
            refreshViewList.Refreshing += RefreshList;
            refreshViewList.RefreshColor = (Color)FindResource("Primary");

            lvListInputEquipmentLine = new SfListView
            {
                StyleId = "lvListInputEquipmentLine",
                Padding = new Thickness(15d),
                ItemSize = 160d,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                SelectionGesture = TouchGesture.Tap,
                SelectionBackgroundColor = (Color)FindResource("Primary"),
                AllowGroupExpandCollapse = false,
                IsStickyGroupHeader = true,
                AllowSwiping = true
            };
            lvListInputEquipmentLine.SetBinding(SfListView.ItemsSourceProperty, "ListInputEquipmentLines");
            lvListInputEquipmentLine.SetBinding(SfListView.TapCommandProperty, "InputEquipmentLineTappedCommand");
            lvListInputEquipmentLine.SwipeEnded += ListView_SwipeEnded;

            RightSwipeTemplate = CreateRightSwipeTemplate();
            lvListInputEquipmentLine.RightSwipeTemplate = RightSwipeTemplate;
            lvListInputEquipmentLine.GroupHeaderTemplate = CreateGroupHeaderTemplate();

            var dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor
            {
                PropertyName = "Description",
                Direction = Syncfusion.DataSource.ListSortDirection.Ascending
            });
            lvListInputEquipmentLine.DataSource = dataSource;
            lvListInputEquipmentLine.ItemTemplate = new DataTemplate(LoadItemTemplate);

            refreshViewList.Content = lvListInputEquipmentLine;

            var layout = new StackLayout();
            layout.Children.Add(txtInputEquipmentLineFilter);
            layout.Children.Add(refreshViewList);
            Content = layout;

            // The search behaviour finds the list and the search bar by name.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("txtInputEquipmentLineFilter", txtInputEquipmentLineFilter);
            nameScope.RegisterName("lvListInputEquipmentLine", lvListInputEquipmentLine);
            Behaviors.Add(new InputEquipmentLineSearchBehavior());
        }

        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            // If the view's own dictionary lacks the key, the app-wide dictionary is used; a key
            // missing from both makes the indexer throw.
            return Application.Current.Resources[key];
        }
    }
}
