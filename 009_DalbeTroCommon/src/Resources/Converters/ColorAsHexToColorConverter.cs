/*
 * Turns a hex string into a Color. When the string is missing, it falls back to the parameter if
 * that is a Color, and otherwise returns null.
 */
using System;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class ColorAsHexToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string hexValue = value as String;
            // Null, empty and whitespace-only strings all count as missing and go to the fallback.
            if (!String.IsNullOrWhiteSpace(hexValue))
            {
                return Color.FromHex(hexValue);
            }
            if(parameter is Color)
            {
                return parameter;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
