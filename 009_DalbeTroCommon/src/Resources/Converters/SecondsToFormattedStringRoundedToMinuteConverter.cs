/*
 * Shows an int second count as hours and minutes, with a day prefix when the total reaches a day.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class SecondsToFormattedStringRoundedToMinuteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int totalSeconds = 0;
            // Non-int input, including null, is treated as zero, so the zero format below is used.
            if (value is int)
                totalSeconds = (int)value;

            if (totalSeconds > 0)
            {
                TimeSpan timeSpan = new TimeSpan(0, 0, (int)value);
                // For example, 90061 seconds is 1 day, 1 hour, 1 minute and 1 second, which gives
                // "1.01:01"; 3725 seconds gives "1:02". Seconds never appear in either format.
                if (timeSpan.Days > 0)
                {
                    return timeSpan.ToString(@"%d\.hh\:mm");
                }

                return timeSpan.ToString(@"%h\:mm");
            }

            // Zero and negative counts both show "0:00".
            return new TimeSpan().ToString(@"h\:mm");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
