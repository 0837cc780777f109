using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Half of a number (a height or width), e.g. so that a line runs to the middle of its panel;
    /// anything that is not a number gives 0.
    /// </summary>
    public class NumberToHalfConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double number ? number / 2 : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
