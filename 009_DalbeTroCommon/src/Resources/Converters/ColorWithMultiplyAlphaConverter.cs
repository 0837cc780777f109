using System;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class ColorWithMultiplyAlphaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double alphaToMultiplyWith;
            // The parameter is parsed with the invariant culture. For example, "0.5" halves the
            // colour's alpha. Anything unparsable returns the colour unchanged.
            if (value is Color && parameter != null && double.TryParse(parameter.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out alphaToMultiplyWith))
            {
                return ((Color)value).MultiplyAlpha(alphaToMultiplyWith);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
