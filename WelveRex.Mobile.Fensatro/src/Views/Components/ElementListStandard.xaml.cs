/*
 * A Xamarin.Forms view that shows two strings in labels defined in its XAML. Each string is a
 * bindable property whose change callback copies the new value into its own label, so both
 * bindings and direct assignments update what is displayed.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WelveRex.Mobile.Fensatro.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElementListStandard : ContentView
    {
        #region Bindable Properties
        public static readonly BindableProperty PrimaryTextProperty = BindableProperty.Create(
            propertyName: "PrimaryText",
            returnType: typeof(string),
            declaringType: typeof(ElementListStandard),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: PrimaryTextChanged
       );

        /// <summary>
        /// Runs after the stored value changes and writes it into the XAML-named label. A null
        /// value leaves the label's text null.
        /// </summary>
        private static void PrimaryTextChanged(BindableObject bindable, object oldValue, object newValue)
        => (bindable as ElementListStandard).PrimaryTextLabel.Text = newValue?.ToString();

        /// <summary>
        /// Gets or sets the Primary Text
        /// </summary>
        public string PrimaryText
        {
            get => GetValue(PrimaryTextProperty)?.ToString();
            set
            {
                // The ordinal comparison is case-sensitive: "abc" to "ABC" counts as a change. An
                // equal value returns early, so nothing is stored and no notification is raised.
                if (string.Equals(PrimaryText, value, StringComparison.Ordinal))
                    return;

                SetValue(PrimaryTextProperty, value);
                OnPropertyChanged(nameof(PrimaryText));
            }
        }

        public static readonly BindableProperty SecondaryTextProperty = BindableProperty.Create(
            propertyName: "SecondaryText",
            returnType: typeof(string),
            declaringType: typeof(ElementListStandard),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SecondaryTextChanged
       );

        /// <summary>
        /// Mirrors the primary callback, but targets the secondary label.
        /// </summary>
        private static void SecondaryTextChanged(BindableObject bindable, object oldValue, object newValue)
            => (bindable as ElementListStandard).SecondaryTextLabel.Text = newValue?.ToString();

        /// <summary>
        /// Gets or sets the Secondary Text
        /// </summary>
        public string SecondaryText
        {
            get => GetValue(SecondaryTextProperty)?.ToString();
            set
            {
                if (string.Equals(SecondaryText, value, StringComparison.Ordinal))
                    return;

                SetValue(SecondaryTextProperty, value);
                OnPropertyChanged(nameof(SecondaryText));
            }
        }
        #endregion
        public ElementListStandard()
        {
            // Creates the named labels that both change callbacks write to, so it must run before
            // either text property is set.
            InitializeComponent();
        }
    }
}
