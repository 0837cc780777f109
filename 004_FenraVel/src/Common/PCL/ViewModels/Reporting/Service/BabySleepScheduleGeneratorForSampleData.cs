using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;

namespace FenraVel.Common.PCL.ViewModels.Reporting.Service
{
    /// <summary>
    /// Service class to support generating more realistic sleep pattern for sample data.
    /// Generates an overnight sleep with a few interruptions followed by a number of naps during the day,
    /// keeping the night and daily totals within realistic ranges.
    /// </summary>
    public class BabySleepScheduleGeneratorForSampleData
    {
        private readonly Random _rnd = new Random();

        public BabySleepScheduleGeneratorForSampleData()
        {
            
        }

        /// <summary>
        /// Returns the overnight sleep first, then naps in time order. AdjustTotalSleep relies on
        /// the last item being a nap. startOfDay contributes only its date; its time of day is
        /// ignored.
        /// </summary>
        public List<Sleeping> GenerateDailySchedule(DateTime startOfDay)
        {
            var scheduledSleeps = new List<Sleeping>();

            // 1. Define baseline parameters
            const double totalMinSleep = 16.0; // e.g. 16.0 hrs
            const double totalMaxSleep = 18.0; // e.g. 18.0 hrs
            const double minNightHours = 8.0;
            const double maxNightHours = 9.0;

            // Pick a morning wake time between 5:00 and 7:30
            int wakeHour, wakeMin;
            {
                // Random.Next excludes its upper bound, so this gives hours 5, 6 or 7. At hour 7
                // minutes are capped at 30, so wake time is never after 7:30.
                int firstMorningHour = _rnd.Next(5, 8); // 5..7 inclusive
                int firstMorningMin = _rnd.Next(0, firstMorningHour == 7 ? 31 : 60); // ensure nicer alignment
                wakeHour = firstMorningHour;
                wakeMin = firstMorningMin;
            }

            var wakeUpTime = new DateTime(startOfDay.Year, startOfDay.Month, startOfDay.Day, wakeHour, wakeMin, 0);

            // Choose a night-sleep length
            double nightSleepHours = minNightHours + _rnd.NextDouble() * (maxNightHours - minNightHours);
            // The night starts 8 to 9 hours before waking, so it begins on the previous calendar
            // day.
            DateTime calcOccurredDate = wakeUpTime.AddHours(-nightSleepHours);

            // Create the main overnight sleep
            Sleeping nightSleep = new Sleeping
                                  {
                                      OccurredDate = calcOccurredDate,
                                      EndedAt = wakeUpTime,
                                      SleepType = SleepTypeEnum.NightSleep
                                  };


            // Gives 1 or 2 interruptions, because the upper bound is exclusive.
            int interruptionCount = _rnd.Next(1, 3);
            // Add some random interruptions (1-2) at least 30 min after the previous one, anywhere during the night
            AddNightInterruptions(calcOccurredDate, wakeUpTime, nightSleep, interruptionCount);

            // Adjust so the net duration (occurredDate..wakeUpTime minus interruptions) is within [8..9] hours
            AdjustNightSleep(nightSleep, minNightHours, maxNightHours);

            scheduledSleeps.Add(nightSleep);

            // 2. Plan naps
            // Pick a random number of naps (4-6)
            var napCount = _rnd.Next(4, 7);

            // Pick a random total nap hours (7.0 - 9.0), no interruptions in naps
            var totalNapHours = 7.0 + _rnd.NextDouble() * 2.0;

            // e.g. pick the start of the first nap after the overnight sleep ended + interval between naps
            var napsList = GenerateNaps(nightSleep.EndedAt, napCount, totalNapHours);
            scheduledSleeps.AddRange(napsList);

            // 3. Recalculate day's total (naps net + night net) to see if we need a final nap/awake block
            //    If below min or above max, fix it by extending/truncating
            AdjustTotalSleep(scheduledSleeps, totalMinSleep, totalMaxSleep);

            return scheduledSleeps;
        }

