using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// True when an enum holds a real choice: a defined member other than the zero "unknown" one.
    /// Anything else, including null, gives false, so a label for an unset choice stays hidden.
    /// </summary>
    public class EnumDefinedToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum enumValue
                   && Enum.IsDefined(enumValue.GetType(), enumValue)
                   && System.Convert.ToInt64(enumValue, CultureInfo.InvariantCulture) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
