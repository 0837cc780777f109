/*
 * Rebuilds local reminder notifications for stored events, and computes the next reminder
 * occurrence and the start of the next active period for display.
 * RefreshReminderNotificationsAsync checks demo mode and notification permission, then hands
 * InternalRefreshReminderNotificationsAsync to a shared runner and the long-running task service.
 * That refresh walks every stored event, gets a strategy for the event's type from the injected
 * factory map, resets and recreates notifications where the event, its reminder or the strategy
 * calls for it, and stores history entries. The refresh timestamp is kept both in memory and in
 * the settings store, and it moves forward only after a run with no errors. SyncEventsWithServer
 * pulls and then pushes events through a sync engine that is created lazily, and it removes events
 * the server reports as hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Components;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.LongRunningTask;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Common;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Setting;
using FenraVel.Common.PCL.Contracts.Services.Notification;

namespace FenraVel.Common.PCL.Common.Services.Event
{
    using Event = FenraVel.Models.Event.Event;
    using Reminder = FenraVel.Models.Event.Reminder;

    public class ReminderEngine: IReminderEngine
    {
        //The number of days to find the next active period.
        //After this number of days, no additional search is conducted.
        public const int MaxDaysToSearchForNextActivePeriod = 14;

        /// <summary>
        /// Created once in the constructor, so every call to RefreshReminderNotificationsAsync goes
        /// through the same runner instance.
        /// </summary>
        private readonly ThrottledRefreshTaskRunner _throttleRefreshTaskRunner;
        private readonly INotificationGenerator _notificationGenerator;
        private readonly IEventSettingsStore _eventSettingsStore;
        private readonly IEventStore _eventStore;
        private readonly IReminderStore _reminderStore;
        private readonly IEventReminderHistoryStore _reminderHistoryStore;
        private readonly ILongRunningTaskService _longRunningTaskService;
        /// <summary>
        /// Maps each event type to a factory for its strategy. GetNextOccurrenceDetails skips types
        /// that have no entry, but InternalRefreshReminderNotificationsAsync uses the indexer, so
        /// every stored event's type must have an entry there.
        /// </summary>
        private readonly Dictionary<EventType, Func<IReminderStrategy>> _reminderStrategies;
        private readonly Func<ISyncEngine> _syncEngineFunc;
        private readonly IDevicePermissionService _devicePermissionService;
        private readonly IAppDependencyHelper _dependencyHelper;
        private readonly IDeviceNotificationService _deviceNotificationService;
        /// <summary>
        /// Filled lazily by VerifySyncEngineExists and cached once the factory returns a non-null
        /// engine.
        /// </summary>
        private ISyncEngine _syncEngine;
        /// <summary>
        /// default(DateTime) means the value is not loaded yet; it is read from the settings store
        /// on the first internal refresh and replaced after each refresh that has no errors.
        /// </summary>
        private DateTime _lastSuccessfulRefreshAt;
        private readonly IAnalytics _analytics;
        public ReminderEngine(INotificationGenerator notificationGenerator, IEventSettingsStore eventSettingsStore, IEventStore eventStore, IReminderStore reminderStore, IEventReminderHistoryStore reminderHistoryStore, ILongRunningTaskService longRunningTaskService, Dictionary<EventType, Func<IReminderStrategy>> reminderStrategies, Func<ISyncEngine> syncEngineFunc, IDevicePermissionService devicePermissionService, IAppDependencyHelper dependencyHelper, IDeviceNotificationService deviceNotificationService, IAnalytics analytics)
        {
            _throttleRefreshTaskRunner = new ThrottledRefreshTaskRunner(1);
            _notificationGenerator = notificationGenerator;
            _eventSettingsStore = eventSettingsStore;
            _eventStore = eventStore;
            _reminderHistoryStore = reminderHistoryStore;
            _reminderStore = reminderStore;
            _longRunningTaskService = longRunningTaskService;
            _reminderStrategies = reminderStrategies;
            _syncEngineFunc = syncEngineFunc;
            _devicePermissionService = devicePermissionService;
            _dependencyHelper = dependencyHelper;
            _deviceNotificationService = deviceNotificationService;
            _analytics = analytics;
        }

        public Task RefreshReminderNotificationsAsync()
        {
            // In the demo version nothing is scheduled, and the method returns an already
            // completed task without checking permissions.
            if (_dependencyHelper.IsDemoVersion())
            {
                return Task.FromResult(true);
            }

            return Task.Run(async () =>
            {
                // If notification scheduling is not enabled, the refresh is skipped silently; the
                // returned task still completes normally.
                if (!await _devicePermissionService.IsSchedulingOfNotificationsEnabled(true).ConfigureAwait(false))
                {
                    return;
                }

                // InternalRefreshReminderNotificationsAsync is only called inside the lambda, so
                // the refresh starts when the runner runs the lambda, not when this line is
                // reached.
                await _throttleRefreshTaskRunner.RunAsync(() => _longRunningTaskService.Run(InternalRefreshReminderNotificationsAsync()))
                                                .ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Returns the occurrence closest to now, measured as an absolute distance in seconds, so a
        /// past occurrence can beat a later one. For example, with now at 10:00 and candidates at
        /// 09:50 and 10:30, the distances are 600 and 1800, so 09:50 wins. On a tie the event seen
        /// first is kept, because the comparison is strict. Returns null when no event yields an
        /// occurrence.
        /// </summary>
        public NextOccurrenceDetails GetNextOccurrenceDetails(IList<Event> events, IList<Reminder> reminders, ValidMenuItems validMenuItem, IActivity lastActivity, Guid familyId, Guid childId, IActivityEventHelper activityEventHelper, DateTime? activeTimerStartedAt)
        {
            NextOccurrenceDetails finalNextOccurrence = null;
            var menuItem = _dependencyHelper.GetMenuItemForValidMenuItem(validMenuItem);
            // A family-type menu item accepts every event for the menu item; a child-type item
            // accepts events whose family id or child id matches.
            foreach (var ev in (events.Where(e => e.MenuItem == validMenuItem && (menuItem.ActivityType == ActivityType.Family
                                                                                  || (menuItem.ActivityType == ActivityType.Child && e.FamilyId == familyId)
                                                                                  || (menuItem.ActivityType == ActivityType.Child && e.ChildId == childId)))))
            {
                Func<IReminderStrategy> getReminderStrategy;

                if (_reminderStrategies.TryGetValue(ev.Type, out getReminderStrategy))
                {
                    DateTime intervalStart;
                    // While a timer is running, the interval is measured from when the timer
                    // started, so recurring events that count from the activity's end do not
                    // apply. Without a timer, recurring events that count from the in-process
                    // start are excluded instead.
                    if (activeTimerStartedAt.HasValue)
                    {
                        //Don't include countFromNow reminders
                        if (ev.Type == EventType.Recurring && ev.RecurringEventIntervalStartMethod == IntervalStartMethod.ActivityEndedAt)
                        {
                            continue;
                        }
                        intervalStart = activeTimerStartedAt.Value;
                    }
                    else
                    {
                        //Don't inlcude countFromCompletion count reminders
                        if (ev.Type == EventType.Recurring && ev.RecurringEventIntervalStartMethod == IntervalStartMethod.InProcessStartedAt)
                        {
                            continue;
                        }
                        // Without a running timer, the helper derives the interval start from the
                        // event and the last activity, which may be null.
                        intervalStart = activityEventHelper.GetIntervalStartFromActivity(ev, lastActivity);
                    }
                    var thisEventNextOccurrence = getReminderStrategy().GetNextOccurrenceForReporting(intervalStart, ev);
                    if (thisEventNextOccurrence != null)
                    {
                        if (finalNextOccurrence != null)
                        {
                            var currentNextOccurrenceVariance = Math.Abs((thisEventNextOccurrence - DateTime.Now)?.TotalSeconds ?? Double.MaxValue);
                            var previousNextOccurrenceVariance = Math.Abs((finalNextOccurrence.NextOccurrence - DateTime.Now).TotalSeconds);
                            if (currentNextOccurrenceVariance < previousNextOccurrenceVariance)
                            {
                                finalNextOccurrence = new NextOccurrenceDetails(ev, null, thisEventNextOccurrence.Value);
                            }
                        }
                        else
                        {
                            finalNextOccurrence = new NextOccurrenceDetails(ev, null, thisEventNextOccurrence.Value);
                        }
                    }
                }
            }

            if (finalNextOccurrence != null && reminders != null && reminders.Count > 0)
            {
                // Takes the first reminder that belongs to the winning event, or null if none
                // matches; the reminder is attached only when a non-empty reminder list was passed
                // in.
                finalNextOccurrence.Reminder = reminders.FirstOrDefault(r => r.EventId == finalNextOccurrence.Event.Id);
            }

            return finalNextOccurrence;
        }

        /// <summary>
        /// Considers only recurring events for this menu item and returns the earliest candidate
        /// period start strictly after now, or null when no candidates exist. The search covers a
        /// bounded window of days from today, set by MaxDaysToSearchForNextActivePeriod.
        /// </summary>
        public DateTime? GetStartOfNextActivePeriod(IList<Event> events, ValidMenuItems menuItem, Guid familyId, Guid childId)
        {
            var now = DateTime.Now;
            var today = now.Date;
            var detailedMenuItem = _dependencyHelper.GetMenuItemForValidMenuItem(menuItem);

            var startDateTimes = new List<DateTime>();
            var eventsToCheck = events.Where(e => e.MenuItem == menuItem && e.Type == EventType.Recurring && (detailedMenuItem.ActivityType == ActivityType.Family
                                                                                                              || (detailedMenuItem.ActivityType == ActivityType.Child && e.FamilyId == familyId)
                                                                                                              || (detailedMenuItem.ActivityType == ActivityType.Child && e.ChildId == childId)));

            foreach (var ev in eventsToCheck)
            {
                var startOfDatesPeriod = now.TimeOfDay;
                var startOfDatesPeriodDate = now;
                var changeover = new TimeSpan(0);

                // First phase: it follows the active period that contains now across midnight. On
                // each day it takes the latest end among the ranges that contain the current
                // position. If that range ends at 24:00, the position moves to 00:00 of the next
                // day; otherwise the walk stops. Example: now is Monday 20:00, with a Monday range
                // of 18:00–24:00 and a Tuesday range of 00:00–06:00. Day 0 ends at 24:00, so
                // startOfDatesPeriodDate becomes Tuesday 00:00 and changeover becomes 24h. Day 1's
                // range ends at 06:00, so the loop breaks.
                for (var d = 0; d < MaxDaysToSearchForNextActivePeriod; d++)
                {
                    var startOfNextActivePeriod = ev.ActiveDayTimeIntervals.Where(i =>
                                                            i.DaysOfWeek.HasFlag(today.AddDays(d).DayOfWeek.ToDaysOfWeek()))
                                                        .SelectMany(i => i.TimeRanges)
                                                        .Where(t => t.Start <= startOfDatesPeriod && t.End >= startOfDatesPeriod)
                                                        .DefaultIfEmpty()
                                                        .Max(t => t?.End);
                    
                    // The loop stops when no range contains the position or the range ends before
                    // midnight. In that case startOfDatesPeriodDate keeps its last value, which is
                    // now if day 0 already stops.
                    if (startOfNextActivePeriod == null || (startOfNextActivePeriod < new TimeSpan(1, 0, 0, 0)))
                    {
                        break;
                    }

                    startOfDatesPeriodDate = today.AddDays(d) + startOfNextActivePeriod.Value;
                    changeover = startOfNextActivePeriod.Value;
                    startOfDatesPeriod = new TimeSpan(0);
                }

                foreach (var interval in ev.ActiveDayTimeIntervals)
                {
                    // Second phase: it checks 15 dates (from 0 to the maximum, inclusive) and
                    // collects the start of each range on matching weekdays, from the date found
                    // in the first phase onward.
                    for (int d = 0; d <= MaxDaysToSearchForNextActivePeriod; d++)
                    {
                        var targetDate = today.AddDays(d);
                        if (targetDate.Date >= startOfDatesPeriodDate.Date && interval.DaysOfWeek.HasFlag(targetDate.DayOfWeek.ToDaysOfWeek()))
                        {
                            foreach (var t in interval.TimeRanges)
                            {
                                // Two kinds of range are skipped. On today, ranges that end before
                                // the period position are left out. On tomorrow, when the period
                                // ran to midnight, ranges starting at 00:00 are left out because
                                // they continue the current period. In the example, Tuesday's
                                // 00:00 range is skipped and the next start, such as Tuesday
                                // 18:00, is used.
                                if (!(targetDate == today && startOfDatesPeriodDate.TimeOfDay > t.End) &&
                                    !(targetDate == today.AddDays(1) && changeover == new TimeSpan(1, 0, 0, 0) &&
                                      t.Start == new TimeSpan(0)))
                                {
                                    startDateTimes.Add(targetDate.Date + t.Start);
                                }
                            }
                        }
                    }
                }
            }

            if (startDateTimes.Any())
            {
                // Candidates at or before now are dropped here; for example, the start of the
                // range that contains now is added above but falls out at this point.
                return startDateTimes.Where(t => t > now).Min();
            }

            return null;
        }

        public async Task InternalRefreshReminderNotificationsAsync()
        {
            // The stored timestamp is read only once for each engine instance; later runs use the
            // cached value.
            if (_lastSuccessfulRefreshAt == default(DateTime))
            {
                _lastSuccessfulRefreshAt = await _eventSettingsStore.GetLastSuccessfulRefreshAtAsync().ConfigureAwait(false);
            }

            var events = await _eventStore.GetAllEventsAsync().ConfigureAwait(false);
            // Taken before any event is processed. An event changed after this moment still
            // compares as updated on the next run.
            var startedProcessingAt = _eventSettingsStore.GetCurrentDateTime();
            var errorOccurredWhileProcessing = false;

            foreach (var eventToProcess in events)
            {
                // The strategy is cleared and then prepared for this event before any question is
                // asked of it, so no state carries over from the previous event.
                var strategy = _reminderStrategies[eventToProcess.Type]();
                strategy.ClearState();
                await strategy.PrepStateForProcessingAsync(eventToProcess).ConfigureAwait(false);
                var reminder = await _reminderStore.GetReminderByEventIdAsync(eventToProcess.Id).ConfigureAwait(false);
                var eventHasBeenUpdated = eventToProcess.LastUpdatedOn >= _lastSuccessfulRefreshAt;
                var refreshNotifications = eventHasBeenUpdated;

                if (reminder != null)
                {
                    var reminderHasBeenUpdated = reminder.LastUpdatedOn >= _lastSuccessfulRefreshAt;
                    var strategyPrefersRefresh = await strategy.IsReadyForRefreshTriggerAsync().ConfigureAwait(false);

                    // An event with no reminder refreshes only when the event itself changed. With
                    // a reminder, a changed reminder or a strategy that asks for a refresh also
                    // triggers it.
                    if (!refreshNotifications)
                    {
                        refreshNotifications = reminderHasBeenUpdated || strategyPrefersRefresh;
                    }
                }

                // eventHasBeenUpdated already implies refreshNotifications. Resetting also happens
                // for inactive events and reminders, and for events without a reminder, which
                // clears their earlier notifications.
                if (eventHasBeenUpdated || refreshNotifications)
                {
                    try
                    {
                        await _notificationGenerator.ResetAsync(eventToProcess.Id).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        _analytics.TrackError(ex, "Method", "RefreshNotifications-ResetAsync", true);
                        errorOccurredWhileProcessing = true;
                        // If the reset fails, no new notifications are created for this event, and
                        // the run is marked as failed.
                        continue;
                    }
                }

                // New notifications are created only when both the event and its reminder are
                // active. A history entry is saved only when the strategy produced one for this
                // run.
                if (reminder != null && eventToProcess.IsActive && reminder.IsActive && refreshNotifications)
                {
                    try
                    {
                        _notificationGenerator.CreateNotifications(eventToProcess, reminder, strategy);
                        var historyEnty = strategy.GetEventReminderHistoryForRun();
                        if (historyEnty != null)
                        {
                            await _reminderHistoryStore.SaveAsync(historyEnty).ConfigureAwait(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        _analytics.TrackError(ex, "Method", "RefreshNotifications-CreateNotifications", true);
                        errorOccurredWhileProcessing = true;
                    }
                }
            }

            // After any failure the old timestamp is kept, so the next run looks at every event
            // changed since the last clean run again, including the ones that failed.
            if (!errorOccurredWhileProcessing)
            {
                await _eventSettingsStore.SaveLastSuccessfulRefreshAtAsync(startedProcessingAt).ConfigureAwait(false);
                _lastSuccessfulRefreshAt = startedProcessingAt;
            }
        }

        public async Task<IList<Event>> GetActiveEventsAsnyc()
        {
            var events = await _eventStore.GetAllEventsAsync().ConfigureAwait(false);
            // Only active events are returned; inactive events stay in the store.
            return events.Where(e => e.IsActive).ToList();
        }

        public async Task<List<Reminder>> GetAllRemindersAsnyc()
        {
            var reminders = await _reminderStore.LoadAllAsync().ConfigureAwait(false);
            // Rx ToEnumerable turns the store's observable result into a list and blocks until
            // that sequence completes.
            return reminders.ToEnumerable().ToList();
        }

        /// <summary>
        /// Returns true when the server reported hidden events, changed entities or deleted ids;
        /// returns false in the demo version, when no sync engine is available, or when nothing
        /// changed. Server changes are pulled before local changes are pushed.
        /// </summary>
        public async Task<bool> SyncEventsWithServer()
        {
            if (_dependencyHelper.IsDemoVersion())
            {
                return false;
            }

            if (!VerifySyncEngineExists())
            {
                return false;
            }

            var response = await _syncEngine.GetAndProcessGlobalEntitiesFromServer<Event>(_eventStore).ConfigureAwait(false);
            await _syncEngine.SendEntitiesToCloudAsync(_eventStore).ConfigureAwait(false);

            if (response?.DeletedIds != null && response.DeletedIds.Any())
            {
                foreach (var deletedId in response.DeletedIds)
                {
                    // The device notification service is told about each event the server deleted.
                    _deviceNotificationService.EventReminderDeleted(deletedId);
                }
            }

            var hiddenEventsLastSyncedOn = await _eventSettingsStore.GetHiddenEventsLastSyncedOnAsync().ConfigureAwait(false);
            var hiddenEventsResponse = await _syncEngine.GetHiddenEventIdsFromServer(hiddenEventsLastSyncedOn).ConfigureAwait(false);

            if (hiddenEventsResponse?.Entities != null && hiddenEventsResponse.Entities.Any())
            {
                foreach (var hiddenEvent in hiddenEventsResponse.Entities)
                {
                    var hiddenEventId = hiddenEvent.Id;
                    // For each hidden event, its notifications are reset first, then the event and
                    // its sync records are deleted, and then the device service is told.
                    await _notificationGenerator.ResetAsync(hiddenEventId).ConfigureAwait(false);
                    await _eventStore.DeleteAsync(hiddenEventId, true).ConfigureAwait(false);
                    await _eventStore.DeleteSyncRecordsByIdAsync(hiddenEventId).ConfigureAwait(false);
                    _deviceNotificationService.EventReminderDeleted(hiddenEventId);
                }
                // The hidden-events sync time is saved only when hidden events were returned, so
                // an empty response leaves the earlier checkpoint in place.
                await _eventSettingsStore.SaveHiddenEventsLastSyncedOnAsync(hiddenEventsResponse.LastSyncedOn).ConfigureAwait(false);
            }


            return (hiddenEventsResponse?.Entities != null && hiddenEventsResponse.Entities.Any()) ||
                   (response?.Entities != null && response.Entities.Any()) ||
                   (response?.DeletedIds != null && response.DeletedIds.Any());
        }

        /// <summary>
        /// A null result from the factory is not cached, so the next call asks the factory again.
        /// </summary>
        private bool VerifySyncEngineExists()
        {
            if (_syncEngine != null)
            {
                return true;
            }

            _syncEngine = _syncEngineFunc();

            return _syncEngine != null;
        }
    }
}
