using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Puts multi-line text on one line: each line break (CR LF, LF or CR) becomes one space.
    /// Values that are not strings are returned unchanged.
    /// </summary>
    public class ReplaceLineFeedWithSpaceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string text))
                return value;

            return text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
