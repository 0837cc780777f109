/*
 * Converts between DateTime values and Unix time counted from 1970-01-01 UTC.
 */
using System;

namespace FenraVel.Common.PCL.Common.Helpers
{
    public class DateTimeHelpers
    {
        private static readonly DateTime EpochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long? ConvertDateTimeToUnixTime(DateTime? date, bool isDatarequiredInMilliSeconds = false, DateTimeKind dateTimeKind = DateTimeKind.Local)
        {
            // SpecifyKind relabels the value as dateTimeKind without shifting it, and
            // ToUniversalTime then converts it. Seconds are rounded to a whole number before
            // scaling, so millisecond output is always a multiple of 1000; null input gives null.
            return date.HasValue
                ? Convert.ToInt64((DateTime.SpecifyKind(date.Value, dateTimeKind).ToUniversalTime() - EpochDateTime).TotalSeconds)
                  * (isDatarequiredInMilliSeconds ? 1000 : 1)
                : (long?)null;
        }

        public static DateTime FromUnixTime(long unixTimeMillis)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddMilliseconds(unixTimeMillis);
        }
    }
}
