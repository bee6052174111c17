using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.Border;
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Services;
using System;
using System.Reflection;
using WelveRex.Mobile.Fensatro.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputLaborTab : ContentView
    {
        private InputLaborTab ContentViewLaborTab;
        private SearchBar txtInputLaborLineFilter;
        private RefreshView refreshViewList;
        private SfListView lvListInputLaborLine;
        private DataTemplate RightSwipeTemplate;

        public InputLaborTab()
        {
            InitializeComponent();
            // Subscribed before BindingContext is set so the handler runs for the view model
            // assigned on the next line.
            BindingContextChanged += InputLaborTab_BindingContextChanged;
            // Each tab gets its own DI scope, so the view model resolved here is not shared with
            // other tabs.
            BindingContext = App.Services.CreateScope()?.ServiceProvider.GetRequiredService<InputLaborViewModel>();

            // Needs BindingContext to be an InputLaborViewModel already; a null ViewModel would
            // throw here.
            ViewModel.RaiseInputLaborModified += OnWipInputField_Modified; 
        }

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

            Behaviors.Add(new Behavior.InputLaborLineSearchBehavior());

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
                SelectionMode = SelectionMode.None,
                SelectionGesture = TouchGesture.Tap,
                SelectionBackgroundColor = primaryColor,
                AllowGroupExpandCollapse = false,
                IsStickyGroupHeader = true,
                AllowSwiping = true
            };
            lvListInputLaborLine.SetBinding(SfListView.ItemsSourceProperty, "ListInputLaborLines");
            lvListInputLaborLine.SetValue(Layout.PaddingProperty, new Thickness(15d));
            lvListInputLaborLine.SetBinding(SfListView.TapCommandProperty, "InputLaborLineTappedCommand");
            lvListInputLaborLine.SwipeEnded += ListView_SwipeEnded;

            RightSwipeTemplate = new DataTemplate(LoadRightSwipeTemplate);
            lvListInputLaborLine.RightSwipeTemplate = RightSwipeTemplate;
            lvListInputLaborLine.GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);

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
        }

        void InputLaborTab_BindingContextChanged(object sender, System.EventArgs e)
        {
            // Guards against a cleared BindingContext, where ViewModel would be null.
            if (BindingContext != null)
            {
                txtInputLaborLineFilter.BindingContext = ViewModel;
                ViewModel.RaiseNotActive += OnNotActive;
            }
            
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            Refresh();
        }

        private void RefreshList(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Take a clean version of input labor requirements
        /// </summary>
        public void Refresh()
        {
            // Blocks the calling thread until the view model has reloaded its lines; callers
            // include the UI thread via OnParentSet, the pull gesture and event handlers.
            ViewModel.InitInputLaborLinesAsync().GetAwaiter().GetResult();
            // Clears the pull-to-refresh spinner, also when the reload was not started by a pull,
            // so the indicator never stays on.
            refreshViewList.IsRefreshing = false;
        }



        private InputLaborViewModel ViewModel
        {
            get { return BindingContext as InputLaborViewModel; }
        }


        private void ListView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            // A right swipe gives a negative offset; only a drag past 100 units deletes, shorter
            // swipes just reveal the template.
            if (e.SwipeOffset < -100)
            {
                if (e.ItemData is InputLaborLine line)
                {
                    ViewModel.DeleteInputLaborLineCommand.Execute(line);
                }
            }

        }

        private async void OnWipInputField_Modified(object sender, ModifiedEventArgs<InputLaborLine> e)
        {
            // Proceeds only when DisplayingMessages returns true; otherwise no reload or tooltip
            // is shown.
            var msgResult = await MainPage.Current.DisplayingMessages();
            if (msgResult)
            {
                Refresh();
                Message message = Message.GetInstance(ResourcesManager.Language);
                await MainPage.Current.DisplayTooltip($"{message.GetString("Information")} { e.ModifiedType.ToString()} OK");
            }

        }



        private async void OnNotActive(object sender, ModifiedEventArgs<InputLaborLine> e)
        {
            var msgResult = await MainPage.Current.DisplayingMessages();
            if (msgResult)
            {
                bool confirm;
                Message message = Message.GetInstance(ResourcesManager.Language);
                string strMessage = $"{message.GetString("WorkshopOFNotActive")}";
                // Only a Yes answer reloads the lines; No leaves the current list as it is.
                confirm = await MainPage.Current.DisplayAlert(message.GetString("WarningTitle"), strMessage, message.GetString("Yes"), message.GetString("No"));
                if (confirm)
                {
                    Refresh();
                }
            }
        }
    }
}
