/*
 * Binding converter that turns a BabyMoodEnum into a one-character glyph string for an icon-font
 * label, working in one direction only.
 */
using FenraVel.Models.Enums.BabyCare;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters.Enums
{
    /// <summary>
    /// Maps each mood to a glyph from an icon font; Unknown maps to no icon.
    /// </summary>
    public class BabyMoodEnumToIconStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The pattern check keeps null and other types out of the switch, so they never reach
            // the cast.
            if (value is BabyMoodEnum)
            {
                switch ((BabyMoodEnum)value)
                {
                    case BabyMoodEnum.Unknown:
                        return string.Empty;
                    case BabyMoodEnum.Excited:
                        return "\uF59A";
                    case BabyMoodEnum.Happy:
                        return "\uF118";
                    case BabyMoodEnum.Indifferent:
                        return "\uF11A";
                    case BabyMoodEnum.Sad:
                        return "\uF119";
                    case BabyMoodEnum.Cry:
                        return "\uF5B3";
                }
            }

            // Non-enum input, and any mood value missing from the switch, is returned unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse binding is unsupported, so a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}
