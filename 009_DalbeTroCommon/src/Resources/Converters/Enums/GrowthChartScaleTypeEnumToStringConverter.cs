using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Resx.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    [ExcludeFromCodeCoverage]
    public class GrowthChartScaleTypeEnumToStringConverter : IValueConverter
    {
        /// <summary>
        /// A null or wrongly typed value makes the cast throw, and the localized Unknown text is
        /// shown in place of the chart scale.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return EnumHelpers.GrowthChartScaleTypeEnumToString((GrowthChartScaleTypeEnum)value);
            }
            catch
            {
            }

            return Locale_Enums.Unknown;
        }

        /// <summary>
        /// Returns null, so a write-back never restores a chart scale from the text.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
