/*
 * Pairs an hour number with its display text, formatted for the device by adding that many hours
 * to a fixed date.
 */
using System;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.Settings.Ads
{
    public class AvailableTime
    {
        public AvailableTime(int hourOfDay)
        {
            HourOfDay = hourOfDay;
            TimeOfDayAsString = GlobalServices.LocaleDateTimeService.ConvertToDeviceTimeFormat(StartDate.AddHours(hourOfDay));
        }
        
        public string TimeOfDayAsString { get; set; }

        public int HourOfDay { get; }

        /// <summary>
        /// Only the time part is shown, so hour 13 gives 13:00 and hour 25 rolls past midnight to
        /// 01:00.
        /// </summary>
        private static readonly DateTime StartDate = new DateTime(2022, 1, 1);
    }
}
