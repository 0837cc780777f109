/*
 * Shows a solid-food feeding as its optional amount followed by a comma-separated list of food
 * types.
 */
using System;
using System.Collections;
using System.Globalization;
using FenraVel.Common.Helpers;
using FenraVel.Models.DailyActivity;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class SolidFoodAmountAndTypesToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is SolidFoodFeeding instance))
            {
                return value;
            }

            // TypesOfFood is passed through an "as IList" cast, so a collection that does not
            // implement IList reaches the helper as null.
            string foodTypes = ListHelpers.ListToCommaSeperatedString(instance.TypesOfFood as IList);
            // An amount that is null, empty or only whitespace is left out, so the output is just
            // the types.
            if (string.IsNullOrWhiteSpace(instance.Amount))
            {
                return foodTypes;
            }

            // The amount comes first, separated from the types by one space.
            return instance.Amount + " " + foodTypes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
