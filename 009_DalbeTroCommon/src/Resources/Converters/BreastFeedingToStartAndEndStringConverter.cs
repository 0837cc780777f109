/*
 * Turns a BreastFeeding entry into display text in the device's short time format. It shows only
 * the start time while EndedAt has no value, and start-end once it does. Values that are not a
 * BreastFeeding are returned unchanged.
 */
using Xamarin.Forms;
using System;
using FenraVel.Models.DailyActivity;
using FenraVel.Common.PCL.Common.Helpers;

namespace DalbeTro.Common.Resources.Converters
{
    public class BreastFeedingToStartAndEndStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var breastFeeding = value as BreastFeeding;
            if (breastFeeding == null)
            {
                return value;
            }

            if (!breastFeeding.EndedAt.HasValue)
            {
                return breastFeeding.OccurredDate.ToDeviceShortTimeString();
            }
            // Joined with a bare hyphen and no spaces, for example "09:05-09:25" on a device that
            // uses a 24-hour format.
            return $"{breastFeeding.OccurredDate.ToDeviceShortTimeString()}-{breastFeeding.EndedAt.Value.ToDeviceShortTimeString()}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
