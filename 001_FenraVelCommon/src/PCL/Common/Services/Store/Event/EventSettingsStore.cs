/*
 * Keeps reminder-engine and hidden-event timestamps, plus a history of "add new event" prompts for
 * each activity, in the application settings store. The timestamps are read and written straight
 * through on each call and returned as completed tasks. The prompt history is loaded once into an
 * in-memory list and changed there, and the whole list is written back under a single key on every
 * save. Entries are matched by the activity's runtime type name and, for child activities, by
 * ChildId as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Store.Event
{
    public class EventSettingsStore : IEventSettingsStore
    {
        public const string ReminderEngineLastSuccessfulRefreshAtKey = "ReminderEngineLastSuccessfulRefreshAt";
        public const string HiddenEventsLastSyncedOnKey = "HiddenEventsLastSyncedOn";
        public const string AddNewEventPromptHistoryKey = "AddNewEventPromptHistory";

        private readonly IApplicationSettingsStore _applicationSettingStore;
        /// <summary>
        /// Holds the prompt history in memory. It is null until the first lookup and is never null
        /// after LoadAddNewEventPromptHistory has run.
        /// </summary>
        private List<AddNewEventPromptHistory> _historyItems;

        public EventSettingsStore(IApplicationSettingsStore applicationSettingStore)
        {
            _applicationSettingStore = applicationSettingStore;
        }

        public Task<DateTime> GetLastSuccessfulRefreshAtAsync()
        {
            return Task.FromResult(_applicationSettingStore.LoadSettings<DateTime>(ReminderEngineLastSuccessfulRefreshAtKey));
        }

        public Task SaveLastSuccessfulRefreshAtAsync(DateTime lastSuccessfulRefreshAt)
        {
            _applicationSettingStore.SaveSettings(ReminderEngineLastSuccessfulRefreshAtKey, lastSuccessfulRefreshAt);
            return Task.FromResult(true);
        }

        public DateTime GetCurrentDateTime()
        {
            // Uses local time rather than UTC, the same clock that LastPrompted is stamped with.
            return DateTime.Now;
        }

        public Task<DateTime?> GetHiddenEventsLastSyncedOnAsync()
        {
            return Task.FromResult(_applicationSettingStore.LoadSettings<DateTime?>(HiddenEventsLastSyncedOnKey));
        }

        public Task SaveHiddenEventsLastSyncedOnAsync(DateTime lastSyncedOn)
        {
            _applicationSettingStore.SaveSettings(HiddenEventsLastSyncedOnKey, lastSyncedOn);
            return Task.FromResult(true);
        }

        public Task<AddNewEventPromptHistory> GetAddNewEventPromptHistoryForActivity<T>(T activity) where T : IActivity
        {
            // Fills the cache on first use, so the count check below never sees null.
            LoadAddNewEventPromptHistory();
            if (_historyItems.Count == 0)
            {
                return Task.FromResult<AddNewEventPromptHistory>(null);
            }

            var childActivity = activity as IChildActivity;
            // Uses the runtime type's short name, not T. Two activity types with the same class
            // name in different namespaces would share entries.
            var activityTypeName = activity.GetType().Name;
            AddNewEventPromptHistory history;

            if (childActivity != null)
            {
                // A child activity needs both the type and the ChildId to match. The same type
                // with a different ChildId gives null.
                history = _historyItems.FirstOrDefault(i => i.ActivityTypeName == activityTypeName 
                                                        && i.ChildId == childActivity.ChildId);
            }
            else
            {
                // Non-child lookups ignore ChildId, so they may return the first entry of that
                // type even if it was saved for a child.
                history = _historyItems.FirstOrDefault(i => i.ActivityTypeName == activityTypeName);
            }

            return Task.FromResult(history);
        }

        public async Task SaveAddNewEventPromptHistoryForActivity<T>(T activity) where T : IActivity
        {
            // This lookup also loads the cache, so _historyItems is non-null from here on.
            var existing = await GetAddNewEventPromptHistoryForActivity(activity)
                .ConfigureAwait(false);
            if (existing != null)
            {
                // Drops the matched entry so that it is replaced instead of stored twice.
                _historyItems.Remove(h => h == existing);
            }

            var history = new AddNewEventPromptHistory
                              {
                                  ActivityTypeName = activity.GetType().Name, 
                                  LastPrompted = DateTime.Now
                              };

            var childActivity = activity as IChildActivity;
            if (childActivity != null)
            {
                history.ChildId = childActivity.ChildId;
            }

            _historyItems.Add(history);

            // Persists the entire list, not just the new entry.
            _applicationSettingStore.SaveSettings(AddNewEventPromptHistoryKey, _historyItems);
        }

        private void LoadAddNewEventPromptHistory()
        {
            if (_historyItems == null)
            {
                // Hits the settings store only while the cache is still null.
                _historyItems = _applicationSettingStore.LoadSettings<List<AddNewEventPromptHistory>>(AddNewEventPromptHistoryKey);                                       
            }

            if (_historyItems == null)
            {
                // When nothing is stored, an empty list is used so that lookups return null and
                // saves can append.
                _historyItems = new List<AddNewEventPromptHistory>();
            }
        }
    }
}
