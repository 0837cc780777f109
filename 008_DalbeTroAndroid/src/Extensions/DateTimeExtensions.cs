/*
 * Converts a DateTime to milliseconds since the Unix epoch in UTC. Values of unspecified kind are
 * treated as local time before conversion.
 */
#nullable enable
using System;

namespace DalbeTro.Android.Extensions
{
    internal static class DateTimeExtensions
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        public static long ToAndroidTimestamp(this DateTime self)
        {
            var timestamp = (long)self.ToUniversalTime().Subtract(Epoch).TotalMilliseconds;
            return timestamp;
        }
    }
}
