/*
 * Provides two extension helpers: a conditional in-place removal for any IList, and a one-to-one
 * mapping from the framework's DayOfWeek to the DaysOfWeek enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Models.Enums.Event;

namespace FenraVel.Common.Helpers
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Matches are copied into a separate list first, so the source is not modified while it is
        /// being enumerated. Null items are never tested or removed. Each match is removed with
        /// list.Remove, so duplicates are removed once per matching copy.
        /// </summary>
        public static void Remove<T>(this IList<T> list, Func<T, bool> condition) =>
            (from i in list where i != null where condition(i) select i).ToList().ForEach(m => list.Remove(m));

        public static DaysOfWeek ToDaysOfWeek(this DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return DaysOfWeek.Monday;

                case DayOfWeek.Tuesday:
                    return DaysOfWeek.Tuesday;

                case DayOfWeek.Wednesday:
                    return DaysOfWeek.Wednesday;

                case DayOfWeek.Thursday:
                    return DaysOfWeek.Thursday;

                case DayOfWeek.Friday:
                    return DaysOfWeek.Friday;

                case DayOfWeek.Saturday:
                    return DaysOfWeek.Saturday;

                case DayOfWeek.Sunday:
                    return DaysOfWeek.Sunday;

                default:
                    throw new ArgumentOutOfRangeException(nameof(dayOfWeek), dayOfWeek, null);
            }
        }
    }
}
