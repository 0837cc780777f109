using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting
{
    public class DoubleToTopThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double doubleValue)
            {
                // Check if parameter is a string representing an integer offset
                if (parameter is string offsetStr && int.TryParse(offsetStr, out int offset))
                {
                    // The offset must parse as an integer. A value of 40 with parameter "8" gives
                    // a top margin of 48, while "8.5" falls through to plain 40.
                    return new Thickness(0, doubleValue + offset, 0, 0);
                }

                // Default behavior if parameter is not a valid integer
                return new Thickness(0, doubleValue, 0, 0);
            }

            // Return the original value if it's not a double
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
}
