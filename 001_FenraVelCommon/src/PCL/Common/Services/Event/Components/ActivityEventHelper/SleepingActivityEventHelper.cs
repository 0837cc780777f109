/*
 * Supplies custom device notification text for sleeping events. The custom title and message apply
 * only to recurring events whose interval starts when an in-process sleep started. Every other
 * event gets the base class's default names.
 */
using System;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Resx.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper
{
    using Event = FenraVel.Models.Event.Event;

    public class SleepingActivityEventHelper : DefaultActivityEventHelper
    {
        public SleepingActivityEventHelper(IContainerLocator locator, IAppDependencyHelper appDependencyHelper)
            : base(locator, appDependencyHelper, ValidMenuItems.Sleeping)
        {
        }

        /// <summary>
        /// Caption and message share one condition, so both are custom or neither is.
        /// </summary>
        public override bool HasCustomDeviceNotificationCaption(Event eventToProcess)
        {
            return HasCustomDeviceNotificationDetails(eventToProcess);
        }

        public override bool HasCustomDeviceNotificationMessage(Event eventToProcess)
        {
            return HasCustomDeviceNotificationDetails(eventToProcess);
        }

        public override string GetCustomDeviceNotificationTitle(Event eventToProcess)
        {
            // The title is the same for every qualifying event.
            return Locale_EventMessages.CustomNotification_Sleeping_Recurring_InProcessStartedAt_Title;
        }

        public override string GetCustomDeviceNotificationMessage(Event eventToProcess, string childName, ReminderInterval interval, string intervalAsString)
        {
            // The at-event message formats only the child name. The other intervals also pass
            // intervalAsString as the second format argument.
            if (interval == ReminderInterval.AtTimeOfEvent)
            {
                return string.Format(Locale_EventMessages.CustomNotification_Sleeping_Recurring_InProcessStartedAt_AtTimeOfEvent_Message, childName);
            }
            return string.Format(Locale_EventMessages.CustomNotification_Sleeping_Recurring_InProcessStartedAt_PriorToEvent_Message, childName, intervalAsString);
        }

        private static bool HasCustomDeviceNotificationDetails(Event eventToProcess)
        {
            // Non-recurring events, and recurring events with any other start method, return
            // false.
            if (eventToProcess.Type == EventType.Recurring && eventToProcess.RecurringEventIntervalStartMethod == IntervalStartMethod.InProcessStartedAt)
            {
                return true;
            }

            return false;
        }
    }
}