        // ------------------------------------------------------
        // Night interruptions
        // ------------------------------------------------------
        /// <summary>
        /// Insert random interruptions (1-2) after each previous interruption, +30 min min.
        /// </summary>
        private void AddNightInterruptions(DateTime nightStart, DateTime nightEnd, Sleeping nightSleep, int interruptionCount)
        {
            // Ensure we have time to fit interruptions +30 min spacing
            TimeSpan nightDuration = nightEnd - nightStart;
            // Interruptions may start only between 1 hour after falling asleep and 1 hour before
            // waking. Offsets are in minutes from nightStart.
            double minMinutesInNight = 0 + 60 /* at least 1 hour so the newborn can have a decent sleep time */;
            double maxMinutesInNight = nightDuration.TotalMinutes - 60 /*1 hour before woke up*/;

            if (maxMinutesInNight <= minMinutesInNight)
            {
                // Not enough time for interruptions; skip
                return;
            }

            DateTime? lastInterruptEnd = null;
            for (int i = 0; i < interruptionCount; i++)
            {
                if (lastInterruptEnd != null)
                {
                    // get a new start time from the previous interruption ended at. 
                    var lastInterruptionEndMinute = (lastInterruptEnd.Value - nightStart).TotalMinutes;

                    // The next interruption starts at least 30 minutes after the previous one
                    // ended. This keeps interruptions from overlapping.
                    var newInterruptionStartMinOffset = lastInterruptionEndMinute + 30;

                    if (newInterruptionStartMinOffset > minMinutesInNight)
                    {
                        minMinutesInNight = newInterruptionStartMinOffset;
                    }


                    if (minMinutesInNight >= maxMinutesInNight)
                    {
                        // Not enough time for more interruptions; breaking
                        break;
                    }
                }


                // A start near the upper limit plus up to 45 minutes of length can end after the
                // last allowed start, but still before waking. The limit is 60 minutes before
                // waking and the maximum length is 45.
                double interruptionStartMinOffset = minMinutesInNight + _rnd.NextDouble() * (maxMinutesInNight - minMinutesInNight);
                DateTime interruptionStart = nightStart.AddMinutes(interruptionStartMinOffset);

                // Interruption length: 25..45
                int length = _rnd.Next(25, 46);
                DateTime interruptionEnd = interruptionStart.AddMinutes(length);

                SleepingInterruption interrupt = new SleepingInterruption
                                                 {
                                                     Began = interruptionStart,
                                                     Ended = interruptionEnd
                                                 };
                nightSleep.Interruptions.Add(interrupt);


                lastInterruptEnd = interruptionEnd;
            }
        }

        /// <summary>
        /// Ensure net hours of the main night session is within [nightMin..nightMax].
        /// If it's below nightMin, extend the endedAt. If it's above nightMax, truncate.
        /// </summary>
        private void AdjustNightSleep(Sleeping nightSleep, double minNightHours, double maxNightHours)
        {
            double netHours = CalculateNetSleepHours(nightSleep);

            if (netHours < minNightHours)
            {
                double shortfall = minNightHours - netHours;
                // Extend the endedAt so total is [minNight..?].
                nightSleep.EndedAt = nightSleep.EndedAt.AddHours(shortfall);
            }
            else if (netHours > maxNightHours)
            {
                double excess = netHours - maxNightHours;
                // Truncate by shifting endedAt earlier
                nightSleep.EndedAt = nightSleep.EndedAt.AddHours(-excess);
            }
        }

