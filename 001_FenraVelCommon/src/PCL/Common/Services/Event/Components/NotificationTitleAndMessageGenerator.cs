/*
 * Builds the localized title and body text for event reminder and sync warning notifications. An
 * activity-specific helper from IActivityEventHelperFactory supplies the activity names and can
 * replace the title or message entirely. Otherwise the text comes from Locale_EventMessages format
 * strings. These are chosen by whether the reminder fires at the event time and whether the menu
 * item's activity type is Child. IAppDependencyHelper supplies that activity type and the child's
 * name, which falls back to a default label for an unknown child.
 */
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Models.Setting;
using FenraVel.Resx.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components
{
    public class NotificationTitleAndMessageGenerator : INotificationTitleAndMessageGenerator
    {
        private readonly IAppDependencyHelper _appDependencyHelper;
        private readonly IActivityEventHelperFactory _activityEventHelperFactory;

        public NotificationTitleAndMessageGenerator(IAppDependencyHelper appDependencyHelper,
            IActivityEventHelperFactory activityEventHelperFactory)
        {
            _appDependencyHelper = appDependencyHelper;
            _activityEventHelperFactory = activityEventHelperFactory;
        }

        public NotificationTitleAndMessage GenerateNotificationTitleAndMessage(ReminderInterval interval, ReminderCustomInterval customInterval, global::FenraVel.Models.Event.Event eventToProcess)
        {
            // The helper is picked per event, so each activity type can name itself differently in
            // the caption and in the message.
            var helper = _activityEventHelperFactory.GetHelperForEvent(eventToProcess);

            // NOTIFICATION CAPTION

            string title;
            string message;
            // Fetched before the custom check; only the standard title format uses it.
            var activityName = helper.GetActivityNameForDeviceNotificationCaption(eventToProcess);
            if (helper.HasCustomDeviceNotificationCaption(eventToProcess))
            {
                title = helper.GetCustomDeviceNotificationTitle(eventToProcess);
            }
            else
            {
                if (interval == ReminderInterval.AtTimeOfEvent)
                {
                    title = string.Format(Locale_EventMessages.Reminder_PriorToEvent_NotificationTitle, activityName);
                }
                else
                {
                    title = string.Format(Locale_EventMessages.Reminder_PriorToEvent_NotificationTitle, activityName);
                }
            }

            // NOTIFICATION MESSAGE
            var activityType = _appDependencyHelper.GetActivityTypeForMenuItem(eventToProcess.MenuItem);
            // Looked up for every event, but only Child-type messages and custom messages use it.
            // An unknown child gives the default label.
            var name = _appDependencyHelper.GetChildNameFromId(eventToProcess.ChildId);
            // Localized text of the interval. It is inserted into prior-to-event messages and
            // passed to custom messages.
            var localizedReminderInterval = EnumHelpers.ReminderIntervalToString(interval, customInterval, true);
            if (helper.HasCustomDeviceNotificationMessage(eventToProcess))
            {
                message = helper.GetCustomDeviceNotificationMessage(eventToProcess, name, interval, localizedReminderInterval);
            }
            else
            {
                var activityNameForDeviceNotificationMessage = helper.GetActivityNameForDeviceNotificationMessage(eventToProcess);
                // At event time the message omits the interval; before the event, the interval
                // text is the last format argument. Child activities put the child's name first,
                // while other activity types leave it out.
                if (interval == ReminderInterval.AtTimeOfEvent)
                {
                    // Any activity type other than Child uses the user wording, including the
                    // default value returned for a menu item not in the map.
                    if (activityType == ActivityType.Child)
                    {
                        message = string.Format(Locale_EventMessages.ChildReminder_AtTimeOfEvent_NotificationMessage, name, activityNameForDeviceNotificationMessage);
                    }
                    else
                    {
                        message = string.Format(Locale_EventMessages.UserReminder_AtTimeOfEvent_NotificationMessage, activityNameForDeviceNotificationMessage);
                    }
                }
                else
                {
                    if (activityType == ActivityType.Child)
                    {
                        message = string.Format(Locale_EventMessages.ChildReminder_PriorToEvent_NotificationMessage, name, activityNameForDeviceNotificationMessage, localizedReminderInterval);
                    }
                    else
                    {
                        message = string.Format(Locale_EventMessages.UserReminder_PriorToEvent_NotificationMessage, activityNameForDeviceNotificationMessage, localizedReminderInterval);
                    }
                }
            }

            return new NotificationTitleAndMessage(title, message);
        }

        /// <summary>
        /// For sync warnings, the title uses the same format for every activity type. The child's
        /// name appears only in the Child message.
        /// </summary>
        public NotificationTitleAndMessage GenerateSyncWarningNotificationTitleAndMessage(global::FenraVel.Models.Event.Event eventToProcess)
        {
            var helper = _activityEventHelperFactory.GetHelperForEvent(eventToProcess);
            var activityName = helper.GetActivityNameForDeviceNotificationCaption(eventToProcess);
            var activtyNameForMessage = helper.GetActivityNameForDeviceNotificationMessage(eventToProcess);

            var title = string.Format(Locale_EventMessages.SyncWarning_NotificationTitle, activityName);
            string message;
            var activityType = _appDependencyHelper.GetActivityTypeForMenuItem(eventToProcess.MenuItem);
            if (activityType == ActivityType.Child)
            {
                // Holds the child's name from GetChildNameFromId.
                var family = _appDependencyHelper.GetChildNameFromId(eventToProcess.ChildId);
                message = string.Format(Locale_EventMessages.SyncWarning_Child_NotificationMessage, activtyNameForMessage, family);
            }
            else
            {
                message = string.Format(Locale_EventMessages.SyncWarning_User_NotificationMessage, activtyNameForMessage);
            }

            return new NotificationTitleAndMessage(title, message);
        }
    }
}
