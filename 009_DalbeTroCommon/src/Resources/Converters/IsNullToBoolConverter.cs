/*
 * Returns true for values that count as empty: null, default(DateTime), and null or whitespace
 * strings. Every other value gives false. The parameter "Inverted" flips the result.
 */
using Xamarin.Forms;
using System;

namespace DalbeTro.Common.Resources.Converters
{
    public class IsNullToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result;
            if (value is DateTime)
            {
                // A boxed DateTime is never null, so the default value stands for unset.
                result = ((DateTime)value == default(DateTime));
            }
            else if(value is string)
            {
                result = string.IsNullOrWhiteSpace((string)value);
            }
            else
            {
                result = value == null;
            }
            if (parameter != null && parameter.ToString() == "Inverted")
            {
                return !result;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the input unchanged rather than rebuilding the original value.
            return value;
        }
    }
}
