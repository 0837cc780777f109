/*
 * Binding converter that shows a BreastEnum as the full text from EnumHelpers, with the localized
 * Unknown text as the fallback.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Enums;
using FenraVel.Resx.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    public class BreastFeedingEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return EnumHelpers.BreastEnumToString((BreastEnum)value);
            }
            catch
            {

            }

            // Reached when unboxing fails on null or another type, or when the helper throws; the
            // empty catch discards the exception.
            return Locale_Enums.Unknown;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion returns null rather than throwing.
            return null;
        }
    }
}
