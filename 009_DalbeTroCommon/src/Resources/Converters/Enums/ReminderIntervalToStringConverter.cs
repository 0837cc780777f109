/*
 * Converts a ReminderInterval to display text via EnumHelpers. The binding parameter supplies an
 * optional custom interval, and Locale_Enums.Unknown is returned on any exception.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Resx.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    [ExcludeFromCodeCoverage]
    public class ReminderIntervalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The "as" cast gives null when the parameter is absent or not a
                // ReminderCustomInterval, so the helper then gets null for the custom interval.
                // Only the value cast can throw here.
                return EnumHelpers.ReminderIntervalToString((ReminderInterval)value, parameter as ReminderCustomInterval, false);
            }
            catch
            {
            }

            return Locale_Enums.Unknown;
        }

        /// <summary>
        /// Reverse conversion always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
