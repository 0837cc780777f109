using System;
using System.Globalization;
using FenraVel.Common.PCL.Common.Helpers;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Shows a time of day (a TimeSpan since midnight) in the device's short time format, as
    /// DateTimeToTimeConverter shows a time; a value that is not a TimeSpan shows nothing.
    /// </summary>
    public class TimeSpanToTimeOfDayStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan timeOfDay ? DateTime.Today.Add(timeOfDay).ToDeviceShortTimeString() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
