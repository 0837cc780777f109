/*
 * Turns a DoctorVisitTypeEnum into display text through EnumHelpers for binding. Any failure
 * yields Locale_Enums.Unknown instead.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.Health;
using FenraVel.Resx.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    [ExcludeFromCodeCoverage]
    public class DoctorVisitTypeEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null or differently typed value makes this cast throw. The empty catch absorbs
                // that, along with any exception from the helper.
                return EnumHelpers.DoctorVisitTypeEnumToString((DoctorVisitTypeEnum)value);
            }
            catch
            {
            }

            return Locale_Enums.Unknown;
        }

        /// <summary>
        /// Hands the incoming value straight back; display text is never parsed into an enum.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
