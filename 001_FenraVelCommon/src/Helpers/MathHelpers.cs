/*
 * Converts between metric and imperial temperature, length, volume and weight using decimal
 * arithmetic. It also splits values into whole and fractional parts (pounds and ounces, feet and
 * inches) and normalizes stored amounts and temperatures to whichever system the caller asks for.
 * Conversions round to decimalPlaces, whose default of 28 is the largest value Math.Round accepts
 * for decimal. The Normalize methods pass their own fixed precisions instead.
 */
using FenraVel.Common.Services;

namespace FenraVel.Common.Helpers
{
    public static class MathHelpers
    {
        /// <summary>
        /// Computes (value - 32) * 5 / 9; for example, 212 gives 180 * 5 / 9 = 100.
        /// </summary>
        public static decimal FahrenheitToCelsius(decimal value, int decimalPlaces = 28)
            => System.Math.Round((value - 32) * 5 / 9, decimalPlaces);

        public static decimal CelsiusToFahrenheit(decimal value, int decimalPlaces = 28)
            => System.Math.Round(value * 9 / 5 + 32, decimalPlaces);

        public static decimal InchesToCentimeters(decimal value, int decimalPlaces = 28)
            => System.Math.Round(value * (decimal)2.54, decimalPlaces);

        public static decimal CentimetersToInches(decimal value, int decimalPlaces = 28)
            => System.Math.Round(value / (decimal)2.54, decimalPlaces);

        /// <summary>
        /// If rounding the product throws, the error is reported and the product is retried at 6
        /// places. If the retry also throws, it is reported again and the input is returned
        /// unconverted.
        /// </summary>
        public static decimal OuncesToMilliliters(this decimal value, int decimalPlaces = 28)
        {
            try
            {
                return System.Math.Round(value * (decimal)29.57353, decimalPlaces);
            }
            catch (System.Exception e)
            {
                GlobalServices.Analytics.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Method", "OuncesToMilliliters" },
                    { "Value", value.ToString() },
                    { "decimalPlaces", decimalPlaces.ToString() },
                }, true);
                try
                {
                    return System.Math.Round(value * (decimal)29.57353, 6);
                }
                catch (System.Exception e2)
                {
                    GlobalServices.Analytics.TrackError(e2, new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "Method", "OuncesToMilliliters2" },
                        { "Value", value.ToString() },
                        { "decimalPlaces", "6" },
                    }, true);
                    return value;
                }
            }
        }

        public static decimal MillilitersToOunces(this decimal value, int decimalPlaces = 28)
            => System.Math.Round(value / (decimal)29.57353, decimalPlaces);

        public static decimal PoundsToKilograms(decimal value, int decimalPlaces = 28) 
            => System.Math.Round(value * (decimal)0.4535924, decimalPlaces);

        /// <summary>
        /// Returns the whole pounds in an ounce total; for example, 40 oz gives floor(2.5) = 2.
        /// </summary>
        public static int GetPoundsPartFromOunces(decimal value)
            => (int)System.Math.Floor(value / 16);

        public static decimal PoundsToOunces(decimal value, int decimalPlaces = 28)
            => System.Math.Round(value * 16, decimalPlaces);

        public static decimal KilogramsToPounds(decimal value, int decimalPlaces = 28)
            => System.Math.Round(value / (decimal)0.4535924, decimalPlaces);

        /// <summary>
        /// Returns the fractional pound as ounces, unrounded; for example, 2.25 lb gives 0.25 * 16
        /// = 4.
        /// </summary>
        public static decimal GetOuncePartFromPounds(decimal value)
            => (value - System.Math.Floor(value)) * 16;

        public static decimal OuncesToPounds(decimal value, int decimalPlaces = 28)
            => System.Math.Round(value / 16, decimalPlaces);

        /// <summary>
        /// The cast truncates, so 5.8 ft gives 0.8 * 12 = 9.6, returned as 9.
        /// </summary>
        public static int GetInchesPartFromFeet(decimal value)
            => (int)((value - System.Math.Floor(value)) * 12);

        /// <summary>
        /// For example, 70 in gives floor(5.83…) = 5.
        /// </summary>
        public static int GetFeetPartFromInches(decimal value)
            => (int)System.Math.Floor(value / 12);

        public static decimal InchesToFeet(int value, int decimalPlaces = 28)
            => System.Math.Round((decimal)value / 12, decimalPlaces);

        public static decimal FeetToInches(int value, int decimalPlaces = 28)
            => System.Math.Round((decimal)(value * 12), decimalPlaces);

        /// <summary>
        /// Returns the amount unchanged when it is already in the target system. Otherwise it
        /// converts ounces to whole milliliters, or milliliters to ounces at one decimal, so 4 oz
        /// becomes 118 ml and 100 ml becomes 3.4 oz.
        /// </summary>
        public static decimal NormalizeAmount(this decimal amount, bool isAmountMetric, bool normalizeToIsMetric)
        {
            if (normalizeToIsMetric)
            {
                if (isAmountMetric)
                {
                    return amount;
                }
                else
                {
                    return OuncesToMilliliters(amount, 0);
                }
            }
            else
            {
                if (isAmountMetric)
                {
                    return MillilitersToOunces(amount, 1);
                }
                    
                return amount;
            }
        }

        /// <summary>
        /// Follows the same pattern for temperature: Fahrenheit converts to whole Celsius, and
        /// Celsius converts to Fahrenheit at one decimal, so 98.6 becomes 37 and 37 becomes 98.6.
        /// </summary>
        public static decimal NormalizeTemperature(decimal temperature, bool isAmountMetric, bool normalizeToIsMetric)
        {
            if (normalizeToIsMetric)
            {
                if (isAmountMetric)
                {
                    return temperature;
                }
                else
                {
                    return FahrenheitToCelsius(temperature, 0);
                }
            }
            else
            {
                if (isAmountMetric)
                {
                    return CelsiusToFahrenheit(temperature, 1);
                }

                return temperature;
            }
        }
    }
}
