/*
 * Shows a Sleeping entry as its start and end times joined by a hyphen.
 */
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Models.DailyActivity;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Converters
{
    public class SleepingToStartAndEndStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Sleeping sleeping))
            {
                // Non-Sleeping input, including null, is returned unchanged.
                return value;
            }

            // Both ends go through the same device time formatter, and there is no space around
            // the hyphen.
            return string.Format("{0}-{1}", sleeping.OccurredDate.ToDeviceShortTimeString(), sleeping.EndedAt.ToDeviceShortTimeString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
