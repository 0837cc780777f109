/*
 * Builds a readable list of which body parts a NailClipping entry covers, using the localized feet
 * and hands labels.
 */
using FenraVel.Models.BabyCare;
using FenraVel.Resx.BabyCare.NailClipping;
using System;
using System.Globalization;
using System.Text;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class NailClippingTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is NailClipping nailClipping))
            {
                // Anything other than a NailClipping, including null, passes through untouched.
                return value;
            }

            StringBuilder stringBuilder = new StringBuilder();
            if (nailClipping.IsClippingTypeFeet)
            {
                stringBuilder.Append(Locale_NailClipping.Type_Feet_Label);

                // The separator is added only when hands will follow, so a single part gets no
                // trailing comma.
                if (nailClipping.IsClippingTypeHands)
                {
                    stringBuilder.Append(", ");
                }
            }

            if (nailClipping.IsClippingTypeHands)
            {
                stringBuilder.Append(Locale_NailClipping.Type_Hands_Label);
            }

            // Both flags give "Feet, Hands" in that order, one flag gives just its label, and
            // neither gives an empty string.
            return stringBuilder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
