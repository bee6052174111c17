/*
 * A Xamarin.Forms content view that shows three pieces of text, each exposed as a string bindable
 * property that bindings or code can set. However a value is set, the property's static change
 * callback copies it into the matching label that InitializeComponent creates. The labels
 * therefore follow the properties. The CLR setters also skip values that are ordinal-equal to the
 * current one before calling SetValue.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElementListStandardDetailed : ContentView
    {
        /// <summary>
        /// The default is null, and a bindable property's change callback does not run for its
        /// default value, so the label keeps its XAML text until a different value is set.
        /// </summary>
        public static readonly BindableProperty PrimaryTextProperty =
            BindableProperty.Create(nameof(PrimaryText),
                                    typeof(string),
                                    typeof(ElementListStandardDetailed),
                                    default(string),
                                    propertyChanged: PrimaryTextChanged);

        public ElementListStandardDetailed()
        {
            InitializeComponent();
        }

        public string PrimaryText
        {
            get => (string)GetValue(PrimaryTextProperty);
            set
            {
                // The comparison is ordinal, so a case-only change such as "box" to "Box" still
                // counts as new and reaches the label.
                if (string.Equals(PrimaryText, value, StringComparison.Ordinal))
                    return;

                SetValue(PrimaryTextProperty, value);
                OnPropertyChanged(nameof(PrimaryText));
            }
        }

        /// <summary>
        /// Bindings call SetValue directly and bypass the CLR setter, so this callback is what
        /// keeps the label in step. A null value clears the label's text.
        /// </summary>
        static void PrimaryTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ElementListStandardDetailed).PrimaryTextLabel.Text = newValue?.ToString();
        }


        public static readonly BindableProperty SecondaryTextProperty =
            BindableProperty.Create(nameof(SecondaryText),
                typeof(string),
                typeof(ElementListStandardDetailed),
                default(string),
                propertyChanged: SecondaryTextChanged);

        public string SecondaryText
        {
            get => (string)GetValue(SecondaryTextProperty);
            set
            {
                if (string.Equals(SecondaryText, value, StringComparison.Ordinal))
                    return;

                SetValue(SecondaryTextProperty, value);
                OnPropertyChanged(nameof(SecondaryText));
            }
        }
        static void SecondaryTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ElementListStandardDetailed).SecondaryTextLabel.Text = newValue?.ToString();
        }

        public static readonly BindableProperty QuantityTextProperty =
            BindableProperty.Create(nameof(QuantityText),
                typeof(string),
                typeof(ElementListStandardDetailed),
                default(string),
                propertyChanged: QuantityTextChanged);

        public string QuantityText
        {
            get => (string)GetValue(QuantityTextProperty);
            set
            {
                if (string.Equals(QuantityText, value, StringComparison.Ordinal))
                    return;

                SetValue(QuantityTextProperty, value);
                OnPropertyChanged(nameof(QuantityText));
            }
        }
        /// <summary>
        /// The quantity string is copied as is, with no number formatting here, so callers must
        /// supply the final text.
        /// </summary>
        static void QuantityTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ElementListStandardDetailed).QuantityTextLabel.Text = newValue?.ToString();
        }
    }
}
