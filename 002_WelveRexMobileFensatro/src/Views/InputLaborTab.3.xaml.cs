using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    public partial class InputLaborTab : ContentView
    {
        #region properties

        private readonly SwipingEventArgs _originalEventArgs;

        private Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox _inputAmount;

        private SwipeTouchType _swipedDirection;

        #endregion properties

        #region constructor

        public InputLaborTab()
        {
            InitializeComponent();

            BindingContext = new InputLaborTabViewModel(Navigation);
        }

        #endregion constructor

        #region templates

        private DataTemplate CreateRightSwipeTemplate()
        {
            // The factory runs for each swipe view, so every line gets its own element tree.
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    HeightRequest = 35d,
                    WidthRequest = 35d,
                    BackgroundColor = Color.Transparent,
                    Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                    {
                        Source = "WelveRex.Mobile.Fensatro.Resources.Images.Delete.png"
                    }).ProvideValue(null)
                };
                Grid.SetColumn(deleteImage, 0);
                Grid.SetRow(deleteImage, 0);

                var innerGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                innerGrid.Children.Add(deleteImage);

                // The 5 margin insets the red block from the line's edges, and Fill stretches it
                // over the whole swipe area.
                var outerGrid = new Grid
                {
                    Padding = new Thickness(1d),
                    Margin = new Thickness(5d),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                outerGrid.Children.Add(innerGrid);

                return outerGrid;
            });
        }

        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Padding = new Thickness(10d),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = LookupColor("Gray-400")
                };
                // "Key" binds to the group's key, so the header shows whatever value the lines
                // were grouped by.
                headerLabel.SetBinding(Label.TextProperty, "Key");
                // Unlike the text colour, the background follows the "Gray-200" resource
                // dynamically, so a theme change updates existing headers.
                headerLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-200");

                return headerLabel;
            });
        }

        /// <summary>
        /// Resolves a colour once from the view's own resources, then the application's, falling
        /// back to Color.Default when the key is absent or the entry isn't a Color. A later change
        /// to the resource won't reach a label built with this value.
        /// </summary>
        private Color LookupColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value) && value is Color localColor)
                return localColor;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value) && value is Color appColor)
                return appColor;

            return Color.Default;
        }

        #endregion templates
    }
}
