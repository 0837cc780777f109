/*
 * Turns an IntervalStartMethod into text via EnumHelpers.IntervalStartMethodForSleepingToString.
 * This helper differs from the one IntervalStartMethodToStringConverter calls for the same enum.
 * Failures give Locale_Enums.Unknown.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.Event;
using FenraVel.Resx.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    [ExcludeFromCodeCoverage]
    public class IntervalStartMethodForSleepingToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Null or non-IntervalStartMethod values throw on the cast. Those exceptions, and
                // any raised inside the helper, are caught.
                return EnumHelpers.IntervalStartMethodForSleepingToString((IntervalStartMethod)value);
            }
            catch
            {
            }

            return Locale_Enums.Unknown;
        }

        /// <summary>
        /// Reverse conversion always throws, so bindings must not write back through this
        /// converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
