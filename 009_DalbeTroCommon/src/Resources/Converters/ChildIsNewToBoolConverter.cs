/*
 * Reports whether a bound Child is new, meaning it is null or its ChildId is Guid.Empty. A new
 * child gives true, or false when the parameter is "Inverted"; an existing child gives the
 * opposite.
 */
using Xamarin.Forms;
using System;
using FenraVel.Models.Setting;

namespace DalbeTro.Common.Resources.Converters
{
    public class ChildIsNewToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Child child = value as Child;
            // isInverted holds the result for a new child. It is true unless the parameter is
            // "Inverted".
            var isInverted = parameter == null || parameter.ToString() != "Inverted";

            if (child == null)
            {
                return isInverted;
            }

            if (child.ChildId == Guid.Empty)
            {
                return isInverted;
            }
            return !isInverted;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
