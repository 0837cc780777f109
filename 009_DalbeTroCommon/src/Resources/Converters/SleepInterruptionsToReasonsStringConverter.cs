/*
 * Merges the reasons from every sleep interruption into one sorted, comma-separated line.
 */
using FenraVel.Models.DailyActivity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class SleepInterruptionsToReasonsStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The input must implement IList<SleepingInterruption>, which arrays and List<T> do;
            // other input is returned unchanged.
            if (!(value is IList<SleepingInterruption> interruptions))
            {
                return value;
            }

            // Reasons are flattened across all interruptions, duplicates are kept once, and the
            // result is sorted by the default ordering; an empty list gives an empty string.
            return string.Join(", ", interruptions.SelectMany(r => r.Reasons).Distinct().OrderBy(r => r));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
