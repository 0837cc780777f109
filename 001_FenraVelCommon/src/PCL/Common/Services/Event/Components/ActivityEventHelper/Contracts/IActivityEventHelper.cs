/*
 * Declares the per-activity behaviour that IReminderEngine.GetNextOccurrenceDetails receives. That
 * covers finding an event's in-process or most recent activity, naming the activity and supplying
 * optional custom captions or messages for device and in-app notifications, deriving an interval
 * start from an activity, and labelling extended activity data.
 */
using System;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DeviceNotification;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts
{
    public interface IActivityEventHelper
    {
        bool HasCustomMostRecentFiltering { get; }
        
        IActivity GetInProcessActivityIfExists(FenraVel.Models.Event.Event eventToProcess);

        IActivity GetMostRecentActivity(FenraVel.Models.Event.Event eventToProcess);

        string GetActivityNameForDeviceNotificationCaption(FenraVel.Models.Event.Event eventToProcess);

        string GetActivityNameForDeviceNotificationMessage(FenraVel.Models.Event.Event eventToProcess);

        string GetActivityNameForInAppNotificationCaption(EventReminderNotificationData eventData);

        string GetActivityNameForInAppNotificationMessage(EventReminderNotificationData eventData);

        DateTime GetIntervalStartFromActivity(FenraVel.Models.Event.Event eventToProcess, IActivity activity);

        /// <summary>
        /// These caption and message checks take the same event that the custom title and message
        /// getters below take.
        /// </summary>
        bool HasCustomDeviceNotificationCaption(FenraVel.Models.Event.Event eventToProcess);

        bool HasCustomDeviceNotificationMessage(FenraVel.Models.Event.Event eventToProcess);
        
        string GetCustomDeviceNotificationTitle(FenraVel.Models.Event.Event eventToProcess);

        /// <summary>
        /// Besides the event, this receives the child's name and the reminder interval, both as a
        /// value and as preformatted text.
        /// </summary>
        string GetCustomDeviceNotificationMessage(FenraVel.Models.Event.Event eventToProcess, string childName,
            ReminderInterval interval, string intervalAsString);

        ValidMenuItems MenuItemId { get; }
        bool HasExtendedActivityDataDetailsLabel { get; }
        bool ShowExtendedActivityDataDetailsInGlance { get; }
        string GetExtendedDataDetailsLabel(string extendedData);
        string GetGlanceExtendedDetailsLabel();
    }
}