        /// <summary>
        /// Generate naps after a given start. Spread them out so we don't overlap.
        /// We'll do a simple approach: random gaps each +45..+75 min.
        /// </summary>
        private List<Sleeping> GenerateNaps(DateTime startAfter, int napCount, double totalNapHoursTarget)
        {
            var output = new List<Sleeping>();

            double totalNapMinutes = totalNapHoursTarget * 60.0;
            double avgNapMinutes = totalNapMinutes / napCount;

            // We'll move forward in time by random offsets
            DateTime currentStart = startAfter;        // start from after the overnight ended
            double remainingNapMinutes = totalNapMinutes;

            for (int i = 0; i < napCount; i++)
            {
                // gap before the nap: 45..75 min
                int gapMinutes = _rnd.Next(45, 76); 
                currentStart = currentStart.AddMinutes(gapMinutes);

                // nap length around avgNapMins +/- some random
                var randomFactor = 0.7 + _rnd.NextDouble() * 0.6; // 0.7..1.3
                // Each nap is 70% to 130% of the average. For example, 8 h over 5 naps averages 96
                // minutes, so a nap runs about 67 to 125 minutes.
                double napMinutes = avgNapMinutes * randomFactor;
                // If it's the last nap, just ensure we consume the leftover
                // so we approximate the total nap hours.
                if (i == (napCount - 1) && napMinutes < remainingNapMinutes)
                {
                    napMinutes = remainingNapMinutes;
                }

                remainingNapMinutes -= napMinutes;

                if (remainingNapMinutes < 0)
                {
                    // If we overshoot, adjust
                    napMinutes += remainingNapMinutes; // remainingNapMins is negative
                    // A nap trimmed by overshoot is kept at least 30 minutes long. This can push
                    // the nap total slightly past the target.
                    if (napMinutes < 30)
                    {
                        napMinutes = 30;
                    }

                    remainingNapMinutes = 0;
                }

                var duration = TimeSpan.FromMinutes(napMinutes);
                var napStart = currentStart;
                var napEnd = napStart.Add(duration);

                // create nap record
                output.Add(
                    new Sleeping
                    {
                        OccurredDate = napStart,
                        EndedAt = napEnd,
                        SleepType = SleepTypeEnum.Nap
                        // typically naps do not have interruptions though 
                        // we can skip interruptions here
                    });

                // so next nap cannot start before this one ends
                currentStart = napEnd;
            }

            return output;
        }

        // ------------------------------------------------------
        // Helpers
        // ------------------------------------------------------

        private double CalculateNetSleepHours(Sleeping s)
        {
            double interruptMinutes = 0;
            foreach (var intr in s.Interruptions)
            {
                if (intr.Began != null && intr.Ended != null)
                {
                    interruptMinutes += (intr.Ended.Value - intr.Began.Value).TotalMinutes;
                }
            }

            double totalSessionMinutes = (s.EndedAt - s.OccurredDate).TotalMinutes;
            double netMinutes = totalSessionMinutes - interruptMinutes;

            return netMinutes / 60.0;
        }

        private double CalculateTotalNetHours(List<Sleeping> schedule)
        {
            double sum = 0;
            foreach (var s in schedule)
            {
                double interruptsMins = 0;
                foreach (var intr in s.Interruptions)
                {
                    if (intr.Began != null && intr.Ended != null)
                    {
                        interruptsMins += (intr.Ended.Value - intr.Began.Value).TotalMinutes;
                    }
                }


                sum += (s.EndedAt - s.OccurredDate).TotalMinutes - interruptsMins;
            }

            return sum / 60.0;
        }

        /// <summary>
        /// If day's net is below totalMin or above totalMax, adjust by extending or
        /// truncating the last nap (if it's there). This keeps it simple.
        /// </summary>
        private void AdjustTotalSleep(List<Sleeping> schedule, double minTotalHours, double maxTotalHours)
        {
            double netHours = CalculateTotalNetHours(schedule);

            if (netHours < minTotalHours)
            {
                // Extend the last nap if possible
                var last = schedule.LastOrDefault();
                if (last != null && last.SleepType == SleepTypeEnum.Nap)
                {
                    double needed = (minTotalHours - netHours) * 60.0; // in min
                    last.EndedAt = last.EndedAt.AddMinutes(needed);
                }
            }
            else if (netHours > maxTotalHours)
            {
                // shorten last nap if any
                var last = schedule.LastOrDefault();
                if (last != null && last.SleepType == SleepTypeEnum.Nap)
                {
                    double over = (netHours - maxTotalHours) * 60.0;
                    double napLen = (last.EndedAt - last.OccurredDate).TotalMinutes;
                    double newLen = Math.Max(30, napLen - over);
                    last.EndedAt = last.OccurredDate.AddMinutes(newLen);
                }
            }
        }
    }
}
