/*
 * Formats a numeric amount with a fluid millilitre or fluid ounce suffix. The unit comes from a
 * Boolean parameter if one is given, and otherwise from the user account's UseMetric setting.
 */
using Xamarin.Forms;
using System;
using FenraVel.Common.Services;
using FenraVel.Resx.Shared;

namespace DalbeTro.Common.Resources.Converters
{
    public class LiquidAmountToFormattedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal amount;
            // Parses the value's text with the current culture. Anything null or non-numeric is
            // returned unchanged.
            if (value != null && Decimal.TryParse(value.ToString(), out amount))
            {
                var useMetric = false;

                // The parameter must be an actual boxed bool. A string such as "True" is not a
                // Boolean, so it falls through to the account setting.
                if (parameter is Boolean)
                {
                    useMetric = (bool)parameter;
                }
                else
                {
                    useMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;
                }

                // Zero and negative amounts both show as "0", so -5 shows as "0" followed by the
                // suffix. Positive amounts use GlobalConstants.DecimalAmountToStringFormatter.
                var amountAsString = amount > 0 ? amount.ToString(GlobalConstants.DecimalAmountToStringFormatter) : "0";

                return $"{amountAsString} {(useMetric ? Locale_Shared.FluidMillilitersSuffix : Locale_Shared.FluidOuncesSuffix)}";
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
