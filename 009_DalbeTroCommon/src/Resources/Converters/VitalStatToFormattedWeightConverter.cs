/*
 * Shows a VitalStat weight as kilograms or as pounds and ounces, depending on the stat's own
 * metric flag.
 */
using System;
using System.Globalization;
using FenraVel.Common.Helpers;
using FenraVel.Models.Health;
using FenraVel.Resx.Shared;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class VitalStatToFormattedWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            VitalStat vitalStat = value as VitalStat;

            if (vitalStat == null)
            {
                // Non-VitalStat input, including null, is returned unchanged.
                return value;
            }

            if (vitalStat.IsWeightMetric)
            {
                // Metric weight is rounded to three decimals, so 3.14159 becomes "3.142" followed
                // by the kilogram suffix.
                return Math.Round(vitalStat.Weight, 3) + " " + Locale_Shared.KilogramSuffix;
            }
            else
            {
                // The int cast drops the fraction, so for 7.5 the pounds part is 7 and only the
                // 0.5 remainder goes to MathHelpers.PoundsToOunces with the argument 1.
                int poundsPortion = (int)vitalStat.Weight;
                decimal ouncesPortion = MathHelpers.PoundsToOunces(vitalStat.Weight - poundsPortion, 1);

                // G29 on the decimal ounce value trims trailing zeros, so a whole number of ounces
                // prints without a decimal part.
                return $"{poundsPortion} {Locale_Shared.PoundsSuffix} {ouncesPortion:G29} {Locale_Shared.WeightOunceSuffix}";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
