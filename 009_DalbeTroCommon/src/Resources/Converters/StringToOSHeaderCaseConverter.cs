/*
 * Changes header text to lower case on UWP and to upper case on every other platform.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class StringToOSHeaderCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String stringValue = value as String;
            if (stringValue != null)
            {
                // The runtime platform is checked on every conversion, not cached.
                if (Device.RuntimePlatform == Device.UWP)
                {
                    // Invariant casing keeps the result the same whatever the device culture is,
                    // for example under Turkish dotted and dotless i rules.
                    return stringValue.ToLowerInvariant();
                }
                else
                {
                    return stringValue.ToUpperInvariant();
                }
            }

            // Non-string input, including null, passes through unchanged.
            return value;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
