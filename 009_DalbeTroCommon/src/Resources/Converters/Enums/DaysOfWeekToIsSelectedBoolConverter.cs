/*
 * A two-way converter between a DaysOfWeek flag set and one bool per day, where the day is named
 * by the binding parameter string. Convert stores the whole set in a field. ConvertBack then
 * toggles only the named flag in that stored set and returns the full set. Several bindings that
 * share one instance therefore share that set, and Convert must run before ConvertBack.
 */
using Xamarin.Forms;
using FenraVel.Models.Enums.Event;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    [ExcludeFromCodeCoverage]
    public class DaysOfWeekToIsSelectedBoolConverter : IValueConverter
    {
        /// <summary>
        /// The set last seen by Convert and edited by ConvertBack. Until Convert succeeds it holds
        /// the enum default, 0.
        /// </summary>
        private DaysOfWeek target;
        private bool _currentlyHasFlag;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DaysOfWeek daysOfWeek)
            {
                if (parameter is string paramString)
                {
                    if (Enum.TryParse(paramString, out DaysOfWeek enumToCheck))
                    {
                        DaysOfWeek valueToSet = daysOfWeek;
                        target = valueToSet;

                        _currentlyHasFlag = valueToSet.HasFlag(enumToCheck);

                        return _currentlyHasFlag;
                    }
                }
            }

            // When the value is not a DaysOfWeek, or the parameter does not parse, the value
            // passes through without becoming a bool.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool valueToSet)
            {
                if (parameter is string paramString)
                {
                    if (Enum.TryParse(paramString, out DaysOfWeek enumToCheck))
                    {
                        // The flag is XORed only when the requested state differs. For example,
                        // with target Monday|Wednesday, parameter "Friday" and value true, Friday
                        // is added.
                        if (valueToSet != target.HasFlag(enumToCheck))
                        {
                            target ^= enumToCheck;
                        }
                    }
                }
            }

            // Invalid input leaves target untouched, so the stored set is returned unchanged.
            return target;
        }
    }
}
