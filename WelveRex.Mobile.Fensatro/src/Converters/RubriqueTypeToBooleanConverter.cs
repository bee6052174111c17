using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Converters
{
    /// <summary>
    /// True when the rubric type is the one given as parameter (0 boolean, 1 decimal, 2 integer, 3 text).
    /// </summary>
    public class RubriqueTypeToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && System.Convert.ToString(value, CultureInfo.InvariantCulture) == System.Convert.ToString(parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
