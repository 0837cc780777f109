/*
 * Formats one of the two reminder intervals on a Reminder as text, and the binding parameter picks
 * which one.
 */
using System;
using System.Globalization;
using FenraVel.Common.Helpers;
using FenraVel.Models.Event;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class ReminderIntervalDetailsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Reminder reminder))
            {
                // Non-Reminder input, including null, is returned unchanged.
                return value;
            }

            // Only the parameter text "Second" selects the second interval; null or any other
            // parameter falls through to the first. The null-conditional call makes a missing
            // parameter safe to compare.
            if (parameter?.ToString() == "Second")
            {
                return EnumHelpers.ReminderIntervalToString(reminder.SecondReminderInterval, reminder.SecondReminderCustomInterval, false);
            }

            // Each branch passes the interval together with its own custom interval, so the helper
            // can format a custom choice.
            return EnumHelpers.ReminderIntervalToString(reminder.FirstReminderInterval, reminder.FirstReminderCustomInterval, false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
