/*
 * Converts a server-supplied DateTime to device local time, treating values of unspecified kind as
 * UTC and passing DateTime.MinValue through unchanged.
 */
using System;

namespace FenraVel.Common.PCL.Contracts
{
    public static class DateTimeExtensions
    {
        public static DateTime ToLocalTimeFromServerUtc(this DateTime serverDateTime)
        {
            // MinValue comes back as is, so an unset date stays recognizable instead of shifting
            // by the local offset.
            if (serverDateTime == DateTime.MinValue)
            {
                return serverDateTime;
            }

            if (serverDateTime.Kind == DateTimeKind.Unspecified)
            {
                // Dates from server are UTC.
                serverDateTime = DateTime.SpecifyKind(serverDateTime, DateTimeKind.Utc);
            }

            return serverDateTime.ToLocalTime();
        }
    }
}
