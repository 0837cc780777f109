/*
 * Checks the next occurrence each reminder strategy reports, building Event objects directly and
 * passing null for every constructor dependency, so only the date arithmetic runs. The OneTime,
 * Daily and Recurring strategies each get a case that yields a date and one that yields null. The
 * last test checks where a recurring interval begins for a feed and a sleep entry, by the entry's
 * start or its end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Components;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper;
using FenraVel.Common.PCL.Common.Services.Event.Components.Strategies;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Models.Setting;
using Xunit;
using ValidMenuItems = FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems;

namespace DalbeTro.Tests.Common
{
    /// <summary>
    /// The next occurrence each reminder strategy computes from a last occurrence (or activity).
    /// </summary>
    public class ReminderStrategyTests
    {
        [Fact]
        public void OneTimeOccursOnceAtItsStartDate()
        {
            var strategy = new OneTimeReminderStrategy(null);
            var start = DateTime.Today.AddDays(3).AddHours(14);
            var ev = new Event { Type = EventType.OneTime, StartDate = start };

            // A last occurrence one day before the start yields the start itself. Once the last
            // occurrence reaches the start, a one-time event has no next one.
            Assert.Equal(start, strategy.GetNextOccurrenceForReporting(start.AddDays(-1), ev));
            Assert.Null(strategy.GetNextOccurrenceForReporting(start, ev));
        }

        [Fact]
        public void DailyMovesToTheNextSelectedDay()
        {
            var strategy = new DailyReminderStrategy(null, null);
            var nine = TimeSpan.FromHours(9);
            var today = DateTime.Today + nine;
            // DaysOfWeek.Daily selects every weekday, so from today at 09:00 the next occurrence
            // is tomorrow at 09:00.
            var ev = new Event { Type = EventType.Daily, DailyOccurAtTimeOfDay = nine, DailyDaysOfWeek = DaysOfWeek.Daily };

            Assert.Equal(today.AddDays(1), strategy.GetNextOccurrenceForReporting(today, ev));

            // Only the weekday two days ahead is selected: tomorrow is skipped.
            ev.DailyDaysOfWeek = today.AddDays(2).DayOfWeek.ToDaysOfWeek();
            // For example, from Monday 09:00 with only Wednesday selected, the result is Wednesday
            // 09:00.
            Assert.Equal(today.AddDays(2), strategy.GetNextOccurrenceForReporting(today, ev));

            ev.DailyDaysOfWeek = DaysOfWeek.None;
            // With no weekday selected, no later day can match.
            Assert.Null(strategy.GetNextOccurrenceForReporting(today, ev));
        }

        [Fact]
        public void RecurringAddsItsFrequencyToTheLastActivityWithinActiveIntervals()
        {
            var strategy = new RecurringReminderStrategy(null, null, null);
            var lastActivity = DateTime.Today.AddHours(8);
            // The frequency of 2 h 30 min is added to the last activity, and the sum must fall
            // inside one of the active time ranges.
            var ev = new Event
            {
                Type = EventType.Recurring,
                FrequencyHours = 2,
                FrequencyMinutes = 30,
                ActiveDayTimeIntervals = new ObservableCollection<DayTimeInterval>
                {
                    new DayTimeInterval { DaysOfWeek = DaysOfWeek.Daily, TimeRanges = new ObservableCollection<TimeRange> { new TimeRange(7, 0, 12, 0) } }
                }
            };

            // 08:00 plus 2 h 30 min is 10:30, which lies inside 07:00-12:00, so it is returned as
            // is.
            Assert.Equal(lastActivity.AddHours(2.5), strategy.GetNextOccurrenceForReporting(lastActivity, ev));

            // 10:30 falls outside a 07:30-09:00 window: no reminder.
            ev.ActiveDayTimeIntervals[0].TimeRanges[0] = new TimeRange(7, 30, 9, 0);
            // The range is replaced in place inside the collection the event already holds.
            Assert.Null(strategy.GetNextOccurrenceForReporting(lastActivity, ev));
        }

        [Fact]
        public void RecurringCountsFromTheStartOrTheEndOfTheLastFeedOrSleepAsSet()
        {
            // The helper is built for the BreastFeeding menu item with null services and an empty
            // menu list, since only GetIntervalStartFromActivity is called.
            var helper = new DefaultActivityEventHelper(null, new AppDependencyHelper(null, new List<MenuItem>(), null), ValidMenuItems.BreastFeeding);
            var eight = DateTime.Today.AddHours(8);
            var feed = new BreastFeeding { OccurredDate = eight, EndedAt = eight.AddMinutes(30) };
            var sleep = new Sleeping { OccurredDate = eight, EndedAt = eight.AddHours(1) };
            var ev = new Event { Type = EventType.Recurring, RecurringEventIntervalStartMethod = IntervalStartMethod.ActivityStartedAt };

            // ActivityStartedAt takes OccurredDate for both kinds of entry: 08:00.
            Assert.Equal(eight, helper.GetIntervalStartFromActivity(ev, feed));
            Assert.Equal(eight, helper.GetIntervalStartFromActivity(ev, sleep));

            ev.RecurringEventIntervalStartMethod = IntervalStartMethod.ActivityEndedAt;
            // ActivityEndedAt takes EndedAt: 08:30 for the feed and 09:00 for the sleep.
            Assert.Equal(eight.AddMinutes(30), helper.GetIntervalStartFromActivity(ev, feed));
            Assert.Equal(eight.AddHours(1), helper.GetIntervalStartFromActivity(ev, sleep));
        }
    }
}
