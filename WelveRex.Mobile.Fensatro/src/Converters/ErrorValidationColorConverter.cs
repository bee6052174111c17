using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Converters
{
    /// <summary>
    /// Border of the entry given as parameter: the primary colour while focused, red when it was left empty, else a grey.
    /// </summary>
    public class ErrorValidationColorConverter : IValueConverter
    {
        public int PageVariantParameter { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is true)
                return Application.Current.Resources["Primary"];
            bool leftEmpty = parameter is Entry entry && entry.Text != null && entry.Text.Length == 0;
            return Application.Current.Resources[leftEmpty ? "Red" : "Gray-400"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
