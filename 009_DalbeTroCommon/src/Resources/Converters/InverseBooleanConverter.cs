using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Negates a bool both ways; any other value, including null, gives false.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && !b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
