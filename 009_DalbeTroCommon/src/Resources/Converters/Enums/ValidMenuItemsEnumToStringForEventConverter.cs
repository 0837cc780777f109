/*
 * Turns a ValidMenuItems value into text through EnumHelpers.ValidMenuItemToStringForEvent, a
 * different helper from ValidMenuItemsToString, with Locale_Enums.Unknown as the fallback.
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
    public class ValidMenuItemsEnumToStringForEventConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null or differently typed value throws here. That exception, like any from the
                // helper, is swallowed.
                return EnumHelpers.ValidMenuItemToStringForEvent((ValidMenuItems)value);
            }
            catch
            {
            }

            return Locale_Enums.Unknown;
        }

        /// <summary>
        /// ConvertBack throws whenever it is called, so this converter only works in one-way
        /// bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
