/*
 * Joins the items of any IList with line breaks through ListHelpers, optionally with bullets.
 * Values that are not an IList give an empty string.
 */
using Xamarin.Forms;
using System;
using System.Collections;
using FenraVel.Common.Helpers;

namespace DalbeTro.Common.Resources.Converters
{
    public class ListToLineBreakSeperatedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var useBullet = false;
            var optionParameter = parameter as string;
            // Bullets are on only when the parameter is exactly "Bullet", with matching case. Any
            // other parameter leaves them off.
            if(optionParameter != null && optionParameter == "Bullet")
            {
                useBullet = true;
            }

            if (value is IList)
            {
                return ListHelpers.ListToLineBreakSeperatedString(value as IList, useBullet);
            }
            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
