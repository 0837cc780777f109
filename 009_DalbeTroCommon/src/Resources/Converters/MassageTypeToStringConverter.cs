/*
 * Builds a display label for a Massage from its body-part flags. Full body takes priority over
 * everything else. Otherwise the selected parts are listed in a fixed order, Legs, Arms, Tummy,
 * Back, Feet, Hands, with ", " between them. Values that are not a Massage are returned unchanged.
 */
using System;
using FenraVel.Models.BabyCare;
using System.Text;
using FenraVel.Resx.BabyCare.Massage;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class MassageTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var massage = value as Massage;
            if (massage == null)
            {
                return value;
            }

            // Returns only the full-body label, even when individual part flags are also set.
            if(massage.IsMassageTypeFullBody)
            {
                return Locale_Massage.MassageType_FullBody_Label;
            }
            // Each selected label is appended with a trailing ", ", and the last one is removed at
            // the end.
            var build = new StringBuilder();
            if (massage.IsMassageTypeLegs)
            {
                build.Append(Locale_Massage.MassageType_Legs_Label + ", ");
            }
            if (massage.IsMassageTypeArms)
            {
                build.Append(Locale_Massage.MassageType_Arms_Label + ", ");
            }
            if (massage.IsMassageTypeTummy)
            {
                build.Append(Locale_Massage.MassageType_Tummy_Label + ", ");
            }
            if (massage.IsMassageTypeBack)
            {
                build.Append(Locale_Massage.MassageType_Back_Label + ", ");
            }
            if (massage.IsMassageTypeFeet)
            {
                build.Append(Locale_Massage.MassageType_Feet_Label + ", ");
            }
            if (massage.IsMassageTypeHands)
            {
                build.Append(Locale_Massage.MassageType_Hands_Label + ", ");
            }
            
            // TrimEnd strips every trailing comma and space. For example, Legs and Feet give
            // "Legs, Feet, ", which becomes "Legs, Feet". No flags at all give an empty string. A
            // localized label that itself ends in a comma or space would lose those characters too
            // when it comes last.
            return build.ToString().TrimEnd(new char[] { ',', ' ' });
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
