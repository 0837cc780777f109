using System;
using System.Globalization;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Helpers;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Shows a date as its short day-of-week form (today and yesterday by name) followed by the
    /// time, for example "Today 9:30 AM"; a missing date shows nothing.
    /// </summary>
    public class DateToStringShortWithDayOfWeekWithTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime dateTime))
                return string.Empty;

            return $"{DateHelpers.DateToStringShortWithDayOfWeek(dateTime, true)} {dateTime.ToDeviceShortTimeString()}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
