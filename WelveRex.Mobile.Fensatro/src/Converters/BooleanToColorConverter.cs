using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Converters
{
    /// <summary>
    /// A focused field's border takes the primary colour, else a grey.
    /// </summary>
    public class BooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Application.Current.Resources[value is true ? "Primary" : "Gray-400"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
