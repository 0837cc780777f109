/*
 * Formats dates and ages for display, using localized labels and suffixes from Locale_Shared and
 * passing other dates to GlobalServices.LocaleDateTimeService. DateToAge counts whole years, then
 * whole months past the last birthday, then weeks or days for younger children, and wraps the text
 * in Age_Format. DateToAgeInFullMonths repeats that counting but returns a number. DateToWeeks and
 * DateToMonths round the raw day span instead.
 */
using System;
using FenraVel.Common.Services;
using FenraVel.Resx.Shared;

namespace FenraVel.Common.Helpers
{
    public static class DateHelpers
    {
        public static string DateToStringShortWithDayOfWeek(this DateTime date, bool useShortDayOfWeek)
        {
            // Compares only the date parts against the local clock, so any time on the current day
            // yields the today label.
            if (date.Date == DateTime.Now.Date)
            {
                return Locale_Shared.TodayLabel;
            }

            if(date.Date == DateTime.Now.Date.AddDays(-1))
            {
                return Locale_Shared.YesterdayLabel;
            }

            return GlobalServices.LocaleDateTimeService.DateToStringShortWithDayOfWeek(date, useShortDayOfWeek);
        }

        public static string DateToAge(this DateTime birthdate, DateTime dateTime,
            bool useSingleLetterAbbreviations = false)
        {
            // Whole years completed is the year difference, minus one when the anniversary in
            // dateTime's year has not been reached yet. For example, born 15 March and measured 10
            // March gives one less.
            var years = dateTime.Year - birthdate.Year;
            if (dateTime.Month < birthdate.Month || (dateTime.Month == birthdate.Month && dateTime.Day < birthdate.Day))
                years--;

            var dateT = birthdate.AddYears(years);
            var months = 0;
            // Steps month by month from the last anniversary dateT. An exact hit counts that
            // month; otherwise the first step at or past dateTime means the previous month was the
            // last full one. Born 2020-03-15 and measured 2023-05-20, the first step past it is
            // 06-15, so months is 2.
            for (var i = 1; i <= 12; i++)
            {
                if (dateT.AddMonths(i) == dateTime)
                {
                    months = i;
                    break;
                }

                if (dateT.AddMonths(i) >= dateTime)
                {
                    months = i - 1;
                    break;
                }
            }

            var space = useSingleLetterAbbreviations ? string.Empty : " ";
            string retVal;
            if (years > 0)
            {
                var yearsSuffix = useSingleLetterAbbreviations ? Locale_Shared.Year_SingleLetterAbbreviation
                    : years == 1 ? Locale_Shared.YearSuffix : Locale_Shared.YearsSuffix;
                retVal = $"{years}{space}{yearsSuffix}";
                if (months > 0)
                {
                    var monthsSuffix = useSingleLetterAbbreviations ? Locale_Shared.Month_SingleLetterAbbreviation
                        : months == 1 ? Locale_Shared.MonthSuffix : Locale_Shared.MonthsSuffix;
                    retVal = $"{retVal} {months}{space}{monthsSuffix}";
                }
            }
            else if (months > 2)
            {
                // Reached when there is no full year and at least three months. Leftover days
                // after the last full month become whole weeks: born 2023-01-10 and measured
                // 2023-05-24 gives 4 months and 14 days, so 2 weeks.
                var dateM = (int)Math.Floor(((dateTime - dateT.AddMonths(months))).Days / 7d);
                retVal =
                    $"{months}{space}{(useSingleLetterAbbreviations ? Locale_Shared.Month_SingleLetterAbbreviation : Locale_Shared.MonthsSuffix)}";
                if (dateM > 0)
                {
                    var weeksSuffix = useSingleLetterAbbreviations ? Locale_Shared.Week_SingleLetterAbbreviation
                        : dateM == 1 ? Locale_Shared.WeekSuffix : Locale_Shared.WeeksSuffix;
                    retVal = $"{retVal} {dateM}{space}{weeksSuffix}";
                }
            }
            else
            {
                // Younger babies are shown in weeks and remaining days counted from the birthdate
                // itself, so 17 days gives 2 weeks 3 days.
                var daysFromBirthday = (dateTime - birthdate).Days;
                var dateW = (int)Math.Floor((daysFromBirthday / 7d));
                var dateD = daysFromBirthday - (dateW * 7);
                var daysSuffix = useSingleLetterAbbreviations ? Locale_Shared.Day_SingleLetterAbbreviation
                    : dateD == 1 ? Locale_Shared.Day_Abbreviation : Locale_Shared.Days_Abbreviation;

                if (dateW > 0)
                {
                    var weeksSuffix = useSingleLetterAbbreviations ? Locale_Shared.Week_SingleLetterAbbreviation
                        : dateW == 1 ? Locale_Shared.WeekSuffix : Locale_Shared.WeeksSuffix;
                    retVal = $"{dateW}{space}{weeksSuffix}";
                    if (dateD > 0)
                    {
                        retVal = $"{retVal} {dateD}{space}{daysSuffix}";
                    }
                }
                else
                {
                    // Zero days returns the just-born label directly, without passing it through
                    // Age_Format.
                    if (daysFromBirthday == 0)
                    {
                        return Locale_Shared.JustBornToolbarLabel;
                    }
                    retVal = $"{dateD}{space}{daysSuffix}";
                }
            }

            return string.Format(Locale_Shared.Age_Format, retVal);
        }

        public static double DateToWeeks(DateTime birthdate, DateTime dateTime)
        {
            // Divides the span birthdate minus dateTime by 7 and rounds to a whole number, with
            // .NET's default rounding sending midpoints to the even value.
            var timeElapsed = birthdate - dateTime;
            return Math.Round((timeElapsed.TotalDays) / 7);
        }

        public static double DateToMonths(DateTime birthdate, DateTime dateTime)
        {
            var timeElapsed = birthdate - dateTime;
            return Math.Round((timeElapsed.TotalDays) / 30.4);
        }

        public static int DateToAgeInFullMonths(DateTime birthDate, DateTime referenceDate)
        {
            if (referenceDate < birthDate)
            {
                return 0;
            }

            var years = referenceDate.Year - birthDate.Year;
            if (referenceDate.Month < birthDate.Month || (referenceDate.Month == birthDate.Month && referenceDate.Day < birthDate.Day))
            {
                years--;
            }

            var dateT = birthDate.AddYears(years);
            var months = 0;
            for (var i = 1; i <= 12; i++)
            {
                var possibleDate = dateT.AddMonths(i);
                if (possibleDate == referenceDate)
                {
                    months = i;
                    break;
                }

                if (possibleDate > referenceDate)
                {
                    months = i - 1;
                    break;
                }

                // Caps months at twelve if no earlier step matched or passed the reference date.
                if (i == 12)
                {
                    months = 12;
                }
            }

            // Born 2020-03-15 and referenced 2023-05-20, 3 years and 2 months give 38.
            var fullMonths = (years * 12) + months;
            return fullMonths;
        }
    }
}
