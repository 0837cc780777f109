/*
 * Reports whether a bound activity is new, meaning it is null or its Id is Guid.Empty. A new
 * activity gives true, or false when the parameter's string is "Inverted"; an activity that has an
 * Id gives the opposite.
 */
using Xamarin.Forms;
using System;
using FenraVel.Contracts.Models.Activity;

namespace DalbeTro.Common.Resources.Converters
{
    public class ActivityIsNewToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var activity = value as IActivity;
            // isInverted holds the result for a new activity. It is true unless the parameter is
            // "Inverted".
            var isInverted = parameter == null || parameter.ToString() != "Inverted";

            if (activity == null)
            {
                return isInverted;
            }

            if (activity.Id == Guid.Empty)
            {
                return isInverted;
            }
            return !isInverted;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null, so the conversion has no way back.
            return null;
        }
    }
}
