using System;
using System.Globalization;

namespace FenraVel.Common.PCL.Common.Helpers
{
    /// <summary>
    /// Bit operations on [Flags] enums (purchase levels, days of week), callable as extensions.
    /// </summary>
    public static class EnumFlagHelpers
    {
        /// <summary>
        /// True when every bit of flag is set in value; like Enum.HasFlag, a zero flag is always held.
        /// </summary>
        public static bool Has<T>(this T value, T flag) where T : struct, Enum
        {
            long bits = ToInt64(flag);
            return (ToInt64(value) & bits) == bits;
        }

        /// <summary>
        /// Returns value with the bits of flag set as well.
        /// </summary>
        public static T Add<T>(this T value, T flag) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), ToInt64(value) | ToInt64(flag));
        }

        private static long ToInt64<T>(T value) where T : struct, Enum
        {
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }
    }
}
