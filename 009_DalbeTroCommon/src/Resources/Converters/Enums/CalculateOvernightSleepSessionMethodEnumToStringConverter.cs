/*
 * Binding converter that shows a CalculateOvernightSleepSessionMethodEnum as the text from
 * EnumHelpers, with the localized Unknown text as the fallback.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Resx.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    public class CalculateOvernightSleepSessionMethodEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return EnumHelpers.CalculateOvernightSleepSessionMethodEnumToString((CalculateOvernightSleepSessionMethodEnum)value);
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
            // Reverse conversion throws, so this converter supports only one-way bindings.
            throw new NotImplementedException();
        }
    }
}
