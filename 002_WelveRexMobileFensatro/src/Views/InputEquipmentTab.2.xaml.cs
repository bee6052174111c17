using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using WelveRex.Mobile.Fensatro.Behavior;
using WelveRex.Mobile.Fensatro.Converters;
using WelveRex.Mobile.Fensatro.Helpers;
using WelveRex.Mobile.Fensatro.Models;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.Border;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputEquipmentTab : ContentView
    {
        private InputEquipmentTab ContentViewEquipmentTab;
        private SearchBar txtInputEquipmentLineFilter;
        private RefreshView refreshViewList;
        private SfListView lvListInputEquipmentLine;
        private DataTemplate RightSwipeTemplate;

        /// <summary>
        /// Constructor order matters: the view tree is built first, then the view model is resolved
        /// and set as binding context so the bindings pick it up.
        /// </summary>
        public InputEquipmentTab()
        {
            InitializeComponent();
            // The view model is resolved on the main thread, and .Result blocks until it is
            // available.
            InputEquipmentViewModel = MainThread.InvokeOnMainThreadAsync(() => AppIoC.ServiceProvider.GetRequiredService<InputEquipmentViewModel>()).Result;
            this.BindingContext = InputEquipmentViewModel;

            // ContentViewEquipmentTab is this view itself, so this assignment replaces the layout
            // set at the end of InitializeComponent with the view itself.
            Content = ContentViewEquipmentTab;
        }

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

            Behaviors.Add(new InputEquipmentLineSearchBehavior());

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

            RightSwipeTemplate = new DataTemplate(LoadRightSwipeTemplate);
            lvListInputEquipmentLine.RightSwipeTemplate = RightSwipeTemplate;
            lvListInputEquipmentLine.GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);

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
        }

        /// <summary>
        /// Resources on this view are checked first, then the application resources; an unknown key
        /// throws from the application dictionary.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private async void RefreshList(object sender, EventArgs e)
        {
            await InputEquipmentViewModel.RefreshEquipmentLineList();
            // Clears the spinner only after the service refresh finishes; if the refresh throws,
            // IsRefreshing stays true.
            refreshViewList.IsRefreshing = false;
        }

        void ListView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            var thisItemNo = "";
            bool isFavorite = false;
            var searchViewModel = InputEquipmentViewModel;

            // A DoFavorite item overrides the item number and marks the favorite flag; any other
            // item leaves the number empty.
            if (e.DataItem is InputEquipmentLine)
            {
                var item = (InputEquipmentLine)e.DataItem;
                thisItemNo = item.itemNo;
            }

            var doFavorite = e.DataItem as DoFavorite;
            if (doFavorite != null)
            {
                var item = doFavorite;
                thisItemNo = item.itemNo;
                isFavorite = true;
            }

            searchViewModel.CloseSwipeCommand?.Execute(e);
            Debug.WriteLine("Swipe - thisItemNo = {0} ", thisItemNo);
            var listEquipmentLine = InputEquipmentViewModel.ListInputEquipmentLines;

            // Lines are matched by item number, so the first line with that number is taken; no
            // match means no swipe command runs.
            int index = listEquipmentLine.ToList().FindIndex(x => x.itemNo == thisItemNo);
            if(index!=-1)
                searchViewModel.EquipmentLineSwippedCommand.Execute(GlobalFunctions.GlobalFunctions.GetInputEquipmentLineFromDTO(listEquipmentLine[index]));
        }
    }
}
