/*
 * Handles pumping reminder events. Their most recent activity is the newest of several candidates:
 * the last saved and in-process pumping entries, plus, when the event's extended data selects
 * PumpingOrBreastFeeding, each family child's last saved and in-process breast-feeding entries.
 * Candidates are gathered into one list and the one with the latest OccurredDate wins.
 * Notification messages use a fixed localized pumping label, while captions come from the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.DeviceNotification;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Models.Event.ExtendedData;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Resx.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper
{
    using Event = FenraVel.Models.Event.Event;

    public class PumpingActivityEventHelper : DefaultActivityEventHelper
    {
        public PumpingActivityEventHelper(IContainerLocator locator, IAppDependencyHelper appDependencyHelper)
            : base(locator, appDependencyHelper, ValidMenuItems.Pumping)
        {
            // Marks the most-recent lookup as custom. The other flags keep their false defaults.
            HasCustomMostRecentFiltering = true;
        }

        public override IActivity GetMostRecentActivity(Event eventToProcess)
        {
            var activities = new List<IActivity>();
            // This is the base reflection lookup for the pumping store of this event's child or
            // family.
            var primaryActivity = base.GetMostRecentActivity(eventToProcess);
            if (primaryActivity != null)
            {
                activities.Add(primaryActivity);
            }

            // An unsaved in-process pumping entry also counts, looked up by this helper's own
            // MenuItemId.
            var primaryInProcessActivity = AppDependencyHelper.GetInProcessActivityIfExists(MenuItemId, eventToProcess.FamilyId, eventToProcess.ChildId);
            if (primaryInProcessActivity != null)
            {
                activities.Add(primaryInProcessActivity);
            }

            // With blank extended data only the pumping candidates are compared.
            if (!string.IsNullOrWhiteSpace(eventToProcess.ExtendedActivityData))
            {
                try
                {
                    var pumpData = AppDependencyHelper.Deserialize<PumpingExtendedEventData>(eventToProcess.ExtendedActivityData);
                    if (pumpData.RecurringPumpingLastActivityMethod == RecurringPumpingLastActivityMethod.PumpingOrBreastFeeding)
                    {
                        // The family comes from the current user's families by FamilyId. A missing
                        // family or null children skips all breast-feeding candidates.
                        var family = AppDependencyHelper.GetUser().Families.FirstOrDefault(f => f.FamilyId == eventToProcess.FamilyId);
                        if (family?.Children != null)
                        {
                            foreach (var child in family.Children)
                            {
                                // Settings are built from each child's own ids, so every child's
                                // breast-feeding store is queried, not only the event's child.
                                var modelParams = new ChildActivityStoreSettings(child.ChildId, child.FamilyId);
                                var breastFeedingActivity = Locator.Container.Resolve<IChildActivityStore<BreastFeeding>, ChildActivityStoreSettings>(modelParams).LoadMostRecentActivity();
                                if (breastFeedingActivity != null)
                                {
                                    activities.Add(breastFeedingActivity);
                                }

                                var breastFeedingInProcessActivity = AppDependencyHelper.GetInProcessActivityIfExists(ValidMenuItems.BreastFeeding, child.FamilyId, child.ChildId);
                                if (breastFeedingInProcessActivity != null)
                                {
                                    activities.Add(breastFeedingInProcessActivity);
                                }
                            }

                            if (primaryActivity != null)
                            {
                                activities.Add(primaryActivity);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The list is not cleared here, so candidates added before the failure still
                    // compete below.
                    GlobalServices.Analytics.TrackError(exception, "PumpingActivityEventHelper.GetMostRecentActivity", eventToProcess?.ExtendedActivityData, true);
                }
            }

            if (activities.Count > 0)
            {
                // The newest OccurredDate wins. With pumping at 09:00 and breast-feeding at 10:15,
                // the breast-feeding entry is returned. On ties the stable sort keeps the earliest
                // added.
                return activities.OrderByDescending(a => a.OccurredDate).First();
            }

            return null;
        }

        public override string GetActivityNameForDeviceNotificationMessage(Event eventToProcess)
        {
            // The message name is fixed and ignores the event's label and extended data.
            return Locale_EventMessages.Pumping_NotificationMessage_Label;
        }

        public override string GetActivityNameForInAppNotificationMessage(EventReminderNotificationData eventData)
        {
            return Locale_EventMessages.Pumping_NotificationMessage_Label;
        }
    }
}
