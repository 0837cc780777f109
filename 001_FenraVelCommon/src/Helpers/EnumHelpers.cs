/*
 * Turns enum values from across the app into localized display labels, mostly one switch per enum
 * with each case returning a string from a resource class. A few members compute rather than
 * translate. Has tests bit flags, GetStartDateFromSelected turns a report range into a start time,
 * ReminderIntervalToString builds a sentence from custom day, hour and minute parts, and
 * DaysOfWeekToString joins weekday flags into a list. The only shared state is the two static
 * weekday tables, which are read-only after type initialization and read only by
 * DaysOfWeekToString. Values without a case usually come back as the shared Unknown label, but a
 * few methods return an empty string and GenderEnumToString and ToServerString throw instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Models.Enums;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Enums.Health;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Enums.Setting;
using FenraVel.Models.Enums.Setting.Background;
using FenraVel.Models.Enums.Setting.Sharing;
using FenraVel.Models.Event;
using FenraVel.Resx;
using FenraVel.Resx.DailyActivity.DiaperChange;
using FenraVel.Resx.Enums;
using FenraVel.Resx.Enums.ReminderInterval;
using FenraVel.Resx.Reporting;
using FenraVel.Resx.Settings;
using FenraVel.Resx.Settings.Main;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.Resx.Shared.DayTimeInterval;
using FenraVel.Resx.Shared.ReminderAlertInterval;

namespace FenraVel.Common.Helpers
{
    /// <summary>
    /// Stateless apart from the two weekday tables, so every member can be called from any screen
    /// without setup; most methods are plain static calls, and only some are declared as extension
    /// methods on their enum.
    /// </summary>
    public static class EnumHelpers
    {
        /// <summary>
        /// Maps each single-day flag to its full localized name. DaysOfWeekToString keeps every
        /// entry whose flag is set in the requested value and joins them in the order this
        /// dictionary enumerates, so the Monday-to-Sunday entry order is what users see. None and
        /// Daily are not keys here because that method answers them before it reads either table.
        /// </summary>
        private static readonly Dictionary<DaysOfWeek, string> _allDays = new Dictionary
            <DaysOfWeek, string>
            {
                {DaysOfWeek.Monday, Locale_DayTimeInterval.Monday_Label},
                {DaysOfWeek.Tuesday, Locale_DayTimeInterval.Tuesday_Label},
                {DaysOfWeek.Wednesday, Locale_DayTimeInterval.Wednesday_Label},
                {DaysOfWeek.Thursday, Locale_DayTimeInterval.Thursday_Label},
                {DaysOfWeek.Friday, Locale_DayTimeInterval.Friday_Label},
                {DaysOfWeek.Saturday, Locale_DayTimeInterval.Saturday_Label},
                {DaysOfWeek.Sunday, Locale_DayTimeInterval.Sunday_Label}
            };

        /// <summary>
        /// Same keys as _allDays with abbreviated names, chosen when useAbbreviation is true. The
        /// two tables must keep the same set of days; a day missing from one would silently drop
        /// out of the joined text in only one of the two display styles.
        /// </summary>
        private static readonly Dictionary<DaysOfWeek, string> _allDaysAbbreviation = new Dictionary
            <DaysOfWeek, string>
            {
                {DaysOfWeek.Monday, Locale_DayTimeInterval.Abbreviation_Monday_Label},
                {DaysOfWeek.Tuesday, Locale_DayTimeInterval.Abbreviation_Tuesday_Label},
                {DaysOfWeek.Wednesday, Locale_DayTimeInterval.Abbreviation_Wednesday_Label},
                {DaysOfWeek.Thursday, Locale_DayTimeInterval.Abbreviation_Thursday_Label},
                {DaysOfWeek.Friday, Locale_DayTimeInterval.Abbreviation_Friday_Label},
                {DaysOfWeek.Saturday, Locale_DayTimeInterval.Abbreviation_Saturday_Label},
                {DaysOfWeek.Sunday, Locale_DayTimeInterval.Abbreviation_Sunday_Label}
            };

        /// <summary>
        /// Extension method giving the localized label for a menu item, grouped below by menu
        /// section. Values that have no case come back as an empty string rather than the Unknown
        /// label, so a caller sees a blank label instead of a placeholder word.
        /// </summary>
        public static string ValidMenuItemsToString(
            this ValidMenuItems menuItem)
        {
            switch (menuItem)
            {
                // Daily activity entries, including the AllFeedings group label that sits
                // alongside the individual feeding kinds.
                case ValidMenuItems.AllFeedings:
                    return Locale_MenuItems.DailyActivity_AllFeedings;
                case ValidMenuItems.BottleFeeding:
                    return Locale_MenuItems.DailyActivity_Bottle_Feeding;
                case ValidMenuItems.BreastFeeding:
                    return Locale_MenuItems.DailyActivity_Breast_Feeding;
                case ValidMenuItems.Diaper:
                    return Locale_MenuItems.DailyActivity_Diaper_Change;
                case ValidMenuItems.Pumping:
                    return Locale_MenuItems.DailyActivity_Pumping;
                case ValidMenuItems.Sleeping:
                    return Locale_MenuItems.DailyActivity_Sleeping;
                case ValidMenuItems.SolidFoodFeeding:
                    return Locale_MenuItems.DailyActivity_Solid_Food_Feeding;
                case ValidMenuItems.TummyTime:
                    return Locale_MenuItems.DailyActivity_TummyTime;
                case ValidMenuItems.Crying:
                    return Locale_MenuItems.DailyActivity_Crying;

                // Health section entries; Illness has two other wordings, served by
                // ValidMenuItemToShortString and ValidMenuItemToStringForEvent.
                case ValidMenuItems.AllHealth:
                    return Locale_MenuItems.Health_All;
                case ValidMenuItems.Allergy:
                    return Locale_MenuItems.Health_Allergy;
                case ValidMenuItems.DoctorVisit:
                    return Locale_MenuItems.Health_Doctor_Visit;
                case ValidMenuItems.Illness:
                    return Locale_MenuItems.Health_Illness;
                case ValidMenuItems.MedicineCabinet:
                    return Locale_MenuItems.Health_MedicineCabinet;
                case ValidMenuItems.ManualVaccine:
                    return Locale_MenuItems.Health_ManualVaccine;
                case ValidMenuItems.ManualVitalStat:
                    return Locale_MenuItems.Health_ManualVitalStat;
                case ValidMenuItems.Milestone:
                    return Locale_MenuItems.Health_Milestone;
                case ValidMenuItems.Supplement:
                    return Locale_MenuItems.Health_Supplement;

                // Baby care section entries, starting with the label for the whole group.
                case ValidMenuItems.AllBabyCare:
                    return Locale_MenuItems.BabyCare_All;
                case ValidMenuItems.BathTime:
                    return Locale_MenuItems.BabyCare_BathTime;
                case ValidMenuItems.Massage:
                    return Locale_MenuItems.BabyCare_Massage;
                case ValidMenuItems.NailClipping:
                    return Locale_MenuItems.BabyCare_NailClipping;
                case ValidMenuItems.Playtime:
                    return Locale_MenuItems.BabyCare_Playtime;
                case ValidMenuItems.OralCare:
                    return Locale_MenuItems.BabyCare_OralCare;
                case ValidMenuItems.Outdoor:
                    return Locale_MenuItems.BabyCare_Outdoor;
                case ValidMenuItems.Reading:
                    return Locale_MenuItems.BabyCare_Reading;

                // Events has a single entry, the manage screen.
                case ValidMenuItems.ManageEvents:
                    return Locale_MenuItems.Events_Manage;

                // Reporting section entries, from the overall group label through the growth and
                // vaccine reports.
                case ValidMenuItems.AllReporting:
                    return Locale_MenuItems.Reporting_All;
                case ValidMenuItems.DailyActivitySummary:
                    return Locale_MenuItems.Reporting_Activity_Summary;
                case ValidMenuItems.DailyActivityDetail:
                    return Locale_MenuItems.Reporting_Activity_Detail;
                case ValidMenuItems.Growth:
                    return Locale_MenuItems.Reporting_Growth;
                case ValidMenuItems.Vaccines:
                    return Locale_MenuItems.Reporting_Vaccines;

                // Settings entries reachable from the menu: background picture, sharing and blog.
                case ValidMenuItems.SelectBackPicture:
                    return Locale_MenuItems.Setting_Select_Background_Picture;
                case ValidMenuItems.ManageSharing:
                    return Locale_MenuItems.Setting_Sharing;
                case ValidMenuItems.Blog:
                    return Locale_MenuItems.Setting_Blog;

                // Returned as a literal rather than from the resource class, so this label reads
                // the same in every UI language.
                case ValidMenuItems.All:
                    return "All";

                // Any unlisted value, including one added to the enum later without a case here,
                // produces an empty string.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only Illness has a shorter wording; every other item falls through to the full label, so
        /// new items need no change here.
        /// </summary>
        public static string ValidMenuItemToShortString(
            this ValidMenuItems menuItem)
        {
            if (menuItem == ValidMenuItems.Illness)
            {
                return Locale_MenuItems.Health_Illness_Short;
            }
            // Delegating keeps a single mapping table, so a label changed in
            // ValidMenuItemsToString also changes here.
            return ValidMenuItemsToString(menuItem);
        }

        /// <summary>
        /// Unlike the short variant this is not an extension method and must be called as
        /// EnumHelpers.ValidMenuItemToStringForEvent. Only Illness gets an event-specific wording;
        /// every other item uses the full menu label.
        /// </summary>
        public static string ValidMenuItemToStringForEvent(
            ValidMenuItems menuItem)
        {
            if (menuItem == ValidMenuItems.Illness)
            {
                return Locale_MenuItems.Health_Illness_ForEventLabel;
            }
            return ValidMenuItemsToString(menuItem);
        }

        /// <summary>
        /// The only label method here that throws on an unlisted value instead of returning a
        /// fallback string, so callers must pass one of the five listed genders.
        /// </summary>
        public static string GenderEnumToString(GenderEnum genderEnum)
        {
            switch (genderEnum)
            {
                case GenderEnum.Unknown:
                    return Locale_Enums.Unknown;
                case GenderEnum.Male:
                    return Locale_Enums.Gender_Male;
                case GenderEnum.Female:
                    return Locale_Enums.Gender_Female;
                case GenderEnum.NotYetKnown:
                    return Locale_Enums.Gender_NotYetKnown;
                case GenderEnum.Unspecified:
                    return Locale_Enums.Gender_Unspecified;
                default:
                    // Carries the parameter name and the offending value, so the exception message
                    // shows which number reached this method.
                    throw new ArgumentOutOfRangeException("genderEnum", genderEnum, null);
            }
        }

        /// <summary>
        /// Unknown and any unlisted value both produce the same Unknown label, so the caller cannot
        /// tell a stored Unknown from an unexpected number.
        /// </summary>
        public static string BloodTypeEnumToString(BloodTypeEnum bloodTypeEnum)
        {
            switch (bloodTypeEnum)
            {
                case BloodTypeEnum.Unknown:
                    return Locale_Enums.Unknown;
                case BloodTypeEnum.A_Negative:
                    return Locale_Enums.BloodType_A_Negative;
                case BloodTypeEnum.A_Positive:
                    return Locale_Enums.BloodType_A_Positive;
                case BloodTypeEnum.B_Negative:
                    return Locale_Enums.BloodType_B_Negative;
                case BloodTypeEnum.B_Positive:
                    return Locale_Enums.BloodType_B_Positive;
                case BloodTypeEnum.AB_Negative:
                    return Locale_Enums.BloodType_AB_Negative;
                case BloodTypeEnum.AB_Positive:
                    return Locale_Enums.BloodType_AB_Positive;
                case BloodTypeEnum.O_Negative:
                    return Locale_Enums.BloodType_O_Negative;
                case BloodTypeEnum.O_Positive:
                    return Locale_Enums.BloodType_O_Positive;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Wet, Dirty, WetAndDirty and Dry reuse the diaper change button labels, so text shown in
        /// history or reports matches the buttons the user pressed.
        /// </summary>
        public static string DiaperChangeTypeEnumToString(DiaperChangeTypeEnum diaperChangeTypeEnum)
        {
            switch (diaperChangeTypeEnum)
            {
                case DiaperChangeTypeEnum.Unknown:
                    return Locale_Enums.Unknown;
                case DiaperChangeTypeEnum.Wet:
                    return Locale_DiaperChange.Wet_ButtonLabel;
                case DiaperChangeTypeEnum.Dirty:
                    return Locale_DiaperChange.Dirty_ButtonLabel;
                case DiaperChangeTypeEnum.WetAndDirty:
                    return Locale_DiaperChange.WetAndDirty_ButtonLabel;
                case DiaperChangeTypeEnum.Dry:
                    return Locale_DiaperChange.Dry_ButtonLabel;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Nap and NightSleep get their own labels; Unknown and anything else share the Unknown
        /// label.
        /// </summary>
        public static string SleepTypeEnumToString(SleepTypeEnum sleepTypeEnum)
        {
            switch (sleepTypeEnum)
            {
                case SleepTypeEnum.Unknown:
                    return Locale_Enums.Unknown;
                case SleepTypeEnum.Nap:
                    return Locale_Enums.SleepType_Nap;
                case SleepTypeEnum.NightSleep:
                    return Locale_Enums.SleepType_NightSleep;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Has no Unknown case of its own; every value other than the two visit types reaches the
        /// default label.
        /// </summary>
        public static string DoctorVisitTypeEnumToString(DoctorVisitTypeEnum doctorVisitTypeEnum)
        {
            switch (doctorVisitTypeEnum)
            {
                case DoctorVisitTypeEnum.CheckUpVaccine:
                    return Locale_Enums.DoctorVisitType_CheckUpVaccine;
                case DoctorVisitTypeEnum.Illness:
                    return Locale_Enums.DoctorVisitType_Illness;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Full wording for the side used in breast feeding; BreastEnumToShortString gives the
        /// compact form for the same two values.
        /// </summary>
        public static string BreastEnumToString(BreastEnum breastEnum)
        {
            switch (breastEnum)
            {
                case BreastEnum.Left:
                    return Locale_Enums.Breast_Feeding_Left;
                case BreastEnum.Right:
                    return Locale_Enums.Breast_Feeding_Right;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Compact labels for narrow layouts; values other than Left and Right still get the full
        /// Unknown label, which may be longer than the short side names.
        /// </summary>
        public static string BreastEnumToShortString(BreastEnum breastEnum)
        {
            switch (breastEnum)
            {
                case BreastEnum.Left:
                    return Locale_Enums.Breast_Feeding_Short_Left;
                case BreastEnum.Right:
                    return Locale_Enums.Breast_Feeding_Short_Right;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Both is shown with the Double wording rather than a label named Both, so the enum name
        /// and the visible text differ here.
        /// </summary>
        public static string PumpingTypeEnumToString(PumpingTypeEnum pumpingTypeEnum)
        {
            switch (pumpingTypeEnum)
            {
                case PumpingTypeEnum.Left:
                    return Locale_Enums.PumpingType_Left;
                case PumpingTypeEnum.Right:
                    return Locale_Enums.PumpingType_Right;
                case PumpingTypeEnum.Both:
                    return Locale_Enums.PumpingType_Double;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for report ranges. GetStartDateFromSelected turns the same values into a start
        /// time, but Today and Custom have labels here without a case of their own there, so they
        /// reach its default branch.
        /// </summary>
        public static string DateRangeEnumToString(DateRangeEnum dateRangeEnum)
        {
            switch (dateRangeEnum)
            {
                case DateRangeEnum.Today:
                    return Locale_Reporting_Enums.DateRange_Today;
                case DateRangeEnum.Hours12:
                    return Locale_Reporting_Enums.DateRange_Hours12;
                case DateRangeEnum.Hours24:
                    return Locale_Reporting_Enums.DateRange_Hours24;
                case DateRangeEnum.Hours48:
                    return Locale_Reporting_Enums.DateRange_Hours48;
                case DateRangeEnum.Hours72:
                    return Locale_Reporting_Enums.DateRange_Hours72;
                case DateRangeEnum.Week1:
                    return Locale_Reporting_Enums.DateRange_Week1;
                case DateRangeEnum.Week2:
                    return Locale_Reporting_Enums.DateRange_Week2;
                case DateRangeEnum.Week3:
                    return Locale_Reporting_Enums.DateRange_Week3;
                case DateRangeEnum.Month1:
                    return Locale_Reporting_Enums.DateRange_Month1;
                case DateRangeEnum.Month2:
                    return Locale_Reporting_Enums.DateRange_Month2;
                case DateRangeEnum.Month3:
                    return Locale_Reporting_Enums.DateRange_Month3;
                case DateRangeEnum.Year1:
                    return Locale_Reporting_Enums.DateRange_Year1;
                case DateRangeEnum.Days10:
                    return Locale_Reporting_Enums.DateRange_Days10;
                case DateRangeEnum.Month6:
                    return Locale_Reporting_Enums.DateRange_Month6;
                case DateRangeEnum.Year2:
                    return Locale_Reporting_Enums.DateRange_Year2;
                case DateRangeEnum.Year3:
                    return Locale_Reporting_Enums.DateRange_Year3;
                case DateRangeEnum.Year4:
                    return Locale_Reporting_Enums.DateRange_Year4;
                case DateRangeEnum.From12To23Months:
                    return Locale_Reporting_Enums.DateRange_From12To23Months;
                case DateRangeEnum.All:
                    return Locale_Reporting_Enums.DateRange_All;
                case DateRangeEnum.Custom:
                    return Locale_Reporting_Enums.DateRange_Custom;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for fixed age windows measured from birth, from the first four weeks up to
        /// twenty-four months; unlisted values give the Unknown label.
        /// </summary>
        public static string TimeSpanEnumToString(TimeSpanEnum timeSpanEnum)
        {
            switch (timeSpanEnum)
            {
                case TimeSpanEnum.ZeroTo4Weeks:
                    return Locale_Reporting_Enums.TimeSpan_0_4_Weeks;
                case TimeSpanEnum.ZeroTo8Weeks:
                    return Locale_Reporting_Enums.TimeSpan_0_8_Weeks;
                case TimeSpanEnum.ZeroTo13Weeks:
                    return Locale_Reporting_Enums.TimeSpan_0_13_Weeks;
                case TimeSpanEnum.ZeroTo6Months:
                    return Locale_Reporting_Enums.TimeSpan_0_6_Months;
                case TimeSpanEnum.ZeroTo9Months:
                    return Locale_Reporting_Enums.TimeSpan_0_9_Months;
                case TimeSpanEnum.ZeroTo12Months:
                    return Locale_Reporting_Enums.TimeSpan_0_12_Months;
                case TimeSpanEnum.ZeroTo18Months:
                    return Locale_Reporting_Enums.TimeSpan_0_18_Months;
                case TimeSpanEnum.ZeroTo24Months:
                    return Locale_Reporting_Enums.TimeSpan_0_24_Months;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// True when the purchase level holds every flag of the given level.
        /// </summary>
        public static bool Has(this global::FenraVel.Contracts.Enums.AppPurchaseLevelEnum purchaseLevel, global::FenraVel.Contracts.Enums.AppPurchaseLevelEnum flag)
        {
            // Bitwise AND keeps only the bits both values share. With purchaseLevel 0b0110 and
            // flag 0b0010 the AND is 0b0010, equal to flag, so true; with flag 0b0011 the AND is
            // still 0b0010, which is not equal, so false. A flag of zero always gives true,
            // because anything ANDed with zero equals zero.
            return (purchaseLevel & flag) == flag;
        }

        /// <summary>
        /// Extension method giving the earliest time a report range covers. Hour ranges count back
        /// from the current moment; day, week, month and year ranges count back from midnight
        /// today, so their first day is always a whole day.
        /// </summary>
        public static DateTime GetStartDateFromSelected(this DateRangeEnum dateRangeEnum)
        {
            // Date drops the time of day from local now. The hour cases read DateTime.Now again
            // themselves so they keep the current time of day.
            DateTime todayDate = DateTime.Now.Date;

            switch (dateRangeEnum)
            {
                // Example: called at 15:30, Hours12 starts at 03:30 the same day; Hours24 would
                // start at 15:30 the day before.
                case DateRangeEnum.Hours12:
                    return DateTime.Now.AddHours(-12);
                case DateRangeEnum.Hours24:
                    return DateTime.Now.AddHours(-24);
                case DateRangeEnum.Hours48:
                    return DateTime.Now.AddHours(-48);
                case DateRangeEnum.Hours72:
                    return DateTime.Now.AddHours(-72);
                // Example: on the 10th at 14:00, Week1 starts on the 3rd at 00:00, so the window
                // is seven whole days plus the part of today already elapsed.
                case DateRangeEnum.Week1:
                    return todayDate.AddDays(-7);
                case DateRangeEnum.Week2:
                    return todayDate.AddDays(-14);
                case DateRangeEnum.Week3:
                    return todayDate.AddDays(-21);
                // AddMonths clamps to the last valid day: on the 31st of a month after a 30-day
                // month, Month1 starts on the 30th of the previous month, and from the 31st of
                // March it lands on the 28th or 29th of February.
                case DateRangeEnum.Month1:
                    return todayDate.AddMonths(-1);
                case DateRangeEnum.Month2:
                    return todayDate.AddMonths(-2);
                case DateRangeEnum.Month3:
                    return todayDate.AddMonths(-3);
                // AddYears behaves the same way: called on the 29th of February, Year1 starts on
                // the 28th of February one year earlier.
                case DateRangeEnum.Year1:
                    return todayDate.AddYears(-1);
                // Days10 counts back from midnight like the week cases, so the window is ten whole
                // days plus today so far.
                case DateRangeEnum.Days10:
                    return todayDate.AddDays(-10);
                case DateRangeEnum.Month6:
                    return todayDate.AddMonths(-6);
                case DateRangeEnum.Year2:
                    return todayDate.AddYears(-2);
                case DateRangeEnum.Year3:
                    return todayDate.AddYears(-3);
                case DateRangeEnum.Year4:
                    return todayDate.AddYears(-4);
                // Counted from the selected child's first birthday; without a birth date it is
                // treated like Year1.
                case DateRangeEnum.From12To23Months:
                    // Each null-conditional step yields null if the settings, the selected child
                    // or its birth date is missing, so none of those cases throws.
                    var birthDate = global::FenraVel.Common.Services.GlobalSettings.AppSettings?.SelectedChild?.BirthDate;
                    // Date drops the birth time before adding twelve months. Example: a child born
                    // on the 14th at 09:00 gives a start on the 14th of the same month one year
                    // later at 00:00. For a child younger than one year this start lies in the
                    // future.
                    return birthDate == null ? todayDate.AddYears(-1) : ((DateTime)birthDate).Date.AddMonths(12);
                // All reaches back twenty years from midnight today; entries older than that fall
                // outside the range.
                case DateRangeEnum.All:
                    return todayDate.AddYears(-20);
                // Today, Custom and any unlisted value all get a start 48 hours before the current
                // moment, the same as Hours48.
                default:
                    return DateTime.Now.AddHours(-48);
            }
        }

        /// <summary>
        /// Labels for the three growth measures: weight, head size and length, each plotted against
        /// age.
        /// </summary>
        public static string GrowthChartTypeEnumToString(GrowthChartTypeEnum growthChartTypeEnum)
        {
            switch (growthChartTypeEnum)
            {
                case GrowthChartTypeEnum.WeightForAge:
                    return Locale_Reporting_Enums.GrowthChartType_WeightForAge;
                case GrowthChartTypeEnum.HeadForAge:
                    return Locale_Reporting_Enums.GrowthChartType_HeadForAge;
                case GrowthChartTypeEnum.LengthForAge:
                    return Locale_Reporting_Enums.GrowthChartType_LengthForAge;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// WHO and CDC name the two growth chart data scales offered by the reports.
        /// </summary>
        public static string GrowthChartScaleTypeEnumToString(GrowthChartScaleTypeEnum growthChartScaleTypeEnum)
        {
            switch (growthChartScaleTypeEnum)
            {
                case GrowthChartScaleTypeEnum.WHO:
                    return Locale_Reporting_Enums.GrowthChartScaleTypeEnum_WHO;
                case GrowthChartScaleTypeEnum.CDC:
                    return Locale_Reporting_Enums.GrowthChartScaleTypeEnum_CDC;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Allowed is shown as the try button text, while Running and Expired get status labels;
        /// the caller shows whichever string returns.
        /// </summary>
        public static string TrialStateEnumToString(TrialStateEnum trialStateEnum)
        {
            switch (trialStateEnum)
            {
                case TrialStateEnum.Allowed:
                    return Locale_PurchaseAddOns.Trial_Try_ButtonLabel;
                case TrialStateEnum.Running:
                    return Locale_PurchaseAddOns.Trial_Running_Label;
                case TrialStateEnum.Expired:
                    return Locale_PurchaseAddOns.Trial_Expired_Label;
                case TrialStateEnum.Unknown:
                    return Locale_Enums.Unknown;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Journal maps to the DailyJournal label and StatSummary to the Stats label, so enum and
        /// resource names differ for these two tabs.
        /// </summary>
        public static string MainPageTabTypeEnumToString(MainPageTabTypeEnum mainPageTabTypeEnum)
        {
            switch (mainPageTabTypeEnum)
            {
                case MainPageTabTypeEnum.Favorites:
                    return Locale_Main.SectionLabel_Favorites;
                case MainPageTabTypeEnum.Glance:
                    return Locale_Main.SectionLabel_Glance;
                case MainPageTabTypeEnum.Journal:
                    return Locale_Main.SectionLabel_DailyJournal;
                case MainPageTabTypeEnum.StatSummary:
                    return Locale_Main.SectionLabel_Stats;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for what a tap on a glance item does; ViewEventDetail uses the event reminder
        /// detail wording.
        /// </summary>
        public static string GlanceItemDetailActionEnumToString(
            GlanceItemDetailActionEnum actionEnum)
        {
            switch (actionEnum)
            {
                case GlanceItemDetailActionEnum.ShowPopUp:
                    return Locale_MainSettings.Glance_ItemTapAction_ShowPopUp_Label;
                case GlanceItemDetailActionEnum.AddNew:
                    return Locale_MainSettings.Glance_ItemTapAction_AddNew_Label;
                case GlanceItemDetailActionEnum.ViewHistory:
                    return Locale_MainSettings.Glance_ItemTapAction_ViewHistory_Label;
                case GlanceItemDetailActionEnum.ViewEventDetail:
                    return Locale_MainSettings.Glance_ItemTapAction_ViewEventReminderDetail_Label;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// The resource class is written fully qualified here and in the other sharing methods
        /// below; the Left status gets its own label alongside Revoked and Removed.
        /// </summary>
        public static string FamilyShareStatusEnumToString(FamilyShareStatusEnum familyShareStatusEnum)
        {
            switch (familyShareStatusEnum)
            {
                case FamilyShareStatusEnum.Pending:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ShareStatus_Pending;
                case FamilyShareStatusEnum.Accepted:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ShareStatus_Accepted;
                case FamilyShareStatusEnum.Revoked:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ShareStatus_Revoked;
                case FamilyShareStatusEnum.Removed:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ShareStatus_Removed;
                case FamilyShareStatusEnum.Left:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ShareStatus_Left;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for a share's access to a child: none, full or custom, where custom means
        /// per-area settings made elsewhere.
        /// </summary>
        public static string ChildAccessLevelEnumToString(ChildAccessLevelEnum childAccessLevelEnum)
        {
            switch (childAccessLevelEnum)
            {
                case ChildAccessLevelEnum.NoAccess:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ChildAccess_NoAccess;
                case ChildAccessLevelEnum.FullAccess:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ChildAccess_FullAccess;
                case ChildAccessLevelEnum.CustomAccess:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ChildAccess_CustomAccess;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Per-activity access has five levels, from no access through view, add and edit to full
        /// access; unlisted values get Unknown.
        /// </summary>
        public static string ActivityAccessLevelEnumToString(ActivityAccessLevelEnum activityAccessLevelEnum)
        {
            switch (activityAccessLevelEnum)
            {
                case ActivityAccessLevelEnum.NoAccess:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ActivityAccess_NoAccess;
                case ActivityAccessLevelEnum.FullAccess:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ActivityAccess_FullAccess;
                case ActivityAccessLevelEnum.ViewOnly:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ActivityAccess_ViewOnly;
                case ActivityAccessLevelEnum.Add:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ActivityAccess_Add;
                case ActivityAccessLevelEnum.Edit:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.ActivityAccess_Edit;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Milk bank access has only three levels, with no separate add or edit levels as
        /// activities have.
        /// </summary>
        public static string MilkBankAccessLevelEnumToString(MilkBankAccessLevelEnum level)
        {
            switch (level)
            {
                case MilkBankAccessLevelEnum.NoAccess:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.MilkBankAccess_NoAccess;
                case MilkBankAccessLevelEnum.FullAccess:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.MilkBankAccess_FullAccess;
                case MilkBankAccessLevelEnum.ViewOnly:
                    return FenraVel.Resx.Enums.Locale_SharingEnums.MilkBankAccess_ViewOnly;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Turns a set of weekday flags into display text: None gives the never label, a value
        /// containing Daily gives the every-day label, otherwise the names of each set day are
        /// joined with a comma and a space.
        /// </summary>
        public static string DaysOfWeekToString(DaysOfWeek daysOfWeek, bool useAbbreviation = false)
        {
            // Answered before the table lookup, so a value with no days shows the never label
            // instead of whatever the join would produce.
            if (daysOfWeek == DaysOfWeek.None)
            {
                return Locale_DayTimeInterval.Never_Label;
            }

            // HasFlag is true when every bit of Daily is also set in the value, so such a value
            // shows the single every-day label instead of a list, even if it also carries other
            // bits.
            if (daysOfWeek.HasFlag(DaysOfWeek.Daily))
            {
                return Locale_DayTimeInterval.EveryDay_Label;
            }

            // Example: Monday and Wednesday with useAbbreviation true gives the two abbreviations
            // separated by a comma and a space. The order comes from the table, not from the order
            // in which flags were set.
            Dictionary<DaysOfWeek, string> days = useAbbreviation ? _allDaysAbbreviation : _allDays;
            return string.Join(", ", days
                .Where(day => daysOfWeek.HasFlag(day.Key))
                .Select(day => day.Value));
        }

        /// <summary>
        /// Labels for how an event repeats: once, daily or on a recurring schedule.
        /// </summary>
        public static string EventTypeToString(EventType eventType)
        {
            switch (eventType)
            {
                case EventType.OneTime:
                    return Locale_Enums.EventType_OneTime;
                case EventType.Daily:
                    return Locale_Enums.EventType_Daily;
                case EventType.Recurring:
                    return Locale_Enums.EventType_Recurring;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for who can see an event: only the current user, everyone, or a custom choice.
        /// </summary>
        public static string EventVisibilityToString(EventVisibility eventVisibility)
        {
            switch (eventVisibility)
            {
                case EventVisibility.JustMe:
                    return Locale_Enums.EventVisibility_JustMe;
                case EventVisibility.Everyone:
                    return Locale_Enums.EventVisibility_Everyone;
                case EventVisibility.Custom:
                    return Locale_Enums.EventVisibility_Custom;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Builds the text for when a reminder fires. None and AtTimeOfEvent return their own label
        /// at once; the fixed intervals take their label; Custom is assembled from its non-zero
        /// parts. Anything that leaves the text empty becomes the Custom label, and otherwise the
        /// prior-to-event suffix is added unless doNotAddSuffix is true.
        /// </summary>
        public static string ReminderIntervalToString(
            ReminderInterval interval,
            ReminderCustomInterval customInterval,
            bool doNotAddSuffix = false)
        {
            // Starts empty so that a Custom interval with no usable parts, or an unlisted interval
            // value, is caught by the blank-text check below.
            string result = string.Empty;

            switch (interval)
            {
                // These two return before the suffix step, so they never get the prior-to-event
                // suffix whatever doNotAddSuffix says.
                case ReminderInterval.None:
                    return Locale_ReminderInterval.None;
                case ReminderInterval.AtTimeOfEvent:
                    return Locale_ReminderInterval.AtTimeOfEvent;
                // The fixed intervals only set the text and break, so they go on to the suffix
                // step below.
                case ReminderInterval.MinPrior5:
                    result = Locale_ReminderInterval.MinPrior5;
                    break;
                case ReminderInterval.MinPrior10:
                    result = Locale_ReminderInterval.MinPrior10;
                    break;
                case ReminderInterval.MinPrior15:
                    result = Locale_ReminderInterval.MinPrior15;
                    break;
                case ReminderInterval.MinPrior20:
                    result = Locale_ReminderInterval.MinPrior20;
                    break;
                case ReminderInterval.MinPrior25:
                    result = Locale_ReminderInterval.MinPrior25;
                    break;
                case ReminderInterval.MinPrior30:
                    result = Locale_ReminderInterval.MinPrior30;
                    break;
                case ReminderInterval.HourPrior1:
                    result = Locale_ReminderInterval.HourPrior1;
                    break;
                case ReminderInterval.DayPrior1:
                    result = Locale_ReminderInterval.DayPrior1;
                    break;
                case ReminderInterval.WeekPrior1:
                    result = Locale_ReminderInterval.WeekPrior1;
                    break;
                case ReminderInterval.Custom:
                    // A null customInterval skips composition and leaves the text empty, which
                    // later yields the Custom label.
                    if (customInterval != null)
                    {
                        if (customInterval.Days != 0)
                        {
                            // Plain assignment is enough because days are written first; hours and
                            // minutes are appended after.
                            result = customInterval.Days + " " + Locale_ReminderAlertInterval.Days_HistoryLabel + " ";
                        }
                        // Example: 0 days, 2 hours, 30 minutes gives 2, the hours label, 30 and
                        // the minutes label, with no days part, because zero parts are skipped.
                        if (customInterval.Hours != 0)
                        {
                            result += customInterval.Hours + " " + Locale_ReminderAlertInterval.Hours_HistoryLabel + " ";
                        }
                        if (customInterval.Minutes != 0)
                        {
                            result += customInterval.Minutes + " " + Locale_ReminderAlertInterval.Minutes_HistoryLabel +
                                      " ";
                        }
                        // Each part ends with a space so the next can follow; Trim removes the
                        // trailing one left by the last part.
                        result = result.Trim();
                    }
                    break;
            }

            // Reached when all three custom parts are zero, when customInterval is null, or for an
            // unlisted interval; the Custom label is returned without any suffix.
            if (string.IsNullOrWhiteSpace(result))
            {
                return Locale_ReminderInterval.Custom;
            }
            // Lets callers show the bare interval, for example where their own wording follows.
            if (doNotAddSuffix)
            {
                return result;
            }
            // Example: the 2 hours 30 minutes case above becomes that text, a space, and the
            // prior-to-event suffix.
            return result + " " + Locale_ReminderInterval.PriorToEvent_Suffix;
        }

        /// <summary>
        /// Extension method giving the provider name as fixed literals rather than resource
        /// strings, so the value stays the same in every UI language. Any provider without a case
        /// throws instead of sending an empty name.
        /// </summary>
        public static string ToServerString(this AuthProviderTypeEnum providerType)
        {
            switch (providerType)
            {
                case AuthProviderTypeEnum.Facebook:
                    return "Facebook";
                case AuthProviderTypeEnum.Google:
                    return "Google";
                case AuthProviderTypeEnum.Apple:
                    return "Apple";
                default:
                    throw new ArgumentOutOfRangeException("providerType", providerType, null);
            }
        }

        /// <summary>
        /// Labels for top-level menu groups. ChartsReports takes a section label rather than a main
        /// menu item label, and unlisted values give an empty string instead of Unknown.
        /// </summary>
        public static string GetMenuItemTypeNameFromEnum(MenuItemTypes menuItemType)
        {
            switch (menuItemType)
            {
                case MenuItemTypes.DailyActivity:
                    return Locale_Main.MainMenuItemLabel_Activities;
                case MenuItemTypes.BabyCare:
                    return Locale_Main.MainMenuItemLabel_BabyCare;
                case MenuItemTypes.Milestone:
                    return Locale_Main.MainMenuItemLabel_Milestones;
                case MenuItemTypes.Health:
                    return Locale_Main.MainMenuItemLabel_Health;
                case MenuItemTypes.Events:
                    return Locale_Main.MainMenuItemLabel_Events;
                case MenuItemTypes.ChartsReports:
                    return Locale_Main.SectionLabel_ChartsReports;
                case MenuItemTypes.Tools:
                    return Locale_Main.MainMenuItemLabel_Tools;
                case MenuItemTypes.Setting:
                    return Locale_Main.MainMenuItemLabel_Settings;
                default:
                    return "";
            }
        }

        /// <summary>
        /// DefaultImage is shown with the plain Image label and CustomImage with its own; unlisted
        /// values give an empty string.
        /// </summary>
        public static string GetBackgroundTypeNameFromEnum(BackgroundTypeEnum backgroundType)
        {
            switch (backgroundType)
            {
                case BackgroundTypeEnum.None:
                    return Locale_Enums.BackgroundType_None;
                case BackgroundTypeEnum.Gradient:
                    return Locale_Enums.BackgroundType_Gradient;
                case BackgroundTypeEnum.DefaultImage:
                    return Locale_Enums.BackgroundType_Image;
                case BackgroundTypeEnum.CustomImage:
                    return Locale_Enums.BackgroundType_CustomImage;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Only BottleContents has a label; every other reference data type gets the Unknown label.
        /// </summary>
        public static string ReferenceDataTypeEnumToString(ReferenceDataTypeEnum referenceDataType)
        {
            if (referenceDataType == ReferenceDataTypeEnum.BottleContents)
            {
                return Locale_Enums.ReferenceDataType_BottleContents;
            }
            return Locale_Enums.Unknown;
        }

        /// <summary>
        /// Labels for daily, weekly or monthly repetition; any other value gives the Unknown label.
        /// </summary>
        public static string DateTimeIntervalEnumToString(DateTimeIntervalEnum intervalEnum)
        {
            switch (intervalEnum)
            {
                case DateTimeIntervalEnum.Daily:
                    return Locale_Enums.DateTimeInterval_Daily;
                case DateTimeIntervalEnum.Weekly:
                    return Locale_Enums.DateTimeInterval_Weekly;
                case DateTimeIntervalEnum.Monthly:
                    return Locale_Enums.DateTimeInterval_Monthly;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for which part of the body a bath covers: head, body or both.
        /// </summary>
        public static string BathTimeTypeEnumToString(BathTimeTypeEnum bathTimeTypeEnum)
        {
            switch (bathTimeTypeEnum)
            {
                case BathTimeTypeEnum.HeadAndBody:
                    return Locale_Enums.BathTimeType_HeadAndBody;
                case BathTimeTypeEnum.Head:
                    return Locale_Enums.BathTimeType_Head;
                case BathTimeTypeEnum.Body:
                    return Locale_Enums.BathTimeType_Body;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for the bath method: sponge, tub or shower.
        /// </summary>
        public static string BathTimeMethodEnumToString(BathTimeMethodEnum bathTimeMethodEnum)
        {
            switch (bathTimeMethodEnum)
            {
                case BathTimeMethodEnum.Sponge:
                    return Locale_Enums.BathTimeMethod_Sponge;
                case BathTimeMethodEnum.Tub:
                    return Locale_Enums.BathTimeMethod_Tub;
                case BathTimeMethodEnum.Shower:
                    return Locale_Enums.BathTimeMethod_Shower;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// All maps to the shared All label, which the inventory type, withdrawal reason and
        /// transfer type methods also return for their own All values.
        /// </summary>
        public static string InventoryLocationEnumToString(InventoryLocationEnum location)
        {
            switch (location)
            {
                case InventoryLocationEnum.Freezer:
                    return Locale_MilkBankEnums.Location_Freezer;
                case InventoryLocationEnum.DeepFreezer:
                    return Locale_MilkBankEnums.Location_DeepFreezer;
                case InventoryLocationEnum.All:
                    return Locale_MilkBankEnums.All_Label;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for how milk is stored: as individual items or in bulk, plus the shared All label
        /// used for filtering.
        /// </summary>
        public static string InventoryTypeEnumToString(InventoryTypeEnum type)
        {
            switch (type)
            {
                case InventoryTypeEnum.Individual:
                    return Locale_MilkBankEnums.Type_Individual;
                case InventoryTypeEnum.Bulk:
                    return Locale_MilkBankEnums.Type_Bulk;
                case InventoryTypeEnum.All:
                    return Locale_MilkBankEnums.All_Label;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for why milk was taken out of inventory; MistakeCorrection and Other sit
        /// alongside the feeding, donation and discard reasons.
        /// </summary>
        public static string WithdrawalReasonEnumToString(WithdrawalReasonEnum reason)
        {
            switch (reason)
            {
                case WithdrawalReasonEnum.Feeding:
                    return Locale_MilkBankEnums.WithdrawalReason_Feeding;
                case WithdrawalReasonEnum.Donated:
                    return Locale_MilkBankEnums.WithdrawalReason_Donated;
                case WithdrawalReasonEnum.Discarded:
                    return Locale_MilkBankEnums.WithdrawalReason_Discarded;
                case WithdrawalReasonEnum.MistakeCorrection:
                    return Locale_MilkBankEnums.WithdrawalReason_MistakeCorrection;
                case WithdrawalReasonEnum.Other:
                    return Locale_MilkBankEnums.WithdrawalReason_Other;
                case WithdrawalReasonEnum.All:
                    return Locale_MilkBankEnums.All_Label;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Eight sort options covering deposit, expiration, transfer and withdrawal dates, each in
        /// both directions.
        /// </summary>
        public static string InventorySortOptionEnumToString(InventorySortOptionEnum sort)
        {
            switch (sort)
            {
                case InventorySortOptionEnum.DepositDateOldestToNewest:
                    return Locale_MilkBankEnums.SortOption_DepositDateOldestToNewest;
                case InventorySortOptionEnum.DepositDateNewestToOldest:
                    return Locale_MilkBankEnums.SortOption_DepositDateNewestToOldest;
                case InventorySortOptionEnum.ExpirationDateOldestToNewest:
                    return Locale_MilkBankEnums.SortOption_ExpirationDateOldestToNewest;
                case InventorySortOptionEnum.ExpirationDateNewestToOldest:
                    return Locale_MilkBankEnums.SortOption_ExpirationDateNewestToOldest;
                case InventorySortOptionEnum.TransferDateNewestToOldest:
                    return Locale_MilkBankEnums.SortOption_TransferDateNewestToOldest;
                case InventorySortOptionEnum.TransferDateOldestToNewest:
                    return Locale_MilkBankEnums.SortOption_TransferDateOldestToNewest;
                case InventorySortOptionEnum.WithdrawalDateOldestToNewest:
                    return Locale_MilkBankEnums.SortOption_WithdrawalDateOldestToNewest;
                case InventorySortOptionEnum.WithdrawalDateNewestToOldest:
                    return Locale_MilkBankEnums.SortOption_WithdrawalDateNewestToOldest;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for whether an expiration date is moved later or earlier.
        /// </summary>
        public static string InventoryExpirationAdjustmentTypeEnumToString(
            InventoryExpirationAdjustmentTypeEnum type)
        {
            switch (type)
            {
                case InventoryExpirationAdjustmentTypeEnum.ExtendBy:
                    return Locale_MilkBankEnums.ExpirationAdjustmentType_ExtendBy;
                case InventoryExpirationAdjustmentTypeEnum.ReduceBy:
                    return Locale_MilkBankEnums.ExpirationAdjustmentType_ReduceBy;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Full and Partial transfer labels, plus the shared All label.
        /// </summary>
        public static string InventoryTransferTypeEnumToString(InventoryTransferTypeEnum type)
        {
            switch (type)
            {
                case InventoryTransferTypeEnum.Full:
                    return Locale_MilkBankEnums.TransferType_Full;
                case InventoryTransferTypeEnum.Partial:
                    return Locale_MilkBankEnums.TransferType_Partial;
                case InventoryTransferTypeEnum.All:
                    return Locale_MilkBankEnums.All_Label;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// General wording for where a recurring interval is counted from;
        /// IntervalStartMethodForSleepingToString gives sleep-specific wording for the same three
        /// values.
        /// </summary>
        public static string IntervalStartMethodToString(IntervalStartMethod method)
        {
            switch (method)
            {
                case IntervalStartMethod.ActivityStartedAt:
                    return Locale_Enums.EventRecurringIntervalStartMethod_Start;
                case IntervalStartMethod.ActivityEndedAt:
                    return Locale_Enums.EventRecurringIntervalStartMethod_End;
                case IntervalStartMethod.InProcessStartedAt:
                    return Locale_Enums.EventRecurringIntervalStartMethod_InProcessStartedAt;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Same enum as IntervalStartMethodToString with sleep wording: ActivityEndedAt is
        /// described as going to sleep and InProcessStartedAt as waking up, so pick the method that
        /// matches the activity being shown.
        /// </summary>
        public static string IntervalStartMethodForSleepingToString(IntervalStartMethod method)
        {
            switch (method)
            {
                case IntervalStartMethod.ActivityStartedAt:
                    return Locale_Enums.EventRecurringIntervalStartMethod_Sleeping_ActivityStartedAt_FromLastStartTime;
                case IntervalStartMethod.ActivityEndedAt:
                    return Locale_Enums.EventRecurringIntervalStartMethod_Sleeping_ActivityEndedAt_GoToSleep;
                case IntervalStartMethod.InProcessStartedAt:
                    return Locale_Enums.EventRecurringIntervalStartMethod_Sleeping_InProcessStartedAt_WakeUp;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for which past activity restarts a recurring pumping reminder: pumping alone, or
        /// pumping or breast feeding.
        /// </summary>
        public static string RecurringPumpingLastActivityMethodToString(RecurringPumpingLastActivityMethod method)
        {
            switch (method)
            {
                case RecurringPumpingLastActivityMethod.Pumping:
                    return Locale_Enums.EventRecurringPumpingLastActivityMethod_Pumping;
                case RecurringPumpingLastActivityMethod.PumpingOrBreastFeeding:
                    return Locale_Enums.EventRecurringPumpingLastActivityMethod_PumpingOrBreastFeeding;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for how reports measure the gap between activities: from one start to the next
        /// start, or from the previous end to the next start.
        /// </summary>
        public static string CalculateActivityIntervalMethodEnumToString(
            CalculateActivityIntervalMethodEnum method)
        {
            switch (method)
            {
                case CalculateActivityIntervalMethodEnum.PreviousStartToNextStart:
                    return Locale_Enums.ReportingCalc_ActivityIntervalMethod_PreviousStartToNextStart;
                case CalculateActivityIntervalMethodEnum.PreviousEndToNextStart:
                    return Locale_Enums.ReportingCalc_ActivityIntervalMethod_PreviousEndToNextStart;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for which day's total an overnight sleep counts toward: the day it ends or the
        /// day it starts.
        /// </summary>
        public static string CalculateOvernightSleepSessionMethodEnumToString(
            CalculateOvernightSleepSessionMethodEnum method)
        {
            switch (method)
            {
                case CalculateOvernightSleepSessionMethodEnum.EndDayTotal:
                    return Locale_Enums.ReportingCalc_IncludeOvernightIn_EndDayTotal;
                case CalculateOvernightSleepSessionMethodEnum.StartDayTotal:
                    return Locale_Enums.ReportingCalc_IncludeOvernightIn_StartDayTotal;
                default:
                    return Locale_Enums.Unknown;
            }
        }

        /// <summary>
        /// Labels for the English or Metric measurement scale setting; any other value gives the
        /// Unknown label.
        /// </summary>
        public static string MeasurementScaleEnumToString(MeasurementScaleEnum scale)
        {
            switch (scale)
            {
                case MeasurementScaleEnum.English:
                    return Locale_MainSettings.MeasurementScale_English;
                case MeasurementScaleEnum.Metric:
                    return Locale_MainSettings.MeasurementScale_Metric;
                default:
                    return Locale_Enums.Unknown;
            }
        }
    }
}
