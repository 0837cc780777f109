/*
 * Turns an ActivityAccessLevelEnum value into its localized label for display; any exception, such
 * as casting null or a value of another type, falls back to the localized Unknown label.
 */
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Resx.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    public class ActivityAccessLevelEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return EnumHelpers.ActivityAccessLevelEnumToString((ActivityAccessLevelEnum)value);
            }
            catch
            {

            }

            // Reached only when the cast or the helper threw.
            return Locale_Enums.Unknown;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A write-back never restores an access level from the text.
            return null;
        }
    }
}
