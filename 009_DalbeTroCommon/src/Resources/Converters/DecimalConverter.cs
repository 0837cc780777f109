using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Shows a number in an entry and reads it back. Zero shows as an empty entry, so the
    /// placeholder is seen; text that is not a number reads back as zero. The value read back has
    /// the bound property's numeric type.
    /// </summary>
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            var number = System.Convert.ToDecimal(value, culture ?? CultureInfo.CurrentCulture);
            return number == decimal.Zero ? string.Empty : number.ToString(culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal.TryParse(value as string, NumberStyles.Number, culture ?? CultureInfo.CurrentCulture, out var number);

            var numericType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (numericType == null || numericType == typeof(object) || numericType == typeof(string))
                return number;

            return System.Convert.ChangeType(number, numericType, CultureInfo.InvariantCulture);
        }
    }
}
