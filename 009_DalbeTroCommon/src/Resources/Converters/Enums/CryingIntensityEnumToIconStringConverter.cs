/*
 * Binding converter that turns a CryingIntensityEnum into a one-character glyph string for an
 * icon-font label, working in one direction only.
 */
using FenraVel.Models.Enums.DailyActivities;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    public class CryingIntensityEnumToIconStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type check keeps null and other types out of the switch, so the cast below
            // cannot fail.
            if (value is CryingIntensityEnum)
            {
                switch ((CryingIntensityEnum)value)
                {
                    // Unknown shows no icon rather than an empty glyph.
                    case CryingIntensityEnum.Unknown:
                        return string.Empty;
                    case CryingIntensityEnum.Light:
                        // Light, Medium and Desperate return the same strings as Indifferent, Sad
                        // and Cry in BabyMoodEnumToIconStringConverter; Intense has its own glyph.
                        return "\uF11A";
                    case CryingIntensityEnum.Medium:
                        return "\uF119";
                    case CryingIntensityEnum.Intense:
                        return "\uF5B4";
                    case CryingIntensityEnum.Desperate:
                        return "\uF5B3";
                }
            }

            // Non-enum input, and any intensity missing from the switch, is returned unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse binding is unsupported and throws.
            throw new NotImplementedException();
        }
    }
}
