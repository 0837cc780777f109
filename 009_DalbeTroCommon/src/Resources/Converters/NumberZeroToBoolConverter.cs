/*
 * Binding converter that maps a numeric or TimeSpan value to whether it is non-zero, with an
 * optional inversion.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class NumberZeroToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Starting at true means null and unchecked types such as long or float count as
            // non-zero.
            bool result = true;

            if (value is decimal)
                result = (decimal)value != decimal.Zero;

            if (value is int)
                result = (int)value != 0;

            if (value is double)
                result = (double)value != 0;

            if (value is TimeSpan)
                result = (TimeSpan)value != TimeSpan.Zero;

            // Only the exact parameter text "Inverted" flips the result; for example, 0 gives
            // false, but 0 with "Inverted" gives true.
            if (parameter != null && parameter.ToString() == "Inverted")
            {
                return !result;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
