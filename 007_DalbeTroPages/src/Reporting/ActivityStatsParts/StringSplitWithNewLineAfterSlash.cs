using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    /// <summary>
    /// Breaks a column header such as "Sessions/Day" after each slash so it wraps onto two lines.
    /// </summary>
    public class StringSplitWithNewLineAfterSlash : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string)?.Replace("/", "/" + Environment.NewLine);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string)?.Replace("/" + Environment.NewLine, "/");
        }
    }
}
