// Stand-in for Syncfusion's SfNumericTextBox (Syncfusion.SfNumericTextBox.XForms), written from the app's callers.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public enum ValueChangeMode { OnKeyFocus, OnLostFocus }

    /// <summary>
    /// An Entry showing Value (TwoWay by default) formatted with MaximumNumberDecimalDigits and
    /// FormatString. Typed text becomes Value when the entry completes or loses focus (and on each key
    /// with OnKeyFocus): parsed (',' or '.' as decimal mark), clamped to Minimum..Maximum, rounded to
    /// MaximumNumberDecimalDigits, and of the type of the current Value (the bound source type; double
    /// when there is none). TypeValue(text) is a finger typing text and leaving the field.
    /// </summary>
    public class SfNumericTextBox : Entry
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericTextBox), null, BindingMode.TwoWay, propertyChanged: Reformat);
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericTextBox), double.MinValue);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfNumericTextBox), double.MaxValue);
        public static readonly BindableProperty MaximumNumberDecimalDigitsProperty = BindableProperty.Create(nameof(MaximumNumberDecimalDigits), typeof(int), typeof(SfNumericTextBox), 2, propertyChanged: Reformat);
        public static readonly BindableProperty FormatStringProperty = BindableProperty.Create(nameof(FormatString), typeof(string), typeof(SfNumericTextBox), null, propertyChanged: Reformat);
        public static readonly BindableProperty EnableGroupSeparatorProperty = BindableProperty.Create(nameof(EnableGroupSeparator), typeof(bool), typeof(SfNumericTextBox), true, propertyChanged: Reformat);
        public static readonly BindableProperty ValueChangeModeProperty = BindableProperty.Create(nameof(ValueChangeMode), typeof(ValueChangeMode), typeof(SfNumericTextBox), ValueChangeMode.OnLostFocus);

        private const double Limit = 7.9e27;
        private bool formatting;
        private string formattedText = string.Empty;

        public SfNumericTextBox()
        {
            Keyboard = Keyboard.Numeric;
            Completed += (s, e) => Commit();
            Unfocused += (s, e) => Commit();
            TextChanged += (s, e) => { if (!formatting && ValueChangeMode == ValueChangeMode.OnKeyFocus && TryParse(e.NewTextValue, out _)) Commit(); };
        }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public int MaximumNumberDecimalDigits { get => (int)GetValue(MaximumNumberDecimalDigitsProperty); set => SetValue(MaximumNumberDecimalDigitsProperty, value); }
        public string FormatString { get => (string)GetValue(FormatStringProperty); set => SetValue(FormatStringProperty, value); }
        public bool EnableGroupSeparator { get => (bool)GetValue(EnableGroupSeparatorProperty); set => SetValue(EnableGroupSeparatorProperty, value); }
        public ValueChangeMode ValueChangeMode { get => (ValueChangeMode)GetValue(ValueChangeModeProperty); set => SetValue(ValueChangeModeProperty, value); }
        public TextAlignment TextAlignment { get => HorizontalTextAlignment; set => HorizontalTextAlignment = value; }

        /// <summary>Gesture: a finger types text into the box and leaves it (a disabled box, or one inside a disabled layout, takes no touch).</summary>
        public void TypeValue(string text)
        {
            for (Element element = this; element != null; element = element.Parent)
                if (element is VisualElement visual && !visual.IsEnabled) return;
            formatting = true;
            Text = text;
            formatting = false;
            Commit();
        }

        private void Commit()
        {
            if (formatting || Text == formattedText) return;
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
                return;
            }
            if (TryParse(Text, out var number))
            {
                number = Math.Max((decimal)Math.Max(Minimum, -Limit), Math.Min((decimal)Math.Min(Maximum, Limit), number));
                number = Math.Round(number, Math.Max(0, Math.Min(28, MaximumNumberDecimalDigits)), MidpointRounding.AwayFromZero);
                var type = Value?.GetType() ?? typeof(double);
                Value = Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
            Reformat(this, null, null);
        }

        private bool TryParse(string text, out decimal number)
        {
            var s = (text ?? string.Empty).Trim();
            if (!string.IsNullOrEmpty(FormatString) && !IsNumericFormat(FormatString)) s = s.Replace(FormatString, string.Empty);
            s = Regex.Replace(s, @"[\s\u00a0\u202f']", string.Empty);
            // Either ',' or '.' is taken as the decimal mark whatever the culture, with the later
            // one winning when both appear; Syncfusion's box parses by the separators of its
            // Culture.
            int comma = s.LastIndexOf(','), dot = s.LastIndexOf('.');
            if (comma >= 0 && dot >= 0) s = comma > dot ? s.Replace(".", string.Empty).Replace(',', '.') : s.Replace(",", string.Empty);
            else s = s.Replace(',', '.');
            return decimal.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number);
        }

        private static bool IsNumericFormat(string format) => format.IndexOfAny(new[] { '0', '#' }) >= 0 || Regex.IsMatch(format, "^[CcDdEeFfGgNnPp][0-9]{0,2}$");

        private static void Reformat(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (SfNumericTextBox)bindable;
            string text = string.Empty;
            if (box.Value is IConvertible convertible && !(box.Value is string))
            {
                var number = convertible.ToDouble(CultureInfo.CurrentCulture);
                var format = box.FormatString;
                var digits = Math.Max(0, box.MaximumNumberDecimalDigits);
                text = !string.IsNullOrEmpty(format) && IsNumericFormat(format)
                    ? number.ToString(format, CultureInfo.CurrentCulture)
                    : number.ToString((box.EnableGroupSeparator ? "N" : "F") + digits, CultureInfo.CurrentCulture) + (string.IsNullOrEmpty(format) ? string.Empty : " " + format);
            }
            box.formatting = true;
            box.Text = box.formattedText = text;
            box.formatting = false;
        }
    }
}
