/*
 * Builds in code the row view for one task in the popup's task list. The row has a header with the
 * converted level and a one-line scrolling label, then a swipeable frame holding seven day
 * columns. Each column reads its visibility and command from the list's binding context, found by
 * the name "SelectTaskList" on the root popup. Its text and command parameter come from the row's
 * own item. The delete swipe hands off to the root's DeleteItem handler.
 */
namespace WelveRex.Mobile.Fensatro.Views
{
    using Rg.Plugins.Popup.Pages;
    using Syncfusion.XForms.Border;
    using Syncfusion.XForms.Buttons;
    using WelveRex.Mobile.Fensatro.Converters.Fensatro;
    using WelveRex.Mobile.Fensatro.Dto;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Cdc pour les tâches de la feuille de temps.
    /// </summary>
    public partial class ViewListeTache : AwaitableRgPopup
    {
        private sealed partial class TaskRowTemplate
        {
            internal object[] parentValues;
            /// <summary>
            /// Popup owning the list; must be assigned before LoadDataTemplate runs, which
            /// dereferences it first for the name lookup and later for the delete handler.
            /// </summary>
            internal ViewListeTache root;

            /// <summary>
            /// Returns a new view tree on each call; bindings without an explicit source resolve
            /// against the row's binding context, the task item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Looked up once per template and shared by all seven columns as a binding source,
                // so they read popup-level state instead of the row's item.
                object selectTaskList = root.FindByName("SelectTaskList");

                var niveauSdConverter = new EmplacementBudgetConverter();
                var layout = new StackLayout();
                // Registered under a resource key, but the binding below receives the instance
                // directly.
                layout.Resources.Add("NiveauSdConverter", niveauSdConverter);

                var header = new StackLayout { Spacing = 0 };

                var niveauLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                niveauLabel.SetBinding(Label.TextProperty, new Binding("NiveauSd", converter: niveauSdConverter));
                header.Children.Add(niveauLabel);

                // With NoWrap on the label, a long line label stays on one line and scrolls
                // sideways instead of wrapping.
                var libelleScroll = new ScrollView
                {
                    Orientation = ScrollOrientation.Horizontal,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never
                };
                var libelleLabel = new Label
                {
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                libelleLabel.SetBinding(Label.TextProperty, new Binding("LibelleLigneChantier"));
                libelleScroll.Content = libelleLabel;
                header.Children.Add(libelleScroll);

                layout.Children.Add(header);

                // Execute mode runs the item when swiped rather than only revealing it.
                var swipeItems = new SwipeItems { Mode = SwipeMode.Execute };
                var deleteItem = new SwipeItem
                {
                    Text = "Supprimer",
                    BackgroundColor = Color.FromRgb(220, 89, 95)
                };
                var deleteIcon = new ImageResourceExtension { Source = "WelveRex.Mobile.Fensatro.Resources.Images.Delete.png" };
                deleteItem.IconImageSource = (ImageSource)deleteIcon.ProvideValue(null);
                deleteItem.Invoked += root.DeleteItem;
                swipeItems.Add(deleteItem);

                var swipeView = new SwipeView { RightItems = swipeItems };

                var days = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };

                // The position of each name is the index used for both Jours[i] and EnabledDay{i},
                // so this Monday-first order must match the order of Jours; for example "Mer" at 2
                // binds Jours[2] and EnabledDay2.
                string[] dayNames = { "Lu", "Ma", "Mer", "Je", "Ve", "Sa", "Di" };
                for (int index = 0; index < dayNames.Length; index++)
                {
                    StackLayout day = CreateDay(selectTaskList, index, dayNames[index]);
                    if (index == 0)
                    {
                        day.Margin = new Thickness(0);
                        day.Padding = new Thickness(0);
                    }

                    days.Children.Add(day);
                }

                var frame = new Frame { Content = days };
                swipeView.Content = frame;
                layout.Children.Add(swipeView);

                return layout;
            }

            private static StackLayout CreateDay(object selectTaskList, int index, string dayName)
            {
                var day = new StackLayout();
                // For index 4 the path is "BindingContext.EnabledDay4", so one flag hides the same
                // column in every row.
                day.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.EnabledDay" + index, source: selectTaskList));

                day.Children.Add(new Label
                {
                    Text = dayName,
                    HorizontalTextAlignment = TextAlignment.Center
                });

                var button = new SfButton();
                // F2 gives two decimals, e.g. 7.5 shows as "7.50" with the current culture's
                // separator.
                button.SetBinding(SfButton.TextProperty, new Binding("Jours[" + index + "].HeuresTotales", stringFormat: "{0:F2}"));
                // An equipment day shows its quantity, as the equipment tab's row does.
                button.Triggers.Add(new DataTrigger(typeof(SfButton))
                {
                    Binding = new Binding("Jours[" + index + "].IsMateriel"),
                    Value = true,
                    Setters = { new Setter { Property = SfButton.TextProperty, Value = new Binding("Jours[" + index + "].QuantiteMateriel1", stringFormat: "{0:F2}") } }
                });
                // Dynamic resource, so the colour follows later changes to "Primary".
                button.SetDynamicResource(SfButton.BorderColorProperty, "Primary");
                // Thickness order is left, top, right, bottom, so only the bottom edge is 1 thick.
                button.SetValue(SfBorder.BorderThicknessProperty, new Thickness(0, 0, 0, 1));
                button.SetValue(SfButton.BackgroundColorProperty, Color.Transparent);
                button.SetDynamicResource(SfButton.TextColorProperty, "Primary");
                button.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.OpenDetailCommand", source: selectTaskList));
                // The command receives this column's Jours entry itself, not the whole task.
                button.SetBinding(SfButton.CommandParameterProperty, new Binding("Jours[" + index + "]"));
                day.Children.Add(button);

                return day;
            }
        }
    }
}
