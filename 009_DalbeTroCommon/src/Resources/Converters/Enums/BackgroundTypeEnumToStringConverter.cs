/*
 * Binding converter that shows a BackgroundTypeEnum as the display name from EnumHelpers, with the
 * localized Unknown text as the fallback.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.Setting.Background;
using FenraVel.Resx.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    public class BackgroundTypeEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return EnumHelpers.GetBackgroundTypeNameFromEnum((BackgroundTypeEnum)value);
            }
            catch
            {

            }

            // Reached when the cast fails on null or a non-BackgroundTypeEnum value, or when the
            // helper throws; the empty catch discards the exception.
            return Locale_Enums.Unknown;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion returns null rather than throwing.
            return null;
        }
    }
}
