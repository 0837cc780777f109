using System;
using System.Globalization;
using FenraVel.Common.Helpers;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Shows a length of time in its short lettered form, for example "1h 5m"; a value that is
    /// not a TimeSpan shows nothing.
    /// </summary>
    public class TimeSpanToShortFormattedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan timeSpan ? TimeSpanHelpers.TimeSpanToShortFormattedString(timeSpan) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
