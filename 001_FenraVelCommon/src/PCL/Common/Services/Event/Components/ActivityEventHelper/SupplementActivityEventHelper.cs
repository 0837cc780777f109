/*
 * Handles supplement reminder events, which carry supplement usages in their serialized extended
 * data. It finds the most recent supplement entry containing every supplement the event names. It
 * names notifications after those supplements, and it shows name and dose lines both as the
 * details label and in the glance. Parse failures in the lookup and message paths are reported to
 * analytics and yield null, and each message then falls back to a base-class name.
 */
using System;
using System.Linq;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DeviceNotification;
using FenraVel.Models.Event;
using FenraVel.Models.Event.ExtendedData;
using FenraVel.Models.Health;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Resx.Event;
using FenraVel.Resx.Main;
using FenraVel.Resx.Settings.MenuItems;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper
{
    using Event = FenraVel.Models.Event.Event;

    public class SupplementActivityEventHelper : DefaultActivityEventHelper
    {
        public SupplementActivityEventHelper(IContainerLocator locator, IAppDependencyHelper appDependencyHelper)
            : base(locator, appDependencyHelper, ValidMenuItems.Supplement)
        {
            // Unlike illness, supplement details are also shown in the glance.
            HasExtendedActivityDataDetailsLabel = true;
            ShowExtendedActivityDataDetailsInGlance = true;
            HasCustomMostRecentFiltering = true;
        }

        public override IActivity GetMostRecentActivity(Event eventToProcess)
        {
            try
            {
                // Any exception from deserializing or querying is caught below, so the method
                // returns null.
                SupplementExtendedEventData activityData = AppDependencyHelper.Deserialize<SupplementExtendedEventData>(eventToProcess.ExtendedActivityData);
                var supplementsToSearchFor = activityData.SupplementUsages.Select(u => u.SupplementName).ToList();
                var modelParams = new ChildActivityStoreSettings(eventToProcess.ChildId, eventToProcess.FamilyId);
                // Every supplement named in the event must appear in an entry's usages. Event {D,
                // Fe} matches an entry with {D, Fe, Zn} but not one with {D}. An empty event list
                // matches any entry.
                return Locator.Container.Resolve<IChildActivityStore<Supplement>, ChildActivityStoreSettings>(modelParams).LoadMostRecentActivityWithFilter(a => supplementsToSearchFor.All(s => a.SupplementUsages.Any(u => u.SupplementName == s)));
            }
            catch (Exception exception)
            {
                GlobalServices.Analytics.TrackError(exception, "SupplementActivityEventHelper.GetMostRecentActivity", eventToProcess?.ExtendedActivityData, true);
            }

            return null;
        }

        public override string GetActivityNameForDeviceNotificationCaption(Event eventToProcess)
        {
            // The caption is the supplement menu label, plus the custom label in parentheses when
            // present.
            return Shared_GetActivityNameForNotificationCaption(eventToProcess.CustomLabel);
        }

        public override string GetActivityNameForDeviceNotificationMessage(Event eventToProcess)
        {
            // The fallback is a non-virtual base call, so it uses the base short menu-item name or
            // custom label, not this class's supplement caption.
            return GetActivityNameForMessageFromExtendedData(eventToProcess.ExtendedActivityData) ?? base.GetActivityNameForDeviceNotificationCaption(eventToProcess);
        }

        public override string GetActivityNameForInAppNotificationCaption(EventReminderNotificationData eventData)
        {
            return Shared_GetActivityNameForNotificationCaption(eventData.CustomLabel);
        }

        public override string GetActivityNameForInAppNotificationMessage(EventReminderNotificationData eventData)
        {
            // The base in-app message calls the in-app caption virtually, so this fallback ends up
            // in this class's supplement caption.
            return GetActivityNameForMessageFromExtendedData(eventData.ExtendedActivityData) ?? base.GetActivityNameForInAppNotificationMessage(eventData);
        }

        private static string Shared_GetActivityNameForNotificationCaption(string customLabel)
        {
            string formattedItemTitle = Locale_MenuItems.Health_Supplement;
            if (string.IsNullOrWhiteSpace(customLabel))
            {
                return formattedItemTitle;
            }

            return $"{formattedItemTitle} ({customLabel})";
        }

        private string GetActivityNameForMessageFromExtendedData(string extendedData)
        {
            string result = null;
            if (!string.IsNullOrWhiteSpace(extendedData))
            {
                try
                {
                    result = AppDependencyHelper.Deserialize<SupplementExtendedEventData>(extendedData).SupplementUsages.Select(u => u.SupplementName).ToList().ListToCommaSeperatedString();
                }
                catch (Exception exception)
                {
                    // On failure result stays null, which triggers the caller's fallback.
                    GlobalServices.Analytics.TrackError(exception, "SupplementActivityEventHelper.GetActivityNameForMessageFromExtendedData", extendedData, true);
                }
            }

            return result;
        }

        public override string GetExtendedDataDetailsLabel(string extendedData)
        {
            // Blank extended data yields an empty string, not null.
            string result = String.Empty;
            if (!string.IsNullOrWhiteSpace(extendedData))
            {
                try
                {
                    SupplementExtendedEventData activityData = AppDependencyHelper.Deserialize<SupplementExtendedEventData>(extendedData);
                    // Every usage yields "name - dose", keeping the separator even when the dose
                    // is blank. For example, ("D", "") gives "D - ".
                    result = string.Join(Environment.NewLine, activityData.SupplementUsages.Select(u => $"{u.SupplementName} - {u.DosageAmountAndType}"));
                }
                catch (Exception)
                {
                    // Parse errors show a fixed literal and are not reported to analytics.
                    result = "Error loading details";
                }
            }

            return result;
        }

        public override string GetGlanceExtendedDetailsLabel()
        {
            // Returns the localized next-supplement heading for the glance view.
            return Locale_Glance.Supplement_NextSupplement;
        }
    }
}
