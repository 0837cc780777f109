using System;
using System.Globalization;
using FenraVel.Resx.Shared;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// Marks a field caption as required by appending the required-field symbol.
    /// </summary>
    public class AddRequiredSymbolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"{value} {Locale_Shared.RequiredFieldSymbol}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
