/*
 * Builds in code the templates of the labor input list: a red swipe background with a delete icon,
 * a bold group header showing the group's key, and the row of a line with its day and action
 * buttons. Each row button comes from CreateRowButton, which takes its command from the list's
 * binding context (the view model) and its parameter from the row's line. Colors either come from
 * LookupColor once, when an element is built, or are set as dynamic resources so that later
 * resource changes reach the element.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    public partial class InputLaborTab : ContentView
    {
        #region properties

        private Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox _inputAmount;

        #endregion properties

        #region templates

        /// <summary>
        /// The factory builds a fresh image and grids each time the template is loaded, since one
        /// element cannot sit in two parents.
        /// </summary>
        private DataTemplate CreateRightSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    HeightRequest = 35d,
                    WidthRequest = 35d,
                    BackgroundColor = Color.Transparent,
                    Source = (ImageSource)new ImageResourceExtension
                    {
                        Source = "WelveRex.Mobile.Fensatro.Resources.Images.Delete.png"
                    }.ProvideValue(null)
                };
                // Row and column 0 are the defaults; setting them keeps the image in the inner
                // grid's only cell.
                Grid.SetColumn(deleteImage, 0);
                Grid.SetRow(deleteImage, 0);

                // Centering the inner grid inside the filling outer grid keeps the icon in the
                // middle, whatever size the swipe area takes.
                var innerGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                innerGrid.Children.Add(deleteImage);

                // The outer grid fills the swipe area with the red background, inset by a 5-unit
                // margin from the row's edges.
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
                // "Key" is read from the header's binding context, the group, so each header shows
                // its group's key.
                headerLabel.SetBinding(Label.TextProperty, "Key");
                // Dynamic, so the background follows later changes to "Gray-200", while the text
                // color above is read only once.
                headerLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-200");

                return headerLabel;
            });
        }

        /// <summary>
        /// The view's own resources win over the application's; a key that is missing, or not a
        /// Color, in both yields Color.Default.
        /// </summary>
        private Color LookupColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value) && value is Color localColor)
                return localColor;

            // A "Gray-400" entry on the view that is not a Color falls through to this application
            // lookup.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value) && value is Color appColor)
                return appColor;

            return Color.Default;
        }

        /// <summary>
        /// The row of a line: the employee and the week's total, then the seven days, each with its
        /// hours (a tap opens them) over the copy of the day to the week and to the other
        /// employees, then the copy of the week to the other employees and the line's tasks. The
        /// commands are the view model's, the list's binding context; days before the worksite's
        /// start are hidden.
        /// </summary>
        private object LoadItemTemplate()
        {
            var description = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.StartAndExpand };
            description.SetBinding(Label.TextProperty, "Description");
            var weekTotal = new Label { FontAttributes = FontAttributes.Bold };
            // Entry 7, after the seven days, gives the week's total; for example, 37.5 hours shows
            // as "Total 37.50".
            weekTotal.SetBinding(Label.TextProperty, new Binding("Jours[7].HeuresTotales", stringFormat: "Total {0:F2}"));

            var days = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            string[] dayNames = { "Lu", "Ma", "Mer", "Je", "Ve", "Sa", "Di" };
            // Index 0 to 6 ties each name to Jours[index], EnabledDay{index} and the day passed to
            // the commands.
            for (short index = 0; index < dayNames.Length; index++)
            {
                var day = new StackLayout { Spacing = 0d };
                // The source is the list, because the row's own context is the line; for example,
                // EnabledDay3 shows or hides "Je".
                day.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.EnabledDay" + index, source: lvListInputLaborLine));
                day.Children.Add(new Label { Text = dayNames[index], HorizontalTextAlignment = TextAlignment.Center });
                // The button gets no fixed text; the day's hours are bound instead, so 8 shows as
                // "8.00".
                var hours = CreateRowButton(null, "ShowPopupHourCommand", index);
                hours.SetBinding(Button.TextProperty, new Binding("Jours[" + index + "].HeuresTotales", stringFormat: "{0:F2}"));
                day.Children.Add(hours);
                day.Children.Add(CreateRowButton("Sem.", "CopyDayCommand", index));
                day.Children.Add(CreateRowButton("Tous", "CopyDayToOthersCommand", index));
                days.Children.Add(day);
            }

            var actions = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            // With no day, the command gets the line alone.
            actions.Children.Add(CreateRowButton("Copier la semaine", "CopyWeekCommand", null));
            actions.Children.Add(CreateRowButton("Tâches", "OpenTaskCommand", null));

            var header = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { description, weekTotal } };
            return new Frame { Padding = new Thickness(5d), Content = new StackLayout { Spacing = 0d, Children = { header, days, actions } } };
        }

        /// <summary>
        /// Instance shortcut passing this tab and its list to the shared builder.
        /// </summary>
        private Button CreateRowButton(string text, string command, short? day) => CreateRowButton(this, lvListInputLaborLine, text, command, day);

        /// <summary>
        /// A button of a tab's row running a command of the view model of the tab's list: on the
        /// line, or on the line and a day (the array that MultiBindToArray makes, the day as a
        /// short). The equipment tab's rows use it too.
        /// </summary>
        internal static Button CreateRowButton(ContentView tab, Syncfusion.ListView.XForms.SfListView list, string text, string command, short? day)
        {
            var button = new Button { Text = text, FontSize = 12d, Padding = new Thickness(2d, 0d), HeightRequest = 28d, BackgroundColor = Color.Transparent };
            button.SetDynamicResource(Button.TextColorProperty, "Primary");
            button.SetBinding(Button.CommandProperty, new Binding("BindingContext." + command, source: list));
            // With a day, the parameter combines the line and the day, a constant short read from
            // its own source by path "."; the tab's Resources must hold "MultiBindToArray", or the
            // lookup throws.
            if (day == null)
                button.SetBinding(Button.CommandParameterProperty, ".");
            else
                button.SetBinding(Button.CommandParameterProperty, new MultiBinding { Bindings = { new Binding("."), new Binding(".", source: day.Value) }, Converter = (IMultiValueConverter)tab.Resources["MultiBindToArray"] });
            return button;
        }

        #endregion templates
    }
}
