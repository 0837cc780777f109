using System;
using System.Globalization;
using FenraVel.Common.PCL.Common.Helpers;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Shows the date part in the device's short date format; a missing date shows nothing.
    /// </summary>
    public class DateTimeToDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime dateTime ? dateTime.ToDeviceShortDateString() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
