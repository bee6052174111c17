/*
 * Turns a byte array into an image source for one-way bindings; a null, non-array or empty value
 * gives null, so no image shows.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Converters
{
    /// <summary>
    /// An image from its bytes; none without bytes.
    /// </summary>
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each call of the stream factory opens a new MemoryStream over the same array.
            return value is byte[] bytes && bytes.Length > 0 ? ImageSource.FromStream(() => new MemoryStream(bytes)) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
