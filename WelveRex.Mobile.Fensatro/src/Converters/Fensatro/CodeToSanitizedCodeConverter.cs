using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Converters.Fensatro
{
    /// <summary>
    /// The code as shown to the user: without the kind prefix ending in "$$-" that stored codes
    /// may carry.
    /// </summary>
    public class CodeToSanitizedCodeConverter : IValueConverter
    {
        private const string PrefixEnd = "$$-";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string code = value as string;
            int prefixEnd = code?.LastIndexOf(PrefixEnd, StringComparison.Ordinal) ?? -1;
            return prefixEnd < 0 ? code : code.Substring(prefixEnd + PrefixEnd.Length);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
