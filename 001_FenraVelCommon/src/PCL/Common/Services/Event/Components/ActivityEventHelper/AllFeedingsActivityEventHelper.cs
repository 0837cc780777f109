/*
 * Handles reminder events on the combined feedings menu item. It reuses the default helper's
 * behavior but finds the most recent activity across the bottle, breast and solid-food feeding
 * stores. It names the activity with a fixed feedings display name plus any custom label. Device
 * and in-app message text reuse the caption text, so caption and message always match.
 */
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Event;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Resx.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper
{
    public class AllFeedingsActivityEventHelper : DefaultActivityEventHelper
    {
        public AllFeedingsActivityEventHelper(IContainerLocator locator, IAppDependencyHelper appDependencyHelper)
            : base(locator, appDependencyHelper, ValidMenuItems.AllFeedings)
        {
            // Marks this helper as having its own most-recent filtering, which the
            // GetMostRecentActivity override below supplies.
            HasCustomMostRecentFiltering = true;
        }

        public override IActivity GetMostRecentActivity(global::FenraVel.Models.Event.Event eventToProcess)
        {
            // One settings object, built from the event's child and family ids, scopes all three
            // store lookups to the same child.
            var settings = new ChildActivityStoreSettings(eventToProcess.ChildId, eventToProcess.FamilyId);

            // Each feeding type lives in its own store, and each store is resolved from the
            // container with the shared settings.
            var bottleStore = Locator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<FenraVel.Models.DailyActivity.BottleFeeding>, ChildActivityStoreSettings>(settings);
            var breastStore = Locator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<FenraVel.Models.DailyActivity.BreastFeeding>, ChildActivityStoreSettings>(settings);
            var solidFoodStore = Locator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<FenraVel.Models.DailyActivity.SolidFoodFeeding>, ChildActivityStoreSettings>(settings);

            var recentBottleFeeding = bottleStore.LoadMostRecentActivity();
            var recentBreastFeeding = breastStore.LoadMostRecentActivity();
            var recentSolidFoodFeeding = solidFoodStore.LoadMostRecentActivity();

            // Null results are skipped, so a store with nothing recorded takes no part in the
            // comparison.
            var allActivities = new List<IActivity>();
            if (recentBottleFeeding != null)
                allActivities.Add(recentBottleFeeding);
            if (recentBreastFeeding != null)
                allActivities.Add(recentBreastFeeding);
            if (recentSolidFoodFeeding != null)
                allActivities.Add(recentSolidFoodFeeding);

            if (allActivities.Count > 0)
                return allActivities.OrderByDescending(a => a.OccurredDate).First();

            // Reached only when none of the three stores returned a feeding.
            return null;
        }

        public override string GetActivityNameForDeviceNotificationCaption(global::FenraVel.Models.Event.Event eventToProcess)
        {
            var name = Locale_EventMessages.AllFeedings_DisplayName;

            if (string.IsNullOrWhiteSpace(eventToProcess.CustomLabel))
                return name;

            // Example: the label "Night" gives the display name followed by " (Night)". A null,
            // empty or whitespace label leaves just the display name.
            return name + " (" + eventToProcess.CustomLabel + ")";
        }

        public override string GetActivityNameForDeviceNotificationMessage(global::FenraVel.Models.Event.Event eventToProcess)
        {
            return GetActivityNameForDeviceNotificationCaption(eventToProcess);
        }

        public override string GetActivityNameForInAppNotificationCaption(global::FenraVel.Models.DeviceNotification.EventReminderNotificationData eventData)
        {
            var name = Locale_EventMessages.AllFeedings_DisplayName;

            if (string.IsNullOrWhiteSpace(eventData.CustomLabel))
                return name;

            // Same rule as the device caption, but it reads the label from the notification data
            // instead of the event.
            return name + " (" + eventData.CustomLabel + ")";
        }

        public override string GetActivityNameForInAppNotificationMessage(global::FenraVel.Models.DeviceNotification.EventReminderNotificationData eventData)
        {
            return GetActivityNameForInAppNotificationCaption(eventData);
        }
    }
}
