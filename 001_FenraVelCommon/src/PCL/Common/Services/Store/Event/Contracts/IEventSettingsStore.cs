/*
 * Declares stored event settings: the last successful refresh time, the nullable time hidden
 * events were last synced, the current time, and per-activity history of new-event prompts.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Store.Event.Contracts
{
    public interface IEventSettingsStore
    {
        Task<DateTime> GetLastSuccessfulRefreshAtAsync();

        Task SaveLastSuccessfulRefreshAtAsync(DateTime lastSuccessfulRefreshAt);

        DateTime GetCurrentDateTime();

        Task<DateTime?> GetHiddenEventsLastSyncedOnAsync();

        Task SaveHiddenEventsLastSyncedOnAsync(DateTime lastSyncedOn);

        Task<AddNewEventPromptHistory> GetAddNewEventPromptHistoryForActivity<T>(T activity) where T : IActivity;
        Task SaveAddNewEventPromptHistoryForActivity<T>(T activity) where T : IActivity;
    }
}
