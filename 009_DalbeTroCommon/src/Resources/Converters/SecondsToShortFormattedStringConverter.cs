/*
 * Shows an int second count as a short duration string through TimeSpanHelpers.
 */
using System;
using System.Globalization;
using FenraVel.Common.Helpers;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class SecondsToShortFormattedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int totalSeconds = 0;
            // Only a boxed int is read; anything else, including null, counts as zero seconds.
            if (value is int)
                totalSeconds = (int)value;

            // The seconds are wrapped in a TimeSpan because the helper takes a TimeSpan rather
            // than a count.
            return TimeSpanHelpers.TimeSpanToShortFormattedString(TimeSpan.FromSeconds(totalSeconds));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
