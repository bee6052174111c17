/*
 * Shows a web object as its code in one-way bindings; any value that is not an IWebObject, null
 * included, gives null, and ConvertBack throws.
 */
using System;
using System.Globalization;
using WelveRex.Mobile.Fensatro.Interfaces;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Converters.Fensatro
{
    /// <summary>
    /// The code of a web object.
    /// </summary>
    public class WebObjectToCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as IWebObject)?.Code;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
