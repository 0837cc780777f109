/*
 * Builds and parses file names of the form date#guid.json for stored items and
 * date#guid#action.txt for sync entries. The date part is a fixed-width, invariant-culture
 * timestamp, so sorting the names as text keeps them in chronological order. The parsers find
 * fields by the '#' and '.' separators, so they depend on the layout the builders produce.
 */
using System;
using System.Globalization;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;

namespace FenraVel.Common.Helpers
{
    public static class FileNameHelper
    {
        public static readonly string DateTimeFormatString = "yyyy'_'MM'_'dd'T'HH'_'mm'_'ss";
        public static readonly string FileNameExt = ".json";
        public static readonly string SyncFileNameExt = ".txt";

        public static string GetFileNameForDateAndGUID(DateTime dateTime, Guid guid) =>
            $"{GetFileNameForDate(dateTime)}#{guid}{FileNameExt}";

        public static string GetFileNameForDate(DateTime dateTime) =>
            dateTime.ToString(DateTimeFormatString, CultureInfo.InvariantCulture);

        public static string GetFileNameForGuid(Guid guid) => $"{guid}{FileNameExt}";

        /// <summary>
        /// Parses the text before the first '#' with the invariant culture. If the year falls
        /// outside 2000–2050 and the UI calendar is not Gregorian, the text is parsed again with
        /// the current UI culture. The upper bound is skipped when the UI language code is "am".
        /// Any failure, including a name with no '#', is reported to analytics and returns new
        /// DateTime(0), which is DateTime.MinValue.
        /// </summary>
        public static DateTime GetDateTimeFromFileName(string fileName)
        {
            try
            {
                var result = DateTime.ParseExact(fileName.Substring(0, fileName.IndexOf("#")), DateTimeFormatString, CultureInfo.InvariantCulture);

                if (result.Year < 2000 || (result.Year > 2050 && CultureInfo.CurrentUICulture.TwoLetterISOLanguageName != "am"))
                {
                    if (CultureInfo.CurrentUICulture.Calendar.GetType().Name != "GregorianCalendar")
                        result = DateTime.ParseExact(fileName.Substring(0, fileName.IndexOf("#")), DateTimeFormatString, CultureInfo.CurrentUICulture);
                }

                return result;
            }
            catch (Exception e)
            {
                GlobalServices.Analytics.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"GetDateTimeFromFileName", fileName},
                    {"CurrentUICulture.Name", CultureInfo.CurrentUICulture.Name},
                }, true);

                return new DateTime(0);
            }
        }

        /// <summary>
        /// Reads the text between the first '#' and the first '.', and returns null when that text
        /// is not a valid GUID.
        /// </summary>
        public static Guid? GetIdFromFileName(string fileName)
        {
            var i = fileName.IndexOf("#") + 1;
            var length = fileName.IndexOf(".") - i;

            if (Guid.TryParse(fileName.Substring(i, length), out var id))
                return id;
            return null;
        }

        public static string GetSyncFileNameForDateGUIDAndAction(DateTime dateTime, Guid guid, SyncActionEnum syncActionEnum) =>
            $"{GetFileNameForDate(dateTime)}#{guid}#{syncActionEnum}{SyncFileNameExt}";

        /// <summary>
        /// Reads the text between the first and second '#', which is where the GUID sits in a sync
        /// name, and returns null when TryParse fails.
        /// </summary>
        public static Guid? GetIdFromSyncFileName(string syncFileName)
        {
            var i = syncFileName.IndexOf("#") + 1;
            var length = syncFileName.IndexOf("#", i) - i;

            if (Guid.TryParse(syncFileName.Substring(i, length), out var id))
                return id;
            return null;
        }
    }
}
