using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Converters
{
    /// <summary>
    /// The day button whose index (the parameter) is the selected day takes the primary colour, the others a dark grey.
    /// </summary>
    public class TargetDayToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Application.Current.Resources[Equals(value, parameter) ? "Primary" : "Gray-800"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
