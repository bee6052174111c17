using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Converters
{
    /// <summary>
    /// Hands the values of a multi-binding to a command as one array: the line, then its day as a
    /// short.
    /// </summary>
    public class MultiBindToArray : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object[] array = (object[])values.Clone();
            if (array.Length > 1 && array[1] != null)
                array[1] = System.Convert.ToInt16(array[1], CultureInfo.InvariantCulture);
            return array;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
