/*
 * Formats .NET DateTime values as text using the device's locale and date/time settings. Two
 * conversions turn the value into epoch milliseconds and format it with cached Android formatters,
 * which are built on first use and rebuilt only by RefreshProviders. The day-of-week conversion
 * calls DateUtils on each call instead.
 */
using System;
using Android.Content;
using Android.Text.Format;
using Java.Text;
using Java.Util;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.LocaleDateTime;

namespace DalbeTro.Android.Services
{
    public class LocaleDateTimeService : ILocaleDateTimeService
    {
        private Java.Text.DateFormat _dateFormat;
        private Java.Text.DateFormat _timeFormat;
        private readonly Context _applicationContext;

        public LocaleDateTimeService(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        /// <summary>
        /// Rereads the user's current date and time patterns from the context; call it again after
        /// a locale or 12/24-hour change, or the cached formatters keep the old pattern.
        /// </summary>
        public void RefreshProviders()
        {
            _dateFormat = global::Android.Text.Format.DateFormat.GetDateFormat(_applicationContext);
            _timeFormat = global::Android.Text.Format.DateFormat.GetTimeFormat(_applicationContext);
        }

        public string ConvertToDeviceShortDateFormat(DateTime inputDateTime)
        {
            long? androidDate = DateTimeHelpers.ConvertDateTimeToUnixTime(inputDateTime,
                isDatarequiredInMilliSeconds:true);           

            // A null from the helper means the value could not be converted, so an empty string is
            // returned without touching a formatter.
            if (!androidDate.HasValue)
                return string.Empty;

            if (_dateFormat == null)
                RefreshProviders();

            // The using disposes the managed wrapper of the Java Date once formatting is done.
            using (Java.Util.Date outputDate = new Java.Util.Date(androidDate.Value))
                return _dateFormat.Format(outputDate);
        }

        public string ConvertToDeviceTimeFormat(DateTime inputDateTime)
        {
            long? androidDate = DateTimeHelpers.ConvertDateTimeToUnixTime(inputDateTime,
                isDatarequiredInMilliSeconds:true);           

            if (!androidDate.HasValue)
                return string.Empty;

            if (_timeFormat == null)
                RefreshProviders();

            using (Java.Util.Date outputDate = new Java.Util.Date(androidDate.Value))
                return _timeFormat.Format(outputDate);
        }

        public string DateToStringShortWithDayOfWeek(DateTime inputDateTime, bool useShortDayOfWeek)
        {
            if (inputDateTime == DateTime.MinValue)
                return string.Empty;

            // Subtracting the UTC epoch gives milliseconds since 1970, so 1970-01-02 00:00 UTC
            // yields 86400000; the later cast to long drops any fraction of a millisecond.
            DateTime utcInputDateTime = inputDateTime.ToUniversalTime();
            DateTime utcBaseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			double millisecondsFromEpoch = utcInputDateTime.Subtract(utcBaseTime).TotalMilliseconds;

            FormatStyleFlags flags;
            // The month is always abbreviated; the flag only decides whether the weekday is too.
            if (useShortDayOfWeek)
                flags = FormatStyleFlags.ShowDate | FormatStyleFlags.ShowWeekday | FormatStyleFlags.AbbrevMonth | FormatStyleFlags.AbbrevWeekday;
            else
                flags = FormatStyleFlags.ShowDate | FormatStyleFlags.ShowWeekday | FormatStyleFlags.AbbrevMonth;

            string formattedDateTime = DateUtils.FormatDateTime(_applicationContext, (long) millisecondsFromEpoch, flags);

            return formattedDateTime;
        }
    }
}
