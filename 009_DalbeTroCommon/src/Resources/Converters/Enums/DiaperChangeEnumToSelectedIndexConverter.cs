/*
 * Maps a DiaperChangeTypeEnum to a zero-based picker index by subtracting one, and maps an index
 * back by adding one.
 */
using Xamarin.Forms;
using FenraVel.Models.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    [ExcludeFromCodeCoverage]
    public class DiaperChangeEnumToSelectedIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Enum value 3 gives index 2. A null or differently typed value makes the unboxing
                // throw, and the catch falls through to index 0.
                return (int)(DiaperChangeTypeEnum)value - 1;
            }
            catch
            {
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DiaperChangeTypeEnum diaperChangeTypeEnum)
            {
                return diaperChangeTypeEnum;
            }

            // Index 0 becomes enum value 1. A null or non-int value throws here, because nothing
            // catches it.
            return (DiaperChangeTypeEnum)((int)value + 1);
        }
    }
}
