/*
 * Binding converter that shows a whole number of seconds as text through
 * TimeSpanHelpers.SecondsToFormattedString.
 */
using System;
using System.Globalization;
using FenraVel.Common.Helpers;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class SecondsToFormattedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int totalSeconds = 0;
            // Only a boxed int is read; null, double or long input is formatted as zero seconds.
            if (value is int)
                totalSeconds = (int)value;

            return TimeSpanHelpers.SecondsToFormattedString(totalSeconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion hands the value back unchanged.
            return value;
        }
    }
}
