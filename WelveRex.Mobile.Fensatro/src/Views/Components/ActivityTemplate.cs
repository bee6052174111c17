/*
 * Builds the view for one activity row: a bold description label plus two numeric inputs for day
 * and night hours, bound two-way to the binding context. The constructor builds the DataTemplate
 * once and keeps only the view inside the resulting ViewCell. That view then takes its bindings
 * from this ContentView's inherited binding context.
 */
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.TextInputLayout;
using WelveRex.Mobile.Fensatro.Controls;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// The row of an activity in PopupInputHour (a LigneActiviteViewModel as binding context): its
    /// description and its day and night hours.
    /// </summary>
    public class ActivityTemplate : ContentView
    {
        public static readonly BindableProperty ActivityProperty = BindableProperty.Create(nameof(Activity), typeof(object), typeof(ActivityTemplate));

        public object Activity
        {
            get => GetValue(ActivityProperty);
            set => SetValue(ActivityProperty, value);
        }

        public ActivityTemplate()
        {
            // The cast holds because the template's factory returns a ViewCell; the cell wrapper
            // is dropped and only its frame is kept as Content.
            Content = ((ViewCell)CreateHourItemTemplate().CreateContent()).View;
        }

        private static DataTemplate CreateHourItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // The star column takes whatever width the two fixed 65-unit columns leave: a
                // 330-unit-wide grid gives the label 200.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });

                var description = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18
                };
                // This is a nested path, so the label reads Description from the Activite object
                // of the row's binding context.
                description.SetBinding(Label.TextProperty, "Activite.Description");
                Grid.SetRow(description, 0);
                Grid.SetColumn(description, 0);
                grid.Children.Add(description);

                // Arguments are the column index, the hint text, the bound property path and the
                // StyleId.
                grid.Children.Add(CreateHourInput(1, "Jour", "Valeur", "activiteInputValue"));
                grid.Children.Add(CreateHourInput(2, "Nuit", "ValeurNuit", "activiteInputValue2"));

                var frame = new Frame
                {
                    Margin = new Thickness(2),
                    Content = grid
                };

                return new ViewCell { View = frame };
            });
        }

        private static SfTextInputLayout CreateHourInput(int column, string hint, string path, string styleId)
        {
            var input = new CustomSfNumericTextBox
            {
                StyleId = styleId,
                MaximumNumberDecimalDigits = 2
            };
            // TwoWay writes edited values back to the named property (Valeur or ValeurNuit) of the
            // row's binding context.
            input.SetBinding(SfNumericTextBox.ValueProperty, path, BindingMode.TwoWay);

            var layout = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.Transparent,
                WidthRequest = 20,
                LeadingViewPosition = ViewPosition.Inside,
                Hint = hint,
                InputView = input
            };
            // Every input sits in row 0 beside the label, in the column passed by the caller.
            Grid.SetColumn(layout, column);
            Grid.SetRow(layout, 0);
            return layout;
        }
    }
}
