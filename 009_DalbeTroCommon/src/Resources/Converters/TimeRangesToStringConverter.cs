/*
 * Shows a list of time ranges as one line per range, or a single all-day label when any range
 * covers the whole day.
 */
using FenraVel.Models.Event;
using FenraVel.Resx.Shared.DayTimeInterval;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class TimeRangesToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IList<TimeRange> ranges)
            {
                // A single all-day range overrides every other range in the list.
                if (ranges.Any(r => r.IsAllDay))
                {
                    if (parameter == null)
                    {
                        return Locale_DayTimeInterval.AllDay_Label;
                    }
                    else
                    {
                        // A binding parameter replaces the default all-day label and is returned
                        // exactly as given, not converted to a string.
                        return parameter;
                    }
                }

                // Each range supplies its own FormattedStartAndEnd, and ranges are joined with the
                // platform newline in list order.
                return string.Join(Environment.NewLine, ranges.Select(r => r.FormattedStartAndEnd));
            }

            // Null or non-list input gives an empty string rather than being passed through.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
