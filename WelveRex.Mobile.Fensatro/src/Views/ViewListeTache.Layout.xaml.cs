/*
 * Builds the task-selection popup in code: bound header, search bar, task list and floating edit
 * button.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelveRex.Mobile.Fensatro.Views {
    
    
    public partial class ViewListeTache : AwaitableRgPopup {
        
        /// <summary>
        /// Each row's template loader receives the enclosing views and this popup.
        /// </summary>
        private void InitializeComponent() {
            var searchBar = new SearchBar();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("SelectTaskList", this);
            if (this.StyleId == null) {
                this.StyleId = "SelectTaskList";
            }
            nameScope.RegisterName("searchBox", searchBar);
            if (searchBar.StyleId == null) {
                searchBar.StyleId = "searchBox";
            }
            this.SelectTaskList = this;
            this.searchBox = searchBar;
            this.Title = "Sélection de tâches";

            var scaleAnimation = new ScaleAnimation();
            scaleAnimation.PositionIn = MoveAnimationOptions.Center;
            scaleAnimation.PositionOut = MoveAnimationOptions.Center;
            scaleAnimation.ScaleIn = 1.2;
            scaleAnimation.ScaleOut = 0.8;
            scaleAnimation.DurationIn = 200;
            scaleAnimation.DurationOut = 200;
            scaleAnimation.EasingIn = Easing.SinOut;
            scaleAnimation.EasingOut = Easing.SinIn;
            scaleAnimation.HasBackgroundAnimation = true;
            this.Animation = scaleAnimation;

            var frame = new Frame();
            frame.Margin = new Thickness(10);
            frame.Padding = new Thickness(0);

            var mainLayout = new StackLayout();
            mainLayout.VerticalOptions = LayoutOptions.StartAndExpand;
            mainLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
            mainLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-200");
            mainLayout.Margin = new Thickness(0);
            mainLayout.Padding = new Thickness(0);

            var headerLayout = new StackLayout();
            headerLayout.Padding = new Thickness(10);
            headerLayout.Margin = new Thickness(0);
            headerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");

            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

            var backButton = new Button();
            Grid.SetRow(backButton, 0);
            Grid.SetColumn(backButton, 0);
            backButton.FontSize = 13;
            backButton.VerticalOptions = LayoutOptions.Center;
            backButton.Text = (string)Application.Current.Resources["ArrowLeftIcon"];
            backButton.FontFamily = (string)Application.Current.Resources["FontIcons"];
            backButton.TextColor = Color.White;
            backButton.Clicked += this.BtnBack_Clicked;
            backButton.BackgroundColor = Color.Transparent;
            backButton.IsVisible = Device.RuntimePlatform != Device.Android;
            headerGrid.Children.Add(backButton);

            var titleLabel = new Label();
            Grid.SetColumn(titleLabel, 1);
            Grid.SetRow(titleLabel, 0);
            titleLabel.HorizontalOptions = LayoutOptions.Center;
            titleLabel.VerticalOptions = LayoutOptions.Center;
            titleLabel.TextColor = Color.White;
            titleLabel.FontSize = 14;
            titleLabel.FontAttributes = FontAttributes.Bold;
            titleLabel.SetBinding(Label.TextProperty, new Binding("LibelleMOML"));
            headerGrid.Children.Add(titleLabel);

            headerLayout.Children.Add(headerGrid);
            mainLayout.Children.Add(headerLayout);

            searchBar.Placeholder = "Recherche tâche";
            searchBar.FontSize = 14;
            searchBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchVisible"));
            mainLayout.Children.Add(searchBar);

            var contentLayout = new AbsoluteLayout();
            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            var listGrid = new Grid();
            listGrid.Padding = new Thickness(10);

            var taskList = new CollectionView();
            taskList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("LigneSaisie.ListeLigne"));
            taskList.EmptyView = "Aucune tâche à afficher";
            var itemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
            itemsLayout.ItemSpacing = 20;
            taskList.ItemsLayout = itemsLayout;

            var itemTemplate = new DataTemplate();
            var templateLoader = new TaskRowTemplate();
            templateLoader.parentValues = new object[] {
                        itemTemplate,
                        taskList,
                        listGrid,
                        contentLayout,
                        mainLayout,
                        frame,
                        this};
            templateLoader.root = this;
            ((IDataTemplate)itemTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
            taskList.ItemTemplate = itemTemplate;
            listGrid.Children.Add(taskList);
            contentLayout.Children.Add(listGrid);

            var editButton = new ImageButton();
            editButton.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            editButton.IsOpaque = false;
            editButton.Padding = new Thickness(15);
            editButton.CornerRadius = 35;
            AbsoluteLayout.SetLayoutFlags(editButton, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(editButton, new Rectangle(0.95, 0.95, 70, 70));
            editButton.Clicked += this.OpenTaskSelect;

            var penIcon = new FontImageSource();
            penIcon.Glyph = (string)Application.Current.Resources["PenIcon"];
            penIcon.Size = 20;
            penIcon.Color = (Color)Application.Current.Resources["Gray-White"];
            penIcon.FontFamily = (string)Application.Current.Resources["FontIcons"];
            editButton.Source = penIcon;

            contentLayout.Children.Add(editButton);
            mainLayout.Children.Add(contentLayout);
            frame.Content = mainLayout;
            this.Content = frame;
        }
    }
}
