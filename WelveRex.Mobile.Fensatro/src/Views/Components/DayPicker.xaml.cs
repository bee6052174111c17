/*
 * A seven-button weekday selector whose button text colors follow the bindable SelectedDay through
 * a converter. Setting OnDaySelectedCommand gives every button that command, with the button's
 * index as its parameter, and then sets the color bindings again. Setting DaysVisibility shows or
 * hides buttons by position. Both property-changed callbacks loop over AvailableButtons, so the
 * constructor fills that list right after InitializeComponent.
 */
using System.Collections.Generic;
using WelveRex.Mobile.Fensatro.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DayPicker : ContentView
    {
        public static readonly BindableProperty SelectedDayProperty =
            BindableProperty.Create("SelectedDay", typeof(int), typeof(DayPicker), 0, BindingMode.TwoWay);

        public static readonly BindableProperty OnDaySelectedCommandProperty =
            BindableProperty.Create("OnDaySelectedCommand", typeof(Command), typeof(DayPicker),
                propertyChanged: OnDaySelectedChanged, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty DaysVisibilityProperty =
            BindableProperty.Create("DaysVisibility", typeof(List<bool>), typeof(DayPicker),
                propertyChanged: DaysVisibilityChanged, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The constructor replaces this with the seven named buttons, Monday at index 0 through
        /// Sunday at index 6. That index is both the command parameter and the converter parameter.
        /// </summary>
        public readonly List<Button> AvailableButtons = new List<Button>();

        public int SelectedDay
        {
            get => (int)GetValue(SelectedDayProperty);

            set
            {
                // This skips SetValue and the extra change notification when the value is the
                // same.
                if (SelectedDay == value)
                    return;
                SetValue(SelectedDayProperty, value);
                OnPropertyChanged(nameof(SelectedDay));
            }
        }

        public List<bool> DaysVisibility
        {
            get => (List<bool>)GetValue(DaysVisibilityProperty);

            set
            {
                // This compares references, so assigning the same list instance again after
                // changing its contents does not reach DaysVisibilityChanged.
                if (DaysVisibility == value)
                    return;
                SetValue(DaysVisibilityProperty, value);
                OnPropertyChanged(nameof(DaysVisibility));
            }
        }

        public Command OnDaySelectedCommand
        {
            get => (Command)GetValue(OnDaySelectedCommandProperty);

            set
            {
                if (OnDaySelectedCommand == value)
                    return;
                SetValue(OnDaySelectedCommandProperty, value);
                OnPropertyChanged(nameof(OnDaySelectedCommand));
            }
        }

        private static void OnDaySelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DayPicker dayPicker)
            {
                var command = newValue as Command;
                // A null command leaves each button's current Command and CommandParameter as they
                // are.
                if (command != null)
                {
                    for (var i = 0; i < dayPicker.AvailableButtons.Count; i++)
                    {
                        dayPicker.AvailableButtons[i].Command = command;
                        // The index tells the command which day was tapped; for example, Friday
                        // passes 4.
                        dayPicker.AvailableButtons[i].CommandParameter = i;
                    }

                    dayPicker.SetBindingsForButtons();
                }
            }
        }

        private static void DaysVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DayPicker dayPicker)
            {
                var list = newValue as List<bool>;
                // A null or empty list leaves visibility unchanged. Otherwise entry i sets button
                // i, so entry 5 controls Saturday.
                if (list != null && list.Count > 0)
                {
                    for (var i = 0; i < dayPicker.AvailableButtons.Count; i++)
                    {
                        dayPicker.AvailableButtons[i].IsVisible = list[i];
                    }
                }
            }
        }

        public DayPicker()
        {
            InitializeComponent();
            AvailableButtons = new List<Button>
            {
                Monday,
                Tuesday,
                Wednesday,
                Thursday,
                Friday,
                Saturday,
                Sunday
            };

            // The color bindings are in place from construction, before any command is assigned.
            SetBindingsForButtons();
        }

        private void SetBindingsForButtons()
        {
            for (var i = 0; i < AvailableButtons.Count; i++)
            {
                // The binding's source is this view, so the converter receives SelectedDay as its
                // value and the button index as its parameter. Wednesday, for example, is
                // evaluated with parameter 2.
                Binding binding = new Binding("SelectedDay")
                {
                    Converter = new TargetDayToColor(),
                    ConverterParameter = i,
                    Source = this
                };

                AvailableButtons[i].SetBinding(Button.TextColorProperty, binding);
            }
        }
    }
}
