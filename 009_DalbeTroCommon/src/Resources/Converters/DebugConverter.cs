using System;
using System.Diagnostics;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Passes the value through unchanged both ways, writing it to the debug output, so a
    /// binding's values can be watched.
    /// </summary>
    public class DebugConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Debug.WriteLine($"{nameof(DebugConverter)}.{nameof(Convert)}: {value}");
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Debug.WriteLine($"{nameof(DebugConverter)}.{nameof(ConvertBack)}: {value}");
            return value;
        }
    }
}
