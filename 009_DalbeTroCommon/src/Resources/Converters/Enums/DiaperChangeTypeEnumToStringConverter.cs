using FenraVel.Common.Helpers;
using FenraVel.Models.Enums;
using FenraVel.Resx.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    [ExcludeFromCodeCoverage]
    public class DiaperChangeTypeEnumToStringConverter : IValueConverter
    {
        /// <summary>
        /// A null or wrongly typed value makes the cast throw, and the localized Unknown text is
        /// shown in place of the change type.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return EnumHelpers.DiaperChangeTypeEnumToString((DiaperChangeTypeEnum)value);
            }
            catch
            {
            }

            return Locale_Enums.Unknown;
        }

        /// <summary>
        /// Returns null, so a write-back never restores a change type from the text.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
