/*
 * Extension methods that format a DateTime as short time or short date text by handing it straight
 * to GlobalServices.LocaleDateTimeService.
 */
using System;
using FenraVel.Common.Services;

namespace FenraVel.Common.PCL.Common.Helpers
{
    public static class DateTimeExtensions
    {
        public static string ToDeviceShortTimeString(this DateTime dateTime)
        {
            return GlobalServices.LocaleDateTimeService.ConvertToDeviceTimeFormat(dateTime);
        }

        public static string ToDeviceShortDateString(this DateTime dateTime)
        {
            return GlobalServices.LocaleDateTimeService.ConvertToDeviceShortDateFormat(dateTime);
        }
    }
}
