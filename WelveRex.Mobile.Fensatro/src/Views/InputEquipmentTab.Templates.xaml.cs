/*
 * Builds, in code, the display templates of the equipment input list: a red swipe cell with a
 * delete icon, a bold group header bound to the group's Key, and the row of an equipment line. The
 * row reads its values from the line's Jours entries, where indexes 0 to 6 are the days and index
 * 7 holds the week's totals. The row's buttons come from the shared helper of InputLaborTab, given
 * this view and the equipment list.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    public partial class InputEquipmentTab : ContentView
    {
        /// <summary>
        /// Static because it reads no view state. Nothing in the cell is bound, so the same red
        /// cell with its 35 by 35 icon serves every item.
        /// </summary>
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
                deleteImage.Source = (ImageSource)new ImageResourceExtension
                {
                    Source = "WelveRex.Mobile.Fensatro.Resources.Images.Delete.png"
                }.ProvideValue(null);

                // The inner grid centres the icon, while the outer grid fills the swipe area; its
                // margin of 5 and padding of 1 inset the red block from the row's edges.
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

        /// <summary>
        /// An instance method because it reads this view's Resources. The background is a dynamic
        /// resource, so it follows later changes to Gray-200.
        /// </summary>
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Padding = new Thickness(10)
                };
                headerLabel.SetBinding(Label.TextProperty, "Key");
                headerLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-200");
                headerLabel.FontAttributes = FontAttributes.Bold;
                headerLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                // The text colour is looked up once per label, first in the view's resources, then
                // in the application's. If neither holds Gray-400, the label keeps its default
                // colour. A value that is not a Color makes the cast throw.
                object textColor;
                if (Resources.TryGetValue("Gray-400", out textColor)
                    || (Application.Current != null && Application.Current.Resources.TryGetValue("Gray-400", out textColor)))
                {
                    headerLabel.TextColor = (Color)textColor;
                }
                return headerLabel;
            });
        }

        /// <summary>
        /// The row of a line: the equipment and the week's total of each of its units, then the
        /// seven days, each with its quantities (a tap on the first opens the day) over the copy of
        /// the day to the week and to the other equipment, then the copy of the week to the other
        /// equipment and the line's tasks. The commands are the view model's, the list's binding
        /// context; days before the worksite's start are hidden.
        /// </summary>
        private object LoadItemTemplate()
        {
            var header = new StackLayout { Orientation = StackOrientation.Horizontal };
            var description = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.StartAndExpand };
            description.SetBinding(Label.TextProperty, "Description");
            header.Children.Add(description);
            // Units 1 to 3 each get a week total from Jours[7], shown or hidden by that unit's
            // visibility flag. For example, QuantiteMateriel2 = 12.5 with UniteMateriel2 "h" shows
            // "12.50 h".
            for (int unit = 1; unit <= 3; unit++)
            {
                var weekTotal = new Label { FontAttributes = FontAttributes.Bold };
                weekTotal.SetBinding(Label.TextProperty, new MultiBinding { Bindings = { new Binding("Jours[7].QuantiteMateriel" + unit), new Binding("Jours[7].UniteMateriel" + unit) }, StringFormat = "{0:F2} {1}" });
                weekTotal.SetBinding(VisualElement.IsVisibleProperty, "Jours[7].UniteMateriel" + unit + "Visible");
                header.Children.Add(weekTotal);
            }

            var days = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            string[] dayNames = { "Lu", "Ma", "Mer", "Je", "Ve", "Sa", "Di" };
            // The index picks the label Lu to Di, the Jours entry and the day passed to the
            // commands. It is a short to match the helper's day parameter.
            for (short index = 0; index < dayNames.Length; index++)
            {
                var day = new StackLayout { Spacing = 0d };
                // Visibility comes from the list's binding context, not from the line, so
                // EnabledDay3 false hides Thursday on every row at once.
                day.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.EnabledDay" + index, source: lvListInputEquipmentLine));
                day.Children.Add(new Label { Text = dayNames[index], HorizontalTextAlignment = TextAlignment.Center });
                // The first unit's quantity is a tappable button whose text the binding sets, so
                // no text is passed. Units 2 and 3 below are smaller read-only labels.
                var quantity = CreateRowButton(null, "ShowPopupEquipmentHourCommand", index);
                quantity.SetBinding(Button.TextProperty, new Binding("Jours[" + index + "].QuantiteMateriel1", stringFormat: "{0:F2}"));
                day.Children.Add(quantity);
                // Only units 2 and 3 bind a visibility flag per day; the unit 1 button always
                // shows.
                for (int unit = 2; unit <= 3; unit++)
                {
                    var other = new Label { FontSize = 12d, HorizontalTextAlignment = TextAlignment.Center };
                    other.SetBinding(Label.TextProperty, new Binding("Jours[" + index + "].QuantiteMateriel" + unit, stringFormat: "{0:F2}"));
                    other.SetBinding(VisualElement.IsVisibleProperty, "Jours[" + index + "].UniteMateriel" + unit + "Visible");
                    day.Children.Add(other);
                }
                // Both copy buttons carry the column's day index, so the command knows which day
                // to copy.
                day.Children.Add(CreateRowButton("Sem.", "CopyDayToWeekCommand", index));
                day.Children.Add(CreateRowButton("Tous", "CopyDayToOthersCommand", index));
                days.Children.Add(day);
            }

            var actions = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            // Row-level actions pass no day, since they act on the whole week or the line.
            actions.Children.Add(CreateRowButton("Copier la semaine", "CopyWeekToOtherCommand", null));
            actions.Children.Add(CreateRowButton("Tâches", "OpenTaskCommand", null));

            // Zero spacing packs the header, the days and the actions tightly inside the frame's
            // padding of 5.
            return new Frame { Padding = new Thickness(5d), Content = new StackLayout { Spacing = 0d, Children = { header, days, actions } } };
        }

        /// <summary>
        /// Sharing InputLaborTab's helper keeps these buttons built the same way as the labor
        /// tab's, tied to this view and to the equipment list.
        /// </summary>
        private Button CreateRowButton(string text, string command, short? day) => InputLaborTab.CreateRowButton(this, lvListInputEquipmentLine, text, command, day);
    }
}
