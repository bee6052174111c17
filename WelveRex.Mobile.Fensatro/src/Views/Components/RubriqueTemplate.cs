/*
 * Builds in code one row for a rubric. The rubric's bold label sits in the first column, and four
 * input layouts share the second column. Each layout is shown only when
 * RubriqueTypeToBooleanConverter accepts the bound Rubrique.Type with that layout's parameter from
 * "0" to "3": a switch on bValeur, a two-decimal number on dValeur, a whole number on nValeur, or
 * text on Chaine. The row is assembled as a ViewCell carrying a name scope for the four layouts,
 * and then only the cell's view is kept as Content. All bindings use paths on the inherited
 * binding context.
 */
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;
using WelveRex.Mobile.Fensatro.Controls;
using WelveRex.Mobile.Fensatro.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// The row of a rubric in PopupInputHour (a LigneRubriqueViewModel as binding context): its
    /// label and the input of its type.
    /// </summary>
    public class RubriqueTemplate : ContentView
    {
        public static readonly BindableProperty RubriqueProperty = BindableProperty.Create(nameof(Rubrique), typeof(object), typeof(RubriqueTemplate));

        public object Rubrique
        {
            get => GetValue(RubriqueProperty);
            set => SetValue(RubriqueProperty, value);
        }

        public RubriqueTemplate()
        {
            Content = CreateViewCell().View;
        }

        private ViewCell CreateViewCell()
        {
            // Column 0 takes the remaining width for the label; column 1 is fixed for the input.
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            label.SetBinding(Label.TextProperty, "Rubrique.Libelle");
            Grid.SetRow(label, 0);
            grid.Children.Add(label);

            var switchRubriqueInput = CreateInputLayout("0");
            var sfSwitch = new SfSwitch { HorizontalOptions = LayoutOptions.Start };
            sfSwitch.SetBinding(SfSwitch.IsOnProperty, "bValeur", BindingMode.TwoWay);
            switchRubriqueInput.InputView = sfSwitch;
            grid.Children.Add(switchRubriqueInput);

            var hourRubriqueInputDouble = CreateInputLayout("1");
            var doubleTextBox = new CustomSfNumericTextBox { VerticalOptions = LayoutOptions.Center };
            // Two decimal places for the decimal value bound to dValeur.
            doubleTextBox.SetValue(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.MaximumNumberDecimalDigitsProperty, 2);
            doubleTextBox.SetBinding(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.ValueProperty, "dValeur", BindingMode.TwoWay);
            hourRubriqueInputDouble.InputView = doubleTextBox;
            grid.Children.Add(hourRubriqueInputDouble);

            var hourRubriqueInputInt = CreateInputLayout("2");
            var intTextBox = new CustomSfNumericTextBox();
            // No decimal places, so this box edits only whole numbers for nValeur.
            intTextBox.SetValue(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.MaximumNumberDecimalDigitsProperty, 0);
            intTextBox.SetBinding(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.ValueProperty, "nValeur", BindingMode.TwoWay);
            hourRubriqueInputInt.InputView = intTextBox;
            grid.Children.Add(hourRubriqueInputInt);

            var rubriqueInputText = CreateInputLayout("3");
            var entry = new Entry();
            entry.SetBinding(Entry.TextProperty, "Chaine", BindingMode.TwoWay);
            rubriqueInputText.InputView = entry;
            grid.Children.Add(rubriqueInputText);

            var frame = new Frame
            {
                Margin = new Thickness(2),
                Content = grid
            };

            var viewCell = new ViewCell { View = frame };

            // The four layouts are registered under their names in a scope attached to the
            // ViewCell, so lookups by name go through that cell.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(viewCell, nameScope);
            RegisterName(nameScope, "switchRubriqueInput", switchRubriqueInput);
            RegisterName(nameScope, "hourRubriqueInputDouble", hourRubriqueInputDouble);
            RegisterName(nameScope, "hourRubriqueInputInt", hourRubriqueInputInt);
            RegisterName(nameScope, "RubriqueInputText", rubriqueInputText);

            return viewCell;
        }

        private SfTextInputLayout CreateInputLayout(string rubriqueType)
        {
            var inputLayout = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.Transparent,
                WidthRequest = 130
            };
            Grid.SetColumn(inputLayout, 1);
            Grid.SetRow(inputLayout, 0);
            // The converter parameter is the layout's type code as a string. Visibility is
            // recomputed whenever the binding context's Rubrique.Type changes.
            inputLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Rubrique.Type", converter: new RubriqueTypeToBooleanConverter(), converterParameter: rubriqueType));
            return inputLayout;
        }

        private static void RegisterName(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            // A StyleId that was already set is kept; only an element without one takes the
            // registered name.
            if (element.StyleId == null)
                element.StyleId = name;
        }
    }
}
