/*
 * Computes per-day averages or medians for a child's activity report from a ReportData snapshot,
 * covering breast and bottle feeding, crying, diapers, sleep and wake windows, tummy time,
 * pumping, solid food, supplements and medication. GetDailyAverageData first stores the
 * calculation method, the user's metric preference, today's date and the calc settings in fields,
 * then runs one Calculate method per category, and each of them reads those fields. Each category
 * keeps only entries dated before today, returns early when none remain, groups the rest by
 * calendar day and reduces the per-day or per-session values through CalcAvgOrMed. Amounts are
 * converted to the user's unit with MathHelpers.NormalizeAmount before they are summed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.Services;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Health;
using FenraVel.Models.Setting.Reporting;

namespace FenraVel.Common.PCL.ViewModels.Reporting.Service
{
    /// <summary>
    /// Per-call state lives in the fields and is overwritten at the start of every
    /// GetDailyAverageData call, so one instance serves one call at a time.
    /// </summary>
    public class ReportDataDailyAveragesOrMedians
    {
        /// <summary>
        /// Chooses average or median for every statistic through the CalcAvgOrMed wrappers.
        /// </summary>
        private CalculationMethodEnum _calculationMethod;
        /// <summary>
        /// Target unit for NormalizeAmount, so amounts logged in mixed units can be summed.
        /// </summary>
        private bool _useMetric;
        /// <summary>
        /// Captured once per call so that every category uses the same cutoff, even if the
        /// calculation runs past midnight.
        /// </summary>
        private DateTime _today;
        /// <summary>
        /// Read by AdjustOccuredAtDate to decide which day an overnight sleep belongs to.
        /// </summary>
        private FamilyReportCalcSettings _calcSettings;

        /// <summary>
        /// Fills a fresh result object. The fields must be set before any Calculate method runs,
        /// because each of them reads the fields instead of taking parameters.
        /// </summary>
        public ReportDailyAverageOrMedianData GetDailyAverageData(
            ReportData reportData,
            CalculationMethodEnum method,
            FamilyReportCalcSettings calcSettings)
        {
            _calcSettings = calcSettings;
            _calculationMethod = method;
            _useMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;
            _today = DateTime.Today;

            // A category with no past entries returns early and leaves its properties as the
            // constructor set them.
            var result = new ReportDailyAverageOrMedianData(_calculationMethod, _calcSettings);

            // Each category writes only its own result properties and reads only reportData and
            // the fields, so the order of these calls does not change the output.
            CalculateBreastFeeding(reportData, result);
            CalculateBottleFeeding(reportData, result);
            CalculateCrying(reportData, result);
            CalculateDiaper(reportData, result);
            CalculateSleeping(reportData, result);
            CalculateTummyTime(reportData, result);
            CalculatePumping(reportData, result);
            CalculateSolidFoodFeeding(reportData,result);
            CalculateSupplement(reportData, result);
            CalculateIllnessMedication(reportData, result);
            return result;
        }

        private void CalculateBreastFeeding(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            var breastFeedings = reportData.BreastFeedings.Where(a => a.OccurredDate.Date < _today).ToList();
            if (breastFeedings.Count == 0) return;
            // Bottle-feeding days are added so that a day with only bottle feeds counts as zero
            // breast feeds. For example, 3 breast feeds on day A and only a bottle on day B give
            // counts [3, 0], which average to 1.5.
            var bottleFeedingDates = reportData.BottleFeedings.Where(a => a.OccurredDate.Date < _today).Select(b => b.OccurredDate.Date);
            var breastFeedingDates = breastFeedings.Select(b => b.OccurredDate.Date).ToList();

            var feedingDates = bottleFeedingDates.Union(breastFeedingDates).Distinct().ToList();

            var dailyBreastFeedingList =
                breastFeedings.GroupBy(f => f.OccurredDate.Date)
                    .ToList();

            var dictionary = new Dictionary<DateTime, List<BreastFeeding>>();

            foreach (var day in feedingDates)
            {
                // A day with no breast feeding gets an empty list here, so its count and sums
                // contribute zero.
                dictionary[day] =
                    dailyBreastFeedingList.Where(g => g.Key == day)
                        .SelectMany(g => g.ToList()).ToList();
            }

            result.BreastFeedingSessionCount =
                CalcAvgOrMed(dictionary.Select(d => d.Value.Count));
            result.BreastFeedingLBSessionCount =
                CalcAvgOrMed(dictionary.Select(d => d.Value.Count(a => a.LeftBreastSessionLengthInMinutes > 0)));
            result.BreastFeedingRBSessionCount =
                CalcAvgOrMed(dictionary.Select(d => d.Value.Count(a => a.RightBreastSessionLengthInMinutes > 0)));
            // The cast truncates the decimal statistic, so 42.7 minutes becomes 42.
            result.BreastFeedingLBMinsPerDay = 
                (int) CalcAvgOrMed(dictionary.Select(d => d.Value.Sum(a => a.LeftBreastSessionLengthInMinutes)));
            result.BreastFeedingRBMinsPerDay =
                (int) CalcAvgOrMed(dictionary.Select(d => d.Value.Sum(a => a.RightBreastSessionLengthInMinutes)));
            result.BreastFeedingMinsPerDay =
                (int) CalcAvgOrMed(dictionary.Select(d => d.Value.Sum(a => a.TotalSessionLengthInMinutes)));

            // TimeSpan minutes are converted to decimal so they fit the decimal overload of
            // CalcAvgOrMed.
            result.BreastFeedingInterruptionPerDay =
                (int) CalcAvgOrMed(dictionary.Select(d => d.Value.Sum(a => (decimal) a.TotalInterruptionMinutes.TotalMinutes))); 
            // Adds two values that were already truncated, so this total can be one minute lower
            // than the truncated sum of the raw statistics.
            result.BreastFeedingOverallMinsPerDay = 
                result.BreastFeedingMinsPerDay + result.BreastFeedingInterruptionPerDay;

            // Per-session figures run over individual sessions rather than days. Zero-length sides
            // are skipped so that feeds on one breast do not pull down the other side's figure.
            result.BreastFeedingLBMinsPerSession = CalcAvgOrMed(
                breastFeedings.Where(f=>f.LeftBreastSessionLengthInMinutes>0)
                    .Select(f => f.LeftBreastSessionLengthInMinutes));
            result.BreastFeedingRBMinsPerSession = CalcAvgOrMed(
                breastFeedings.Where(f => f.RightBreastSessionLengthInMinutes>0)
                    .Select(f => f.RightBreastSessionLengthInMinutes));
            result.BreastFeedingMinsPerSession = CalcAvgOrMed(
                breastFeedings.Where(f => f.TotalSessionLengthInMinutes > 0)
                    .Select(f => f.TotalSessionLengthInMinutes));
            result.BreastFeedingInterruptionMinsPerSession = CalcAvgOrMed(
                breastFeedings.Where(f=>f.TotalInterruptionMinutes.TotalMinutes>0)
                    .Select(f => (decimal)f.TotalInterruptionMinutes.TotalMinutes));

            // Sum of two statistics taken over different subsets of sessions. Under the median
            // method it need not equal the median of any single session's overall length.
            result.BreastFeedingOverallMinsPerSession = result.BreastFeedingMinsPerSession +
                                                        result.BreastFeedingInterruptionMinsPerSession;
        }

        private void CalculateBottleFeeding(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            var bottleFeeding = reportData.BottleFeedings.Where(a => a.OccurredDate.Date < _today).ToList();
            if (bottleFeeding.Count == 0) return;

            var bottleFeedingDates =
                bottleFeeding.Select(b => b.OccurredDate.Date);

            // Breast-feeding days are mirrored here so that a day with breast feeds only counts as
            // zero bottles.
            var breastFeedingDates =
                reportData.BreastFeedings.Where(a => a.OccurredDate.Date < _today).Select(b => b.OccurredDate.Date)
                    .ToList();

            var feedingDates = bottleFeedingDates.Union(breastFeedingDates).Distinct().ToList();
            List<IGrouping<DateTime, BottleFeeding>> dailyBottleFeedingList =
                bottleFeeding.GroupBy(f => f.OccurredDate.Date)
                    .ToList();

            var dictionary = new Dictionary<DateTime, List<BottleFeeding>>();

            foreach (var day in feedingDates)
            {
                dictionary[day] =
                    dailyBottleFeedingList.Where(g => g.Key == day)
                        .SelectMany(g => g.ToList()).ToList();
            }

            
            result.BottleFeedingDailyCount =
                CalcAvgOrMed(dictionary.Select(d => d.Value.Count));
            // Every content item of every bottle that day is normalized to the user's unit and
            // then summed into one daily amount.
            result.BottleFeedingDailyAmount =
                CalcAvgOrMed(
                    dictionary.Select(g => g.Value.SelectMany(a => a.ContentItems).Sum(a => MathHelpers.NormalizeAmount(a.Amount, a.IsMetric, _useMetric))));
            // Flattens each bottle into one row per content item, keeping the bottle's date, then
            // groups the rows by contents in sorted order.
            result.BottleFeedingDailyAverageOrMedianItems = bottleFeeding.
                SelectMany(s => s.ContentItems.Select(
                    c => new
                    {
                        OccurredDate = s.OccurredDate,
                        Contents = c.Contents ,
                        Amount = c.Amount,
                        IsMetric = c.IsMetric 
                    })).
                GroupBy(a => a.Contents).
                OrderBy(g => g.Key).
                Select(g =>
                {
                    // Only days on which this content appears are grouped, so days without it are
                    // not zeros. Formula on 2 of 4 feeding days, with 2 bottles each time, gives a
                    // DailyCount of 2, not 1.
                    var daily = g.GroupBy(a => a.OccurredDate.Date).ToList();
                    return new BottleFeedingDailyAverageOrMedianItem
                    {
                        Contents = g.Key,
                        DailyCount = CalcAvgOrMed(daily.Select(dg => dg.Count())),
                        DailyAmount = CalcAvgOrMed(daily.Select(dg => dg.Sum(a=>MathHelpers.NormalizeAmount(a.Amount, a.IsMetric, _useMetric)))),
                        DailyAmountPerBottle = CalcAvgOrMed(g.Select(a => MathHelpers.NormalizeAmount(a.Amount, a.IsMetric,_useMetric)))
                    };
                }).ToList();
            // A statistic of the per-content statistics, weighted per content rather than per
            // bottle. Contents at 100 and 50 per bottle average to 75 whatever their bottle counts
            // are.
            result.BottleFeedingDailyAmountPerBottle =
                CalcAvgOrMed(result.BottleFeedingDailyAverageOrMedianItems.Select(s => s.DailyAmountPerBottle));
        }

        private void CalculateCrying(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            var cryings = reportData.Cryings.Where(a => a.OccurredDate.Date < _today).ToList();
            if (cryings.Count == 0) return;
            // Grouping covers only days that have crying, so days without crying are left out
            // rather than counted as zero.
            var dailyCryingList =
                cryings.GroupBy(f => f.OccurredDate.Date)
                    .ToList();

            result.CryingSessionsPerDay = CalcAvgOrMed(dailyCryingList.Select(g => g.Count()));
            result.CryingMinsPerSession = CalcAvgOrMed(cryings.Select(a => a.SessionLengthInMinutes));
            // Per-day minutes come from summed seconds divided by 60, while the per-session figure
            // uses SessionLengthInMinutes directly.
            result.CryingMinsPerDay = CalcAvgOrMed(dailyCryingList.Select(g => g.Sum(a=>a.SessionLengthInSeconds)/60));
        }

        private void CalculateDiaper(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            var diapers = reportData.DiaperChanges.Where(a => a.OccurredDate.Date < _today).ToList();
            if (diapers.Count == 0) return;
            var dailyDiaperList =
                diapers.GroupBy(f => f.OccurredDate.Date)
                    .ToList();


            // Open-air accidents count as wet, and WetAndDirty counts toward both wet and dirty. A
            // single WetAndDirty change gives wet 1, dirty 1 and total 1, so wet plus dirty can
            // exceed the total.
            result.DiapersDailyWet =
                CalcAvgOrMed(
                    dailyDiaperList.Select(g => g.Count(c => c.Type == DiaperChangeTypeEnum.Wet || c.Type == DiaperChangeTypeEnum.WetAndDirty) + g.Count(c => c.IsOpenAirAccident)));
            result.DiapersDailyDirty =
                CalcAvgOrMed(dailyDiaperList.Select(g => g.Count(c => c.Type == DiaperChangeTypeEnum.Dirty || c.Type == DiaperChangeTypeEnum.WetAndDirty)));
            result.DiapersDailyTotal =
                CalcAvgOrMed(dailyDiaperList.Select(g => g.Count()));
        }

        private void CalculateSleeping(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            // Sleep uses the adjusted day instead of the start date, so the cutoff and all
            // grouping follow the overnight setting.
            var list = reportData.Sleepings.Where(a => AdjustOccuredAtDate(a) < _today).ToList();
            if (list.Count == 0) return;
            var napSleepingList =
                list.Where(a => a.SleepType == SleepTypeEnum.Nap)
                    .GroupBy(f => AdjustOccuredAtDate(f))
                    .ToList();

            if (napSleepingList.Any())
            {
                result.SleepingDailyNapCount = CalcAvgOrMed(napSleepingList.Select(g => g.Count()));
                result.SleepingDailyNapTotalSessionsLengthMinutes =
                    (int)Math.Round(CalcAvgOrMed(napSleepingList.Select(g => g.Sum(a => a.SessionLengthInMinutes))));
                // Nap length per session is taken over individual naps, not daily sums, and
                // rounded to whole minutes.
                result.SleepingDailyNapSessionLengthInMinutes =
                    (int)Math.Round(CalcAvgOrMed(list
                                        .Where(a => a.SleepType == SleepTypeEnum.Nap)
                                        .Select(a => a.SessionLengthInMinutes)));
            }

            var nightSleepingList =
                list.Where(a => a.SleepType == SleepTypeEnum.NightSleep)
                    .GroupBy(f => AdjustOccuredAtDate(f))
                    .ToList();
            if (nightSleepingList.Any())
            {
                // Night sleep minutes per day are the sum of that day's night sessions, so a night
                // split into two entries counts as one total.
                result.SleepingDailyNightSleepLengthInMinutes = (int)Math.Round(
                    CalcAvgOrMed(nightSleepingList.Select(g => g.Sum(a => a.SessionLengthInMinutes))));
                result.SleepingDailyNightInterruptionsCount = CalcAvgOrMed(
                    nightSleepingList.Select(g => g.Sum(a => a.Interruptions.Count)));
                result.SleepingDailyNightInterruptionLengthInMinutes = (int)Math.Round(
                    CalcAvgOrMed(
                        nightSleepingList.Select(
                            g => g.Sum(a => a.TotalInterruptionsInSeconds) / (decimal)60)));
                // Only interruptions with both Began and Ended contribute, and night sessions
                // whose Interruptions is null are skipped.
                result.SleepingDailyNightInterruptionLengthPerSessionInMinutes = (int)Math.Round(CalcAvgOrMed(
                    list.Where(a => a.SleepType == SleepTypeEnum.NightSleep && a.Interruptions != null).SelectMany(s => s.Interruptions).Where(
                        i => i.Ended.HasValue && i.Began.HasValue)
                        .Select(i => (decimal)(i.Ended.Value - i.Began.Value).TotalMinutes)));

            }

            // Total sleep combines every sleep type on the adjusted day, including those that are
            // neither nap nor night sleep.
            var totalSleepingList = list
                .GroupBy(f => AdjustOccuredAtDate(f))
                .Select(d => d.Sum(a => a.SessionLengthInMinutes));

            result.SleepingDailyTotalSleepLengthInMinutes =
                (int)Math.Round(CalcAvgOrMed(totalSleepingList));

            var dailyList =
                list.GroupBy(f => AdjustOccuredAtDate(f))
                    .ToList();

            // Wake windows are the gaps between the end of one sleep and the start of the next
            // within each adjusted day.
            var statList = new List<AwakeDayStats>();
            foreach (var grouping in dailyList)
            {
                var currentDay = grouping.Key;
                var todays = grouping.OrderBy(s => s.OccurredDate).ToList();
                var previousDay = currentDay.AddDays(-1);
                // The latest sleep from the previous adjusted day that ended on the current date
                // sets the start of the first wake window, such as last night's sleep ending at
                // 06:30.
                var lastPreviousSleep = list.Where(a => AdjustOccuredAtDate(a) == previousDay).ToList()
                    .Where(a => a.EndedAt.Date == currentDay).OrderByDescending(a => a.EndedAt).FirstOrDefault();
                // Without such a sleep, the first sleep of the day supplies the starting point,
                // and it only opens a window at its own end.
                var firstEnded =
                    lastPreviousSleep != null
                        ? lastPreviousSleep.EndedAt
                        : todays.Count == 0 ? (DateTime?) null : todays.First().EndedAt;
                if (firstEnded == null) continue;

                var durations = new List<TimeSpan>();


                // Sessions are walked in start order. A session that starts after the previous end
                // adds a gap, while an overlapping session adds none. With a wake at 06:30 and
                // naps at 09:00–10:00 and 13:00–14:30, the gaps are 150 and 180 minutes.
                foreach (var sleeping in todays)
                {
                    if (sleeping.OccurredDate > firstEnded.Value)
                    {
                        var duration = sleeping.OccurredDate - firstEnded.Value;
                        if (duration > TimeSpan.Zero) durations.Add(duration);
                    }
                    // The end point advances even when no gap was recorded, so the next gap is
                    // measured from the most recent sleep's end.
                    firstEnded = sleeping.EndedAt;
                }

                if (durations.Count != 0)
                {
                    var count = durations.Count;
                    // The total is truncated and the average rounded. For gaps of 150 and 180 that
                    // gives Count 2, TotalMinutes 330 and AvgSessionMinutes 165.
                    var totalMinutes = (int)durations.Sum(w => w.TotalMinutes);
                    var avgMinutes = (int)Math.Round(durations.Average(w => w.TotalMinutes));
                    // Adds the day's sleep interruption seconds, rounded to minutes, on the view
                    // that time awake during a sleep also counts as wake time.
                    var totalMinutesWithInterruptions = (int)Math.Round(todays.Sum(s => s.TotalInterruptionsInSeconds) / (double)60) + totalMinutes;

                    statList.Add(new AwakeDayStats
                    {
                        Count = count,
                        TotalMinutes = totalMinutes,
                        AvgSessionMinutes = avgMinutes,
                        TotalMinutesWithInterruptions = totalMinutesWithInterruptions
                    });
                }
            }

            // No day produced a wake window, so the wake fields are set to zero explicitly rather
            // than left at their defaults.
            if (!statList.Any())
            {
                result.SleepingDailyWakeWindowCount = 0;
                result.SleepingDailyWakeWindowSessionLengthInMinutes = 0;
                result.SleepingDailyWakeWindowTotalSessionsLengthMinutes = 0;
                result.SleepingDailyTotalWakeWindowLengthInMinutes = 0;
                return;
            }

            var dailyCountList = statList.Select(d => d.Count).ToList();
            var totalMinList = statList.Select(d => d.TotalMinutes).ToList();
            var avgSessionMinutes = statList.Select(d => d.AvgSessionMinutes).ToList();
            var totalMinsWithInterruptions = statList.Select(d => d.TotalMinutesWithInterruptions).ToList();

            // Statistics run only over days that had at least one wake window.
            result.SleepingDailyWakeWindowCount = CalcAvgOrMed(dailyCountList);
            result.SleepingDailyWakeWindowTotalSessionsLengthMinutes =
                (int)Math.Round(CalcAvgOrMed(totalMinList));
            result.SleepingDailyWakeWindowSessionLengthInMinutes =
                (int)Math.Round(CalcAvgOrMed(avgSessionMinutes));
            result.SleepingDailyTotalWakeWindowLengthInMinutes =
                (int)Math.Round(CalcAvgOrMed(totalMinsWithInterruptions));
        }

        private void CalculateTummyTime(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            var tummyTimes = reportData.TummyTimes.Where(a => a.OccurredDate.Date < _today).ToList();
            if (tummyTimes.Count == 0) return;
            var dailyTummyTimeList =
                tummyTimes.GroupBy(f => f.OccurredDate.Date)
                    .ToList();

            result.TummyTimeSessionsPerDay = CalcAvgOrMed(dailyTummyTimeList.Select(g => g.Count()));
            result.TummyTimeSessionDailyLengthInMins =
                CalcAvgOrMed(dailyTummyTimeList.Select(g => g.Sum(a => a.SessionLengthInSeconds)/60));
            result.TummyTimeLiftedHeadSessionLengthInMins = CalcAvgOrMed(dailyTummyTimeList.Select(g =>
                g.Sum(a => a.HeadUpSessionLengthInSeconds)/60));
            result.TummyTimeSessionLengthInMins =
                CalcAvgOrMed(tummyTimes.Select(a => a.SessionLengthInMinutes));
        }

        private void CalculatePumping(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            var pumpings = reportData.Pumpings.Where(a => a.OccurredDate.Date < _today).ToList();
            if (pumpings.Count == 0) return;

            // A session counts toward a side if it has any amount or any time on that side, so a
            // two-sided session appears in both lists.
            var leftPumpings = pumpings.Where(a => a.LeftAmount > 0 || a.LeftSessionLengthInMinutes > 0).ToList();
            var rightPumpings = pumpings.Where(a => a.RightAmount > 0 || a.RightSessionLengthInMinutes > 0).ToList();

            var dailyPumpingList =
                pumpings.GroupBy(f => f.OccurredDate.Date)
                    .ToList();

            var dailyLeftPumpingList =
                leftPumpings.GroupBy(f => f.OccurredDate.Date)
                    .ToList();

            var dailyRightPumpingList =
                rightPumpings.GroupBy(f => f.OccurredDate.Date)
                    .ToList();

            // Per-side per-day figures cover only days on which that side was used, not every
            // pumping day.
            result.PumpingSessionsPerDay = CalcAvgOrMed(dailyPumpingList.Select(g => g.Count()));
            result.PumpingLBSessionsPerDay = CalcAvgOrMed(dailyLeftPumpingList.Select(g => g.Count()));
            result.PumpingRBSessionsPerDay = CalcAvgOrMed(dailyRightPumpingList.Select(g => g.Count()));

            result.PumpingMinsPerDay =
                CalcAvgOrMed(dailyPumpingList.Select(g => g.Sum(a => a.TotalSessionLengthInMinutes)));
            result.PumpingLBMinsPerDay =
                CalcAvgOrMed(dailyLeftPumpingList.Select(g => g.Sum(a => a.LeftSessionLengthInMinutes)));
            result.PumpingRBMinsPerDay =
                CalcAvgOrMed(dailyRightPumpingList.Select(g => g.Sum(a => a.RightSessionLengthInMinutes)));


            // Each session's total is normalized to the user's unit before the daily sum, so
            // metric and imperial entries combine.
            result.PumpingAmountPerDay =
                CalcAvgOrMed(
                    dailyPumpingList.Select(g => g.Sum(a => MathHelpers.NormalizeAmount(a.TotalAmount, a.IsMetric, _useMetric))));
            result.PumpingLBAmountPerDay =
                CalcAvgOrMed(
                    dailyLeftPumpingList.Select(g => g.Sum(a => MathHelpers.NormalizeAmount(a.LeftAmount, a.IsMetric, _useMetric))));
            result.PumpingRBAmountPerDay =
                CalcAvgOrMed(
                    dailyRightPumpingList.Select(g => g.Sum(a => MathHelpers.NormalizeAmount(a.RightAmount, a.IsMetric, _useMetric))));

            // Per-session figures run over sessions rather than days, and the side lists exclude
            // sessions where that side was unused.
            result.PumpingMinsPerSession =
                CalcAvgOrMed(pumpings.Select(a => a.TotalSessionLengthInMinutes));
            result.PumpingLBMinsPerSession =
                CalcAvgOrMed(leftPumpings.Select(a => a.LeftSessionLengthInMinutes));
            result.PumpingRBMinsPerSession =
                CalcAvgOrMed(rightPumpings.Select(a => a.RightSessionLengthInMinutes));

            result.PumpingAmountPerSession =
                CalcAvgOrMed(pumpings.Select(a => MathHelpers.NormalizeAmount(a.TotalAmount, a.IsMetric, _useMetric)));
            result.PumpingLBAmountPerSession =
                CalcAvgOrMed(leftPumpings.Select(a => MathHelpers.NormalizeAmount(a.LeftAmount, a.IsMetric, _useMetric)));
            result.PumpingRBAmountPerSession =
                CalcAvgOrMed(rightPumpings.Select(a => MathHelpers.NormalizeAmount(a.RightAmount, a.IsMetric, _useMetric)));

        }

        private void CalculateSolidFoodFeeding(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            var solidFoodFeedings = reportData.SolidFoodFeedings.Where(a => a.OccurredDate.Date < _today).ToList();
            if (solidFoodFeedings.Count == 0) return;

            var dailySolidFoodFeedingList =
                solidFoodFeedings.GroupBy(f => f.OccurredDate.Date)
                    .ToList();

            // Only the count per day is reported for solid food, over days that have at least one
            // feeding.
            result.SolidFoodFeedingPerDay = CalcAvgOrMed(dailySolidFoodFeedingList.Select(g => g.Count()));
        }

        private void CalculateSupplement(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            var supplements = reportData.Supplements.Where(a => a.OccurredDate.Date < _today).ToList();
            if (supplements.Count == 0) return;

            var dailySupplementList =
                supplements.GroupBy(f => f.OccurredDate.Date)
                    .ToList();
            // Counts supplement entries per day, not the individual usages inside them.
            result.SupplementPerDay = CalcAvgOrMed(dailySupplementList.Select(g => g.Count()));
            // Each usage is flattened with its entry's date, then grouped by a key made by
            // concatenating name and dosage type, which also sets the sort order.
            result.SupplementDailyAverageOrMedianItems = supplements.
                SelectMany(s => s.SupplementUsages.Select(
                    u => new
                    {
                        OccurredDate = s.OccurredDate,
                        Supplement = u.SupplementName,
                        DosageType = u.DosageType,
                        DosageAmount = u.DosageAmount
                    }))
                .GroupBy(i => i.Supplement + i.DosageType)
                .OrderBy(g => g.Key).Select(g =>
                {
                    // Per-day figures for one supplement cover only the days on which it was used.
                    var dailyGrouping = g.GroupBy(a => a.OccurredDate.Date).ToList();
                    // Per-session dosage runs over every usage row in the group, not over days.
                    var dosageAmount = CalcAvgOrMed(g.Select(dg => dg.DosageAmount).ToList());
                    return new SupplementDailyAverageOrMedianItem
                    {
                        SupplementName = g.First().Supplement,
                        DosageType = g.First().DosageType,
                        CountPerDay = CalcAvgOrMed(dailyGrouping.Select(dg => dg.Count())),
                        DosageAmountPerDay = CalcAvgOrMed(dailyGrouping.Select(dg => dg.Sum(s => s.DosageAmount))),
                        DosageAmountPerSession = dosageAmount
                    };
                }).ToList();
        }

        private void CalculateIllnessMedication(ReportData reportData, ReportDailyAverageOrMedianData result)
        {
            // Only illnesses with at least one medication name that is not blank are kept. All
            // usages of those illnesses are then flattened below, including any with blank names.
            var illnessesWithMedication = reportData.Illnesses.Where(a => a.OccurredDate.Date < _today && a.MedicationUsages.Any(m=>!string.IsNullOrWhiteSpace(m.Medication))).ToList();
            if (illnessesWithMedication.Count == 0) return;

            var dailyIllnessesWithMedicationList =
                illnessesWithMedication.GroupBy(f => f.OccurredDate.Date)
                    .ToList();
            // Counts illness entries per day, not the medication usages within them.
            result.IllnessMedicationPerDay = CalcAvgOrMed(dailyIllnessesWithMedicationList.Select(g => g.Count()));
            result.IllnessMedicationDailyAverageOrMedianItems = illnessesWithMedication.
                SelectMany(s => s.MedicationUsages.Select(
                    u => new
                    {
                        OccurredDate = s.OccurredDate,
                        Medication = u.Medication,
                        DosageType = u.DosageType,
                        DosageAmount = u.DosageAmount
                    }))
                .GroupBy(i => i.Medication + i.DosageType)
                .OrderBy(g => g.Key).Select(g =>
                {
                    var dailyGrouping = g.GroupBy(a => a.OccurredDate.Date).ToList();
                    var dosageAmount = CalcAvgOrMed(g.Select(dg => dg.DosageAmount).ToList());
                    return new MedicationDailyAverageOrMedianItem
                    {
                        MedicationName = g.First().Medication,
                        DosageType = g.First().DosageType,
                        CountPerDay = CalcAvgOrMed(dailyGrouping.Select(dg => dg.Count())),
                        DosageAmountPerDay = CalcAvgOrMed(dailyGrouping.Select(dg => dg.Sum(s => s.DosageAmount))),
                        DosageAmountPerSession = dosageAmount
                    };
                }).ToList();
        }

        /// <summary>
        /// Forwards to the shared helper with the method stored for this call, so every statistic
        /// follows the same average or median choice.
        /// </summary>
        private decimal CalcAvgOrMed(IEnumerable<decimal> list)
        {
            return ListHelpers.CalcAvgOrMed(list, _calculationMethod);
        }

        /// <summary>
        /// Integer overload, used for counts and for values that are summed as integers.
        /// </summary>
        private decimal CalcAvgOrMed(IEnumerable<int> list)
        {
            return ListHelpers.CalcAvgOrMed(list, _calculationMethod);
        }

        /// <summary>
        /// Holds one day's wake-window summary, which is reduced across days after the loop.
        /// </summary>
        class AwakeDayStats
        {
            public int Count { get; set; }
            public int TotalMinutes { get; set; }
            public int AvgSessionMinutes { get; set; }
            public int TotalMinutesWithInterruptions { get; set; }
        }

        /// <summary>
        /// Picks the day a sleep belongs to. A sleep from Monday 20:00 to Tuesday 06:00 falls on
        /// Tuesday under EndDayTotal and on Monday otherwise.
        /// </summary>
        private DateTime AdjustOccuredAtDate(Sleeping s)
        {
            if (_calcSettings.CalculateOvernightSleepSessionMethod ==
                CalculateOvernightSleepSessionMethodEnum.EndDayTotal)
                return s.EndedAt.Date;
            return s.OccurredDate.Date;
        }
    }
}
