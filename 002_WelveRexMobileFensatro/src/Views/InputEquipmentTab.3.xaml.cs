using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    public partial class InputEquipmentTab : ContentView
    {
        private static DataTemplate CreateRightSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    HeightRequest = 35,
                    WidthRequest = 35,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetColumn(deleteImage, 0);
                Grid.SetRow(deleteImage, 0);
                // ProvideValue is called with a null service provider, so the extension must
                // resolve the embedded resource from the Source path alone; the path has to match
                // the resource's full manifest name.
                deleteImage.Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                {
                    Source = "WelveRex.Mobile.Fensatro.Resources.Images.Delete.png"
                }).ProvideValue(null);

                var imageGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                imageGrid.Children.Add(deleteImage);

                var swipeGrid = new Grid
                {
                    Padding = new Thickness(1),
                    Margin = new Thickness(5),
                    BackgroundColor = Color.FromHex("#DC595F"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                swipeGrid.Children.Add(imageGrid);
                return swipeGrid;
            });
        }

        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Padding = new Thickness(10)
                };
                headerLabel.SetBinding(Label.TextProperty, "Key");
                // A dynamic resource, unlike the one-time text colour lookup below, updates the
                // background when Gray-200 changes at runtime.
                headerLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-200");
                headerLabel.FontAttributes = FontAttributes.Bold;
                headerLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                object textColor;
                // The view's own resources are checked first, then the application's; if neither
                // defines Gray-400, the label keeps its default text colour rather than failing.
                if (Resources.TryGetValue("Gray-400", out textColor)
                    || (Application.Current != null && Application.Current.Resources.TryGetValue("Gray-400", out textColor)))
                {
                    // The cast assumes Gray-400 is stored as a Color, and throws if it holds
                    // another type.
                    headerLabel.TextColor = (Color)textColor;
                }
                return headerLabel;
            });
        }
    }
}
