/*
 * Schedules at most one reminder occurrence for an interval-based event. The next time is the
 * interval start of the latest relevant activity plus the event's day, hour and minute frequency,
 * kept only if it lands inside one of the event's active day-and-time windows.
 * PrepStateForProcessingAsync must run first. It asks the helper chosen by the factory for an
 * in-process or most recent activity and caches it with its interval start. Those cached values
 * drive refresh detection against stored reminder history, the occurrence calculation and the
 * history record written for the run. ClearState resets the cache between events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.Strategies
{
    public class RecurringReminderStrategy : ReminderStrategyBase
    {
        /// <summary>
        /// Caps the sync-warning search. A frequency that never lands in an active window, such as
        /// zero, then ends instead of looping forever.
        /// </summary>
        private const int MaxNumberOfIterationsForNextOccurrenceLookup = 200;
        private readonly IEventReminderHistoryStore _eventReminderHistoryStore;
        private readonly IActivityEventHelperFactory _activityEventHelperFactory;
        /// <summary>
        /// Cached by PrepStateForProcessingAsync. It stays null when no activity qualifies under
        /// the event's interval start method.
        /// </summary>
        private IActivity _mostRecentActivity;
        private DateTime? _mostRecentActivityIntervalStartFrom;
        private IActivity _inProcessActivity;

        public RecurringReminderStrategy(INotificationTitleAndMessageGenerator titleAndMessageGenerator,
                                         IEventReminderHistoryStore eventReminderHistoryStore,
                                         IActivityEventHelperFactory activityEventHelperFactory)
            : base(titleAndMessageGenerator)
        {
            _eventReminderHistoryStore = eventReminderHistoryStore;
            _activityEventHelperFactory = activityEventHelperFactory;
        }

        public override void ClearState()
        {
            // Instances hold per-event state, so this cache is wiped before the base clears the
            // event and the prepared flag.
            _mostRecentActivity = null;
            _mostRecentActivityIntervalStartFrom = null;
            _inProcessActivity = null;

            base.ClearState();
        }

        public override async Task PrepStateForProcessingAsync(global::FenraVel.Models.Event.Event eventToProcess)
        {
            await base.PrepStateForProcessingAsync(eventToProcess).ConfigureAwait(false);

            IActivityEventHelper activityEventHelper = _activityEventHelperFactory.GetHelperForEvent(eventToProcess); //Use helpers because this strategy may be called from a Service or the UI.

            _inProcessActivity = activityEventHelper.GetInProcessActivityIfExists(eventToProcess);

            // Which activity counts depends on the start method. With an in-process activity,
            // ActivityEndedAt leaves the cache empty; without one, InProcessStartedAt does. In
            // every other case an activity and its interval start are cached.
            if (_inProcessActivity != null)
            {
                //BeforeEndOfInterval so we ignore In Process activities.
                if (eventToProcess.RecurringEventIntervalStartMethod == IntervalStartMethod.ActivityEndedAt)
                    return;
                else
                {
                    _mostRecentActivity = _inProcessActivity;
                    // An in-process activity starts the interval from the time it began.
                    _mostRecentActivityIntervalStartFrom = _inProcessActivity.OccurredDate;
                }
            }
            else
            {
                //AfterEndOfInterval so we ignore non In Process activities.
                if (eventToProcess.RecurringEventIntervalStartMethod == IntervalStartMethod.InProcessStartedAt)
                    return;
                else
                {
                    // For a finished activity the helper decides the interval start, rather than
                    // OccurredDate being used directly.
                    _mostRecentActivity = activityEventHelper.GetMostRecentActivity(eventToProcess);
                    if (_mostRecentActivity != null)
                        _mostRecentActivityIntervalStartFrom = activityEventHelper.GetIntervalStartFromActivity(eventToProcess, _mostRecentActivity);
                }
            }
        }

        public override async Task<bool> IsReadyForRefreshTriggerAsync()
        {
            if (!IsStatePrepared)
                throw new InvalidOperationException("State not Prepared. Call PrepStateForProcessing first.");

            EventReminderHistory history =
                await _eventReminderHistoryStore.GetEventReminderHistoryByEventIdAsync(EventToProcess.Id).ConfigureAwait(false);
            if (history == null)
                return true;

            if ((_mostRecentActivity == null) || !_mostRecentActivityIntervalStartFrom.HasValue)
            {
                //No activities and never been run. If there is an in-process activity then this will generate it, so return true.
                if (_inProcessActivity == null)
                    return false;

                return true;
            }

            // History records which activity and interval start the last run used. A different
            // activity or a changed start means a refresh; the same pair means nothing changed.
            if ((history.BasedOnActivityId != _mostRecentActivity.Id) ||
                (history.BasedOnActivityOccurred != _mostRecentActivityIntervalStartFrom))
                return true;

            return false;
        }

        public override DateTime? GetNextOccurrenceUsingPreppedState(DateTime? lastOccurrence)
        {
            if (!IsStatePrepared)
                throw new InvalidOperationException("State not Prepared. Call PrepStateForProcessing first.");

            // Only a single occurrence is produced. When GenerateOccurrences passes the first one
            // back, this returns null and its loop ends. With no cached interval start there is no
            // occurrence at all.
            if (lastOccurrence != null || _mostRecentActivityIntervalStartFrom == null)
                return null;

            var nextOccurrence = GetNextOccurrence(_mostRecentActivityIntervalStartFrom.Value, EventToProcess);
            // A time already in the past is dropped. Example: an activity starting its interval at
            // 08:00 with a 3-hour frequency gives 11:00, and at 12:00 nothing is scheduled.
            if (nextOccurrence < DateTime.Now)
                return null;

            return nextOccurrence;
        }

        public override DateTime? GetNextOccurrenceForReporting(DateTime lastOccurrence, global::FenraVel.Models.Event.Event eventToProcess)
        {
            return GetNextOccurrence(lastOccurrence, eventToProcess);
        }

        public virtual DateTime? GetNextOccurrence(DateTime lastOccurrence, global::FenraVel.Models.Event.Event eventToProcess)
        {
            // Example: a frequency of 0 days, 2 hours and 30 minutes after 10:00 gives 12:30. If
            // 12:30 on that weekday is outside every active interval, the result is null rather
            // than a later valid time.
            TimeSpan totalFrequency = new TimeSpan(eventToProcess.FrequencyDays, eventToProcess.FrequencyHours, eventToProcess.FrequencyMinutes, 0);
            DateTime nextOccurrence = lastOccurrence + totalFrequency;

            if (!IsOccurrenceInActiveIntervals(eventToProcess.ActiveDayTimeIntervals, nextOccurrence))
                return null;

            return nextOccurrence;
        }

        public override DateTime? GenerateSyncWarningOccurrence(DateTime lastOccurrence)
        {
            if (!IsStatePrepared)
                throw new InvalidOperationException("State not Prepaired. Call PrepStateForProcessing first.");

            // Unlike GetNextOccurrence, this keeps stepping by the frequency until a time falls in
            // an active window. For example, 4-hour steps from 20:00 pass 00:00 and 04:00 and
            // reach 08:00 if the only window is daytime.
            TimeSpan totalFrequency = new TimeSpan(EventToProcess.FrequencyDays, EventToProcess.FrequencyHours, EventToProcess.FrequencyMinutes, 0);
            DateTime nextOccurrence = lastOccurrence + totalFrequency;

            int i = 0; //To avoid lockup in case of configuration error.
            while (!IsOccurrenceInActiveIntervals(EventToProcess.ActiveDayTimeIntervals, nextOccurrence) && i < MaxNumberOfIterationsForNextOccurrenceLookup)
            {
                nextOccurrence += totalFrequency;
                i++;
            }

            // Reaching the cap means no warning occurrence is returned.
            if (i >= MaxNumberOfIterationsForNextOccurrenceLookup)
                return null;

            return nextOccurrence;
        }

        public override bool IsOccurrenceInReminderActivePeriod(global::FenraVel.Models.Event.Reminder reminder, DateTime occurrence)
        {
            // Reminders are checked against their own active intervals, using the same rule as
            // event occurrences.
            return IsOccurrenceInActiveIntervals(reminder.ActiveDayTimeIntervals, occurrence);
        }

        public override EventReminderHistory GetEventReminderHistoryForRun()
        {
            if ((_mostRecentActivity == null) || !_mostRecentActivityIntervalStartFrom.HasValue)
                return null; //If there was no activity, then this event will never run, so no point in saving history.

            EventReminderHistory record = base.GetEventReminderHistoryForRun();

            // These two values are what IsReadyForRefreshTriggerAsync compares against on the next
            // run.
            record.BasedOnActivityId = _mostRecentActivity.Id;
            record.BasedOnActivityOccurred = _mostRecentActivityIntervalStartFrom.Value;

            return record;
        }

        private bool IsOccurrenceInActiveIntervals(IList<DayTimeInterval> activeIntervals, DateTime occurrence)
        {
            var occurrenceDayOfWeek = occurrence.DayOfWeek.ToDaysOfWeek();

            // True when an interval covers the occurrence's weekday and one of that interval's
            // time ranges contains its time of day. An empty interval list matches nothing.
            return activeIntervals.Any(i => i.DaysOfWeek.Has(occurrenceDayOfWeek) 
                                            && i.TimeRanges.Any(t => t.IsIn(occurrence.TimeOfDay)));
        }

        /// <summary>
        /// Exposes the cached state for tests; the two accessors below do the same.
        /// </summary>
        public IActivity GetMostRecentActivityForTesting()
        {
            return _mostRecentActivity;
        }

        public DateTime? GetMostRecentActivityIntervalStartFrom()
        {
            return _mostRecentActivityIntervalStartFrom;
        }

        public IActivity GetInProcessActivityForTesting()
        {
            return _inProcessActivity;
        }
    }
}
