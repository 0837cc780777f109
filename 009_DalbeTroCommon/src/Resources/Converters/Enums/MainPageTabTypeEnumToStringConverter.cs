/*
 * Converts a MainPageTabTypeEnum into display text via EnumHelpers for bindings, yielding
 * Locale_Enums.Unknown on any exception.
 */
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.Resx.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    [ExcludeFromCodeCoverage]
    public class MainPageTabTypeEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unboxing null or a value of another type throws. The empty catch discards it,
                // and the Unknown text follows.
                return EnumHelpers.MainPageTabTypeEnumToString((MainPageTabTypeEnum)value);
            }
            catch
            {
            }

            return Locale_Enums.Unknown;
        }

        /// <summary>
        /// Always null; tab text is never mapped back to the enum.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
