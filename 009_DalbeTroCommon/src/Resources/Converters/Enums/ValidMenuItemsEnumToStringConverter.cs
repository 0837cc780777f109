/*
 * Converts a ValidMenuItems value to display text using EnumHelpers.ValidMenuItemsToString,
 * returning Locale_Enums.Unknown when conversion throws.
 */
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Resx.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    [ExcludeFromCodeCoverage]
    public class ValidMenuItemsEnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Null or a value of another type throws on the cast. The empty catch absorbs it,
                // so Convert never fails.
                return EnumHelpers.ValidMenuItemsToString((ValidMenuItems)value);
            }
            catch
            {
            }

            return Locale_Enums.Unknown;
        }

        /// <summary>
        /// Reverse conversion is unsupported and throws on every call, so bindings must stay
        /// one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
