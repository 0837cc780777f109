/*
 * Joins the items of any IList into a comma-separated string through ListHelpers. Values that are
 * not an IList give an empty string.
 */
using Xamarin.Forms;
using System;
using System.Collections;
using FenraVel.Common.Helpers;

namespace DalbeTro.Common.Resources.Converters
{
    public class ListToCommaSeperatedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var list = value as IList;
            if (list != null)
            {
                // An empty list with a string parameter shows that parameter as placeholder text.
                // Without one, even an empty list goes to the helper.
                if (list.Count == 0 && parameter is string)
                {
                    return (string)parameter;
                }
                return ListHelpers.ListToCommaSeperatedString(list);
            }
            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
