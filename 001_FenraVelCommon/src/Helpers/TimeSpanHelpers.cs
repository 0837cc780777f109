/*
 * Formats durations either as clock-style strings or as localized abbreviated text, choosing which
 * components to show from the size of the span. Unit abbreviations come from the shared localized
 * resources.
 */
using System;
using Shared = FenraVel.Resx.Shared;

namespace FenraVel.Common.Helpers
{
    public static class TimeSpanHelpers
    {
        /// <summary>
        /// Shows days only when they are nonzero, and hours when days or hours are nonzero, all
        /// zero-padded: 1 h 2 min 3 s gives "01:02:03", and 90 s gives "01:30".
        /// </summary>
        public static string TimeSpanToFormattedString(TimeSpan timeSpan)
        {
            if (timeSpan.Hours > 0 || timeSpan.Days > 0)
                return timeSpan.Days > 0 ? timeSpan.ToString("dd\\:hh\\:mm\\:ss") : timeSpan.ToString("hh\\:mm\\:ss");

            return timeSpan.ToString("mm\\:ss");
        }

        /// <summary>
        /// Leaves the leading field unpadded: 65 s gives "1:05", 3725 s gives "1:02:05", and 90000
        /// s gives "1.01:00:00". Zero alone returns "00:00".
        /// </summary>
        public static string SecondsToFormattedString(int seconds)
        {
            if (seconds == 0)
                return new TimeSpan().ToString("mm\\:ss");

            var timeSpan = new TimeSpan(0,0,seconds);
            if (timeSpan.Hours > 0 || timeSpan.Days > 0)
                return timeSpan.Days > 0 ? timeSpan.ToString("%d\\.hh\\:mm\\:ss") : timeSpan.ToString("%h\\:mm\\:ss");

            return timeSpan.ToString("%m\\:ss");
        }

        /// <summary>
        /// Adds days and hours when they are nonzero. Minutes are added only when there are no days
        /// and the minutes are nonzero or nothing else was added. Seconds never appear, so 45 s
        /// gives "0" plus the minutes abbreviation.
        /// </summary>
        public static string TimeSpanToLongFormattedString(this TimeSpan timeSpan)
        {
            var retval = string.Empty;

            if (timeSpan.Days != 0)
                retval = $"{timeSpan.Days} {Shared.Locale_Shared.Days_Abbreviation} ";

            if (timeSpan.Hours != 0)
                retval = $"{retval}{timeSpan.Hours} {Shared.Locale_Shared.Hours_Abbreviation} ";

            if (timeSpan.Days == 0)
            {
                if (timeSpan.Minutes != 0 || retval == string.Empty)
                    retval = $"{retval}{timeSpan.Minutes} {Shared.Locale_Shared.Minutes_Abbreviation} ";
            }

            return retval.Trim();
        }

        /// <summary>
        /// Follows the same rules but puts no space before each letter. When a sub-day span has
        /// zero minutes but a nonzero total, seconds are shown only if nothing else was added, so
        /// 30 s gives "30" plus the seconds letter.
        /// </summary>
        public static string TimeSpanToShortFormattedString(TimeSpan timeSpan)
        {
            var retval = string.Empty;

            if (timeSpan.Days != 0)
                retval = $"{timeSpan.Days}{Shared.Locale_Shared.Day_SingleLetterAbbreviation} ";

            if (timeSpan.Hours != 0)
                retval =
                    $"{retval}{timeSpan.Hours}{Shared.Locale_Shared.Hour_SingleLetterAbbreviation} ";

            if (timeSpan.Days == 0)
            {
                if (timeSpan.Minutes != 0 || timeSpan.TotalMinutes == 0)
                {
                    retval =
                        $"{retval}{timeSpan.Minutes}{Shared.Locale_Shared.Minute_SingleLetterAbbreviation} ";
                }
                else if (retval == string.Empty)
                {
                    retval = 
                        $"{retval}{timeSpan.Seconds}{Shared.Locale_Shared.Second_SingleLetterAbbreviation} ";
                }
            }

            return retval.Trim();
        }
    }
}
