/*
 * Builds the labor tab in code: a search bar over a pull-to-refresh list sorted by Description,
 * plus a search behavior that finds both controls by name.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.Border;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelveRex.Mobile.Fensatro.Views
{
    public partial class InputLaborTab : ContentView
    {
        private InputLaborTab ContentViewLaborTab;
        private SearchBar txtInputLaborLineFilter;
        private RefreshView refreshViewList;
        private SfListView lvListInputLaborLine;
        private DataTemplate RightSwipeTemplate;

        /// <summary>
        /// "Primary" must resolve to a Color here or app-wide, or the cast throws.
        /// </summary>
        private void InitializeComponent()
        {
            ContentViewLaborTab = this;
            StyleId = "ContentViewLaborTab";

            var styles = new ResourceDictionary();
            styles.SetAndLoadSource(new Uri("../Styles.xaml;assembly=WelveRex.Mobile.Fensatro", UriKind.RelativeOrAbsolute), "Views/Styles.xaml", typeof(InputLaborTab).GetTypeInfo().Assembly, null);

            var avatarViewStyle = new Style(typeof(SfAvatarView));
            avatarViewStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            avatarViewStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            avatarViewStyle.Setters.Add(new Setter { Property = SfAvatarView.WidthRequestProperty, Value = 50d });
            avatarViewStyle.Setters.Add(new Setter { Property = SfAvatarView.HeightRequestProperty, Value = 50d });
            avatarViewStyle.Setters.Add(new Setter { Property = SfBorder.BorderWidthProperty, Value = 0d });

            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(styles);
            resources.Add("MultiBindToArray", new Converters.MultiBindToArray());
            resources.Add("ByteArrayToImage", new Converters.ByteArrayToImageSourceConverter());
            resources.Add("DescriptionSort", new Comparers.DescriptionSortComparer());
            resources.Add("AvatarViewStyle", avatarViewStyle);
            Resources = resources;

            object primary;
            if (!Resources.TryGetValue("Primary", out primary))
            {
                Application.Current.Resources.TryGetValue("Primary", out primary);
            }
            var primaryColor = (Color)primary;

            txtInputLaborLineFilter = new SearchBar
            {
                StyleId = "txtInputLaborLineFilter",
                Placeholder = "Search",
                FontSize = 14d
            };
            txtInputLaborLineFilter.SetBinding(VisualElement.IsVisibleProperty, "IsSearchVisible");

            refreshViewList = new RefreshView
            {
                StyleId = "refreshViewList",
                RefreshColor = primaryColor
            };
            refreshViewList.Refreshing += RefreshList;

            lvListInputLaborLine = new SfListView
            {
                StyleId = "lvListInputLaborLine",
                ItemSize = 160d,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                SelectionGesture = TouchGesture.Tap,
                SelectionBackgroundColor = primaryColor,
                AllowGroupExpandCollapse = false,
                IsStickyGroupHeader = true,
                AllowSwiping = true
            };
            lvListInputLaborLine.SetBinding(SfListView.ItemsSourceProperty, "ListInputLaborLines");
            lvListInputLaborLine.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15d));
            lvListInputLaborLine.SetBinding(SfListView.TapCommandProperty, "InputLaborLineTappedCommand");
            lvListInputLaborLine.SwipeEnded += ListView_SwipeEnded;

            RightSwipeTemplate = CreateRightSwipeTemplate();
            lvListInputLaborLine.RightSwipeTemplate = RightSwipeTemplate;
            lvListInputLaborLine.GroupHeaderTemplate = CreateGroupHeaderTemplate();

            var dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor
            {
                PropertyName = "Description",
                Direction = Syncfusion.DataSource.ListSortDirection.Ascending
            });
            lvListInputLaborLine.DataSource = dataSource;

            lvListInputLaborLine.ItemTemplate = new DataTemplate(LoadItemTemplate);

            refreshViewList.Content = lvListInputLaborLine;

            var layout = new StackLayout();
            layout.Children.Add(txtInputLaborLineFilter);
            layout.Children.Add(refreshViewList);
            Content = layout;

            // The search behaviour finds the list and the search bar by name.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("txtInputLaborLineFilter", txtInputLaborLineFilter);
            nameScope.RegisterName("lvListInputLaborLine", lvListInputLaborLine);
            Behaviors.Add(new Behavior.InputLaborLineSearchBehavior());
        }
    }
}
