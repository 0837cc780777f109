/*
 * Formats a standalone ReminderCustomInterval as text through the shared reminder-interval helper.
 */
using System;
using System.Globalization;
using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class ReminderCustomIntervalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ReminderCustomInterval customInterval))
            {
                // Non-matching input, including null, is returned unchanged.
                return value;
            }

            // The custom interval is paired with ReminderInterval.Custom, so the helper formats it
            // as a custom interval; the false argument matches
            // ReminderIntervalDetailsToStringConverter.
            return EnumHelpers.ReminderIntervalToString(ReminderInterval.Custom, customInterval, false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
