/*
 * Builds a DataTemplate for the popup's left swipe action, with the RG0010 warning turned off for
 * the file and back on at its end. The template nests three views: an outer red grid that fills
 * the swipe area, a centered inner grid, and a 35 by 35 delete image.
 */
#pragma warning disable RG0010
using Syncfusion.Data.Extensions;
using WelveRex.Mobile.Fensatro.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelveRex.Mobile.Fensatro.Services;

namespace WelveRex.Mobile.Fensatro.Views
{
    public partial class CreateDeliveryOrder : AwaitableRgPopup
    {
        // Content of the left swipe template: a red cell holding the delete icon.
        private static DataTemplate CreateLeftSwipeTemplate()
        {
            // The factory lambda runs for each instantiation, so every swiped item gets its own
            // view tree instead of sharing one.
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    HeightRequest = 35d,
                    WidthRequest = 35d,
                    BackgroundColor = Color.Transparent,
                    Source = (ImageSource)new ImageResourceExtension
                    {
                        // ProvideValue is called with a null service provider because it runs
                        // outside XAML, and its result is cast to ImageSource.
                        Source = "WelveRex.Mobile.Fensatro.Resources.Images.Delete.png"
                    }.ProvideValue(null)
                };
                Grid.SetColumn(deleteImage, 0);
                Grid.SetRow(deleteImage, 0);

                // Centering this inner grid keeps the icon at its requested size while the outer
                // grid stretches.
                var iconGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                iconGrid.Children.Add(deleteImage);

                // A margin of 5 and padding of 1 inset the red background from the item's edges.
                var swipeGrid = new Grid
                {
                    Padding = new Thickness(1d),
                    Margin = new Thickness(5d),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                swipeGrid.Children.Add(iconGrid);

                return swipeGrid;
            });
        }
    }
}
#pragma warning restore RG0010
