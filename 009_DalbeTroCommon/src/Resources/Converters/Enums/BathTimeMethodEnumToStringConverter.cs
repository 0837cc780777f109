using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.Resx.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    /// <summary>
    /// A null or non-enum value shows the Unknown label. With the parameter "Empty", an unset
    /// method shows nothing instead.
    /// </summary>
    public class BathTimeMethodEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter as string == "Empty" && !(value is BathTimeMethodEnum method && method != BathTimeMethodEnum.Unknown))
                return string.Empty;

            try
            {
                return EnumHelpers.BathTimeMethodEnumToString((BathTimeMethodEnum)value);
            }
            catch
            {

            }

            return Locale_Enums.Unknown;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null, so a two-way binding never writes a value back.
            return null;
        }
    }
}
