/*
 * Builds the sleep section of an activity report. RefreshData loads the current family's calc
 * settings and hands the report range and data to a SleepingDailyWeeklyMonthlyGenerator, which
 * produces nap, overnight and total minutes per day. It then derives an hourly pattern and per-day
 * wake windows from ReportData.Sleepings. Each result is assigned to a notifying property, so
 * bound charts update when it is replaced. For the hourly chart, sessions and interruptions that
 * cross midnight are split into per-day pieces. Wake windows are the gaps between consecutive
 * sleeps, numbered within each day and pivoted into one chart series per window number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Sleeping;
using FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Setting.Reporting;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts
{
    public class SleepingStatViewModelPart : StatViewModelPartBase
    {
        private readonly IFamilySettingsStore _familySettingsStore;
        /// <summary>
        /// Keyed by 1-based wake window number; each list holds one item per day in the charted
        /// span, in date order.
        /// </summary>
        private Dictionary<int, List<ChartItem>> _wakeWindowSeriesData;
        /// <summary>
        /// Span in days above which wake window labels show month and day instead of weekday and
        /// day.
        /// </summary>
        private const int ChartLabelUpperDayLimitBeforeSwitchToMonthLabel = 30;

        public SleepingStatViewModelPart(INavigationService navigationService, IFamilySettingsStore familySettingsStore)
            : base(navigationService)
        {
            _familySettingsStore = familySettingsStore;
        }

        #region Get Operations

        /// <summary>
        /// Reads TotalDailyAmountChartItems, so it is meaningful only after RefreshData has
        /// assigned it; having no setter, it is re-announced at the end of RefreshData.
        /// </summary>
        public bool IsAnySessions => TotalDailyAmountChartItems.DailyItems.Any(c => c.Value > 0);

        public Dictionary<int, List<ChartItem>> WakeWindowSeriesData
        {
            get { return _wakeWindowSeriesData; }
            set
            {
                // Reference comparison: assigning the same instance raises no notification, while
                // any new dictionary does.
                if (_wakeWindowSeriesData == value)
                    return;
                _wakeWindowSeriesData = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Chart Data

        private DailyWeeklyMonthlyChartItems<ChartItem> _napDailyAmountChartItems;
        public DailyWeeklyMonthlyChartItems<ChartItem> NapDailyAmountChartItems
        {
            get { return _napDailyAmountChartItems; }
            set
            {
                if (value == _napDailyAmountChartItems)
                    return;
                _napDailyAmountChartItems = value;
                RaisePropertyChanged();
            }
        }

        private DailyWeeklyMonthlyChartItems<ChartItem> _overnightDailyAmountChartItems;
        public DailyWeeklyMonthlyChartItems<ChartItem> OvernightDailyAmountChartItems
        {
            get { return _overnightDailyAmountChartItems; }
            set
            {
                if (value == _overnightDailyAmountChartItems)
                    return;
                _overnightDailyAmountChartItems = value;
                RaisePropertyChanged();
            }
        }

        private DailyWeeklyMonthlyChartItems<ChartItem> _totalDailyAmountChartItems;
        public DailyWeeklyMonthlyChartItems<ChartItem> TotalDailyAmountChartItems
        {
            get { return _totalDailyAmountChartItems; }
            set
            {
                if (value == _totalDailyAmountChartItems)
                    return;
                _totalDailyAmountChartItems = value;
                RaisePropertyChanged();
            }
        }

        private List<HourlyPatternChartItem> _hourlyPatternSessions;
        public List<HourlyPatternChartItem> HourlyPatternSessions
        {
            get { return _hourlyPatternSessions; }
            set
            {
                if (value == _hourlyPatternSessions)
                    return;
                _hourlyPatternSessions = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        protected override async Task RefreshData()
        {
            // get the family calc settings to pass into the methods below
            var familyCalcSettings = await _familySettingsStore.GetCalcSettingsForCurrentFamily();

            var sleepingDwmGenerator = new SleepingDailyWeeklyMonthlyGenerator(RangeStart, RangeEnd, ReportData, familyCalcSettings);

            // Each call passes a per-day selector that sums SessionLengthInMinutes over that day's
            // entities (here only naps) and an aggregator that reduces item Values with
            // CalcAvgOrMed.
            NapDailyAmountChartItems = sleepingDwmGenerator.GenerateDailyWeeklyMonthlyChartItems(
                                                    entities => entities.Where(a => a.SleepType == SleepTypeEnum.Nap)
                                                    .Sum(a => a.SessionLengthInMinutes),
                                                    c => CalcAvgOrMed(c.Select(d => d.Value)));

            OvernightDailyAmountChartItems = sleepingDwmGenerator.GenerateDailyWeeklyMonthlyChartItems(
                                                    entities => entities.Where(a => a.SleepType == SleepTypeEnum.NightSleep)
                                                    .Sum(a => a.SessionLengthInMinutes),
                                                    c => CalcAvgOrMed(c.Select(d => d.Value)));

            // No SleepType filter here, so every sleep type counts towards the total.
            TotalDailyAmountChartItems = sleepingDwmGenerator.GenerateDailyWeeklyMonthlyChartItems(
                                                    entities => entities.Sum(a => a.SessionLengthInMinutes),
                                                    c => CalcAvgOrMed(c.Select(d => d.Value)));

            RefreshHourlyPattern();
            // Raw windows are built first, then pivoted into per-index series.
            var rawWakeWindows = GenerateDailyWakeWindows();
            RefreshWakeWindowSeriesData(rawWakeWindows);

            RaisePropertyChanged(nameof(IsAnySessions));
        }

        private void RefreshHourlyPattern()
        {
            var sessions = new List<HourlyPatternChartItem>();

            foreach (var sleep in ReportData.Sleepings)
            {
                // Any type other than Nap is drawn as overnight.
                var chartItemType = sleep.SleepType == SleepTypeEnum.Nap 
                                        ? ChartItemTypeEnum.SleepingNap 
                                        : ChartItemTypeEnum.SleepingOvernight;

                CreateHourlyPatternChartItems(
                    sessions,
                    sleep.OccurredDate,
                    sleep.EndedAt,
                    chartItemType);

                if (sleep.Interruptions != null)
                {
                    // Interruptions without both times are skipped, since neither end could be
                    // placed on the chart.
                    foreach (SleepingInterruption interruption in sleep.Interruptions.Where(i => i.Began.HasValue && i.Ended.HasValue))
                    {
                        // Interruptions keep only a time of day, so each is first put on the
                        // sleep's start date and then moved to whichever date of the sleep that
                        // time falls on.
                        var start = sleep.OccurredDate.Date.Add(interruption.Began.Value.TimeOfDay);
                        var end = sleep.OccurredDate.Date.Add(interruption.Ended.Value.TimeOfDay);

                        // For a sleep from Mon 21:00 to Tue 06:00, an interruption at 02:00 is
                        // earlier than 21:00 and moves to Tue 02:00; one at 23:00 stays on Mon.
                        if (start.TimeOfDay < sleep.OccurredDate.TimeOfDay)
                            start = sleep.EndedAt.Date.Add(start.TimeOfDay);
                        if (start.TimeOfDay > sleep.EndedAt.TimeOfDay)
                            start = sleep.OccurredDate.Date.Add(start.TimeOfDay);

                        if (end.TimeOfDay < sleep.OccurredDate.TimeOfDay)
                            end = sleep.EndedAt.Date.Add(end.TimeOfDay);
                        if (end.TimeOfDay > sleep.EndedAt.TimeOfDay)
                            end = sleep.OccurredDate.Date.Add(end.TimeOfDay);

                        CreateHourlyPatternChartItems(
                            sessions,
                            start,
                            end,
                            ChartItemTypeEnum.SleepingInterruption);
                    }
                }
            }

            HourlyPatternSessions = sessions;
        }

        /// <summary>
        /// Adds one item for a same-day session, or two for a session crossing midnight. For
        /// example, Mon 21:30 to Tue 06:15 gives Mon starting at minute 1290 and Tue starting at
        /// minute 0 lasting 375.
        /// </summary>
        private static void CreateHourlyPatternChartItems(List<HourlyPatternChartItem> sessions, DateTime startedAt, DateTime endedAt, ChartItemTypeEnum chartItemType)
        {
            if (startedAt.Date != endedAt.Date)
            {
                // Measured to one millisecond before midnight, so the first piece stays on its own
                // date; for 21:30 this is just under 150 minutes.
                var totalMinutes = ((startedAt.Date.AddDays(1)).AddMilliseconds(-1) - startedAt).TotalMinutes;
                sessions.Add(new HourlyPatternChartItem
                {
                    Date = startedAt.Date,
                    StartTimeMinutes = (int)startedAt.TimeOfDay.TotalMinutes,
                    TotalSessionLengthInMinutes = totalMinutes,
                    Type = chartItemType,
                });
                // The second piece starts at midnight; its length is the end time of day in whole
                // minutes, with seconds truncated.
                sessions.Add(new HourlyPatternChartItem
                {
                    Date = endedAt.Date,
                    StartTimeMinutes = 0,
                    TotalSessionLengthInMinutes = (int)endedAt.TimeOfDay.TotalMinutes,
                    Type = chartItemType,
                });
            }
            else
            {
                sessions.Add(new HourlyPatternChartItem
                {
                    Date = startedAt.Date,
                    StartTimeMinutes = (int)startedAt.TimeOfDay.TotalMinutes,
                    TotalSessionLengthInMinutes = (endedAt - startedAt).TotalMinutes,
                    Type = chartItemType,
                });
            }
        }

        /// <summary>
        /// Generates daily wake window items based on sleep and nap sessions.
        /// </summary>
        private List<WakeWindowItem> GenerateDailyWakeWindows()
        {
            // Caps the range at the current time so a range ending in the future yields no gap
            // running past now.
            var rangeEnd = RangeEnd > DateTime.Now ? DateTime.Now : RangeEnd;

            var result = new List<WakeWindowItem>();

            // Get all sleeps within range, ordered by start time
            var sleeps = ReportData.Sleepings
                .Where(a =>
                    a.OccurredDate <= rangeEnd
                )
                .OrderBy(s => s.OccurredDate)
                .ToList();

            // Get first sleep in range whose EndedAt >= RangeStart
            var firstSleep = sleeps
                .Where(s => s.EndedAt >= RangeStart)
                .OrderBy(s => s.EndedAt)
                .FirstOrDefault();

            // Nothing ends inside the range, so no gap can begin.
            if (firstSleep == null)
                return result;

            // Gaps are measured from the end of the earliest sleep that finishes inside the range.
            var awakeStart = firstSleep.EndedAt;

            // This includes firstSleep itself; its own AddAwakePeriod call has end before start
            // and is discarded.
            var orderedSleeps = sleeps.Where(s => s.EndedAt >= awakeStart).OrderBy(s => s.OccurredDate).ToList();

            var dailyCounter = new Dictionary<DateTime, int>();
            foreach (var sleep in orderedSleeps)
            {
                // Each window runs from the previous sleep's end to this sleep's start. Sleeps
                // ending 07:00, then 09:30–10:30, then 13:00 give windows of 150 and 150 minutes.
                // Time after the last sleep is never added.
                AddAwakePeriod(awakeStart, sleep.OccurredDate);
                awakeStart = sleep.EndedAt;
            }

            return result;

            void AddAwakePeriod(DateTime startAwake, DateTime endAwake)
            {
                // Clamps the gap to RangeStart and the capped range end.
                if (endAwake > rangeEnd)
                    endAwake = rangeEnd;
                if(startAwake < RangeStart)
                    startAwake = RangeStart;

                // Overlapping sleeps, or gaps clamped to nothing, produce no window.
                if (endAwake <= startAwake)
                    return;

                // Gaps spanning midnight, such as 22:00 to 01:00, are dropped rather than split.
                if(startAwake.Date != endAwake.Date) 
                    return;

                var durationMinutes = (endAwake - startAwake).TotalMinutes;

                if (durationMinutes <= 0)
                    return;

                var day = startAwake.Date;

                if (!dailyCounter.ContainsKey(day))
                    dailyCounter[day] = 0;

                // Numbers windows 1, 2, 3… per day in the order they are added, which is the
                // sleeps' start order.
                dailyCounter[day]++;

                result.Add(new WakeWindowItem
                {
                    Day = day,
                    WindowIndex = dailyCounter[day],
                    DurationMinutes = durationMinutes
                });
            }
        }

        private void RefreshWakeWindowSeriesData(List<WakeWindowItem> rawWakeWindows)
        {
            // With no windows, an empty dictionary is published rather than null, so bound charts
            // get no series.
            if (rawWakeWindows == null || rawWakeWindows.Count == 0)
            {
                WakeWindowSeriesData = new Dictionary<int, List<ChartItem>>();
                return;
            }

            // Get the date range
            var minDate = rawWakeWindows.Min(r => r.Day);
            var maxDate = rawWakeWindows.Max(r => r.Day);

            // Create a dictionary to store wake windows by day and window index
            var dayWindowMap = new Dictionary<DateTime, Dictionary<int, double>>();

            foreach (var windowItem in rawWakeWindows)
            {
                if (!dayWindowMap.ContainsKey(windowItem.Day))
                    dayWindowMap[windowItem.Day] = new Dictionary<int, double>();

                if (!dayWindowMap[windowItem.Day].ContainsKey(windowItem.WindowIndex))
                    dayWindowMap[windowItem.Day][windowItem.WindowIndex] = 0;

                // Entries sharing a day and window number have their minutes summed.
                dayWindowMap[windowItem.Day][windowItem.WindowIndex] += windowItem.DurationMinutes;
            }

            // Fill in missing days with empty Dictionaries
            for (DateTime date = minDate.Date; date <= maxDate; date = date.AddDays(1))
            {
                // Fills every day between the first and last with a window so all series share the
                // same categories, including days without any.
                if (!dayWindowMap.ContainsKey(date))
                {
                    dayWindowMap[date] = new Dictionary<int, double>();
                }
            }

            // Get the maximum window index across all days
            var maxWindowIndex = dayWindowMap.SelectMany(kvp => kvp.Value.Keys).Concat(new[] { 0 }).Max();

            // Create series data: one series per window index, with all days filled
            var days = dayWindowMap.Keys.OrderBy(d => d).ToList();

            // Display MMM dd when the chart spans more than 30 days, otherwise display the weekday and day
            var dayChartFormat = "ddd" + Environment.NewLine + "dd";
            var maxDay = days.Max().Date;
            var minDay = days.Min().Date;
            // For example, 1 March to 5 April spans 35 days, which is over 30, so labels use the
            // month format.
            if ((maxDay - minDay).TotalDays > ChartLabelUpperDayLimitBeforeSwitchToMonthLabel)
            {
                dayChartFormat = "MMM" + Environment.NewLine + "dd";
            }

            // Convert to dictionary keyed by window index
            var wakeWindowIndexChartSeries = new Dictionary<int, List<ChartItem>>();
            // Starts at 1 to match the 1-based numbering from GenerateDailyWakeWindows.
            for (int windowIdx = 1; windowIdx <= maxWindowIndex; windowIdx++)
            {
                var seriesData = new List<ChartItem>();
                foreach (var day in days)
                {
                    // A day with fewer windows than this number gets 0, keeping every series the
                    // same length.
                    double value = 0;
                    if(dayWindowMap[day].ContainsKey(windowIdx))
                        value = dayWindowMap[day][windowIdx];

                    // Formatted with the current culture, so weekday and month names follow the
                    // device locale.
                    var dateDisplayFormat = day.ToString(dayChartFormat);
                    seriesData.Add(new ChartItem
                    {
                        Category = dateDisplayFormat,
                        Value = (decimal)value,
                        Date = day
                    });
                }
                wakeWindowIndexChartSeries[windowIdx] = seriesData;
            }

            WakeWindowSeriesData = wakeWindowIndexChartSeries;
        }
    }
}
