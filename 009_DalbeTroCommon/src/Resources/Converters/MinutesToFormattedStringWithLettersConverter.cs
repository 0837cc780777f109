/*
 * Turns a numeric value into a short text duration through TimeSpanHelpers. The value is read as a
 * number of minutes, and anything that is not an int, decimal or double shows as zero.
 */
using Xamarin.Forms;
using System;
using FenraVel.Common.Helpers;

namespace DalbeTro.Common.Resources.Converters
{
    public class MinutesToFormattedStringWithLettersConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int minutes = 0;
            if (value is Int32 || value is decimal || value is double)
            {
                // Multiplies by 60, so the variable actually holds seconds, which feed
                // TimeSpan.FromSeconds below. For example, 1.5 becomes 90 seconds. The int cast
                // drops any fraction of a second.
                minutes = (int)(decimal.Parse(value.ToString()) * 60);
            }
            
            if(minutes > 0)
            {
                return TimeSpanHelpers.TimeSpanToShortFormattedString(TimeSpan.FromSeconds(minutes));
            }
            // Zero and negative inputs both render as a zero-length span.
            return TimeSpanHelpers.TimeSpanToShortFormattedString(TimeSpan.FromMinutes(0));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
