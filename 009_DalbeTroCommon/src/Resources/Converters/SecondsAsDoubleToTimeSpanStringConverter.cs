using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// The value may be a boxed double or a boxed int; a double is truncated to whole seconds.
    /// </summary>
    public class SecondsAsDoubleToTimeSpanStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Example: 3725 seconds gives 1:02:05 in the "g" format of the current UI culture.
                TimeSpan timeSpan = new TimeSpan(0, 0, value is double seconds ? (int)seconds : (int)value);
                return timeSpan.ToString("g", CultureInfo.CurrentUICulture);
            }
            catch
            {

            }

            // Any failure, including null or a value that is neither int nor double, shows a zero duration.
            return (new TimeSpan()).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                return ((TimeSpan)value).TotalSeconds;
            }

            return 0;
        }
    }
}
