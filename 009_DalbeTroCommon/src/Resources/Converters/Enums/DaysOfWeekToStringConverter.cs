using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.Event;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    /// <summary>
    /// Shows a set of days as one label ("every day", or the days listed); the parameter "Short"
    /// lists the short day labels. A value that is not a DaysOfWeek shows nothing.
    /// </summary>
    public class DaysOfWeekToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DaysOfWeek daysOfWeek ? EnumHelpers.DaysOfWeekToString(daysOfWeek, "Short".Equals(parameter)) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
