/*
 * Declares the reminder engine: refreshing reminder notifications, reading active events and all
 * reminders, and syncing events with the server, all asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Event.Components;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Contracts
{
    public interface IReminderEngine
    {
        Task RefreshReminderNotificationsAsync();

        Task<IList<FenraVel.Models.Event.Event>> GetActiveEventsAsnyc();

        Task<List<Reminder>> GetAllRemindersAsnyc();

        /// <summary>
        /// This method is synchronous and takes its inputs from the caller: event and reminder
        /// lists of the kind the two Get…Asnyc methods return, the last activity, an activity
        /// helper and an optional running-timer start.
        /// </summary>
        NextOccurrenceDetails GetNextOccurrenceDetails(IList<FenraVel.Models.Event.Event> events,
            IList<Reminder> reminders, ValidMenuItems validMenuItem, IActivity lastActivity,
            Guid familyId, Guid childId, IActivityEventHelper activityEventHelper, DateTime? activeTimerStartedAt);

        DateTime? GetStartOfNextActivePeriod(IList<FenraVel.Models.Event.Event> events, ValidMenuItems menuItem, Guid familyId,
            Guid childId);

        Task<bool> SyncEventsWithServer();
    }
}
