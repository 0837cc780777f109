/*
 * Handles illness reminder events, which carry medication usages in their serialized extended
 * data. It finds the most recent illness entry that includes every medication the event names. It
 * names notifications after those medications, and it lists medication and dose lines for the
 * details label. Deserialization failures in the lookup and message paths are reported to
 * analytics and yield null, so callers fall back to a fixed localized label.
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
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Models.Event.ExtendedData;
using FenraVel.Models.Health;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Resx.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper
{
    using Event = FenraVel.Models.Event.Event;

    public class IllnessActivityEventHelper : DefaultActivityEventHelper
    {
        public IllnessActivityEventHelper(IContainerLocator locator, IAppDependencyHelper appDependencyHelper)
            : base(locator, appDependencyHelper, ValidMenuItems.Illness)
        {
            // This helper supplies a details label and filters the most-recent lookup. It does not
            // show details in the glance.
            HasExtendedActivityDataDetailsLabel = true;
            HasCustomMostRecentFiltering = true;
        }

        public override IActivity GetMostRecentActivity(Event eventToProcess)
        {
            try
            {
                // Any exception from deserializing or querying is caught below, so the method
                // returns null instead of throwing.
                IllnessExtendedEventData activityData = AppDependencyHelper.Deserialize<IllnessExtendedEventData>(eventToProcess.ExtendedActivityData);
                var medicationToSearchFor = activityData.MedicationUsages.Select(u => u.Medication).ToList();
                var modelParams = new ChildActivityStoreSettings(eventToProcess.ChildId, eventToProcess.FamilyId);
                // An entry qualifies only if every medication named in the event appears in its
                // usages. Event {A, B} matches an entry with {A, B, C} but not one with {A}. An
                // empty event list matches any entry.
                return Locator.Container.Resolve<IChildActivityStore<Illness>, ChildActivityStoreSettings>(modelParams).LoadMostRecentActivityWithFilter(a => medicationToSearchFor.All(s => a.MedicationUsages.Any(u => u.Medication == s)));
            }
            catch (Exception exception)
            {
                // The null-conditional keeps the error report itself from throwing when the event
                // is null.
                GlobalServices.Analytics.TrackError(exception, "IllnessActivityEventHelper.GetMostRecentActivity", eventToProcess?.ExtendedActivityData, true);
            }

            return null;
        }

        public override string GetActivityNameForDeviceNotificationCaption(Event eventToProcess)
        {
            // The caption uses the illness medication label instead of the menu-item name, with
            // the custom label appended in parentheses when present.
            return Shared_GetActivityNameForNotificationCaption(eventToProcess.CustomLabel);
        }

        public override string GetActivityNameForDeviceNotificationMessage(Event eventToProcess)
        {
            // The message is the medication names, or the generic label when extended data is
            // blank or fails to parse.
            return GetActivityNameForMessageFromExtendedData(eventToProcess.ExtendedActivityData) ?? Locale_EventMessages.IllnessMedication_NotificationMessage_Label;
        }

        public override string GetActivityNameForInAppNotificationCaption(EventReminderNotificationData eventData)
        {
            return Shared_GetActivityNameForNotificationCaption(eventData.CustomLabel);
        }

        public override string GetActivityNameForInAppNotificationMessage(EventReminderNotificationData eventData)
        {
            return GetActivityNameForMessageFromExtendedData(eventData.ExtendedActivityData) ?? Locale_EventMessages.IllnessMedication_NotificationMessage_Label;
        }

        private static string Shared_GetActivityNameForNotificationCaption(string customLabel)
        {
            string formattedItemTitle = Locale_EventMessages.IllnessMedication_NotificationMessage_Label;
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
                    // Medication names are joined in usage order through
                    // ListToCommaSeperatedString.
                    result = AppDependencyHelper.Deserialize<IllnessExtendedEventData>(extendedData).MedicationUsages.Select(u => u.Medication).ToList().ListToCommaSeperatedString();
                }
                catch (Exception exception)
                {
                    // On failure result stays null, so the caller's ?? fallback supplies the
                    // label.
                    GlobalServices.Analytics.TrackError(exception, "IllnessActivityEventHelper.GetActivityNameForMessageFromExtendedData", extendedData, true);
                }
            }

            return result;
        }

        public override string GetExtendedDataDetailsLabel(string extendedData)
        {
            // Blank extended data yields null here.
            string result = null;
            if (!string.IsNullOrWhiteSpace(extendedData))
            {
                try
                {
                    IllnessExtendedEventData activityData = AppDependencyHelper.Deserialize<IllnessExtendedEventData>(extendedData);
                    // There is one line per usage: "medication - dose" when a dose is given,
                    // otherwise just the medication. For example, usages (M1, "5 ml") and (M2, "")
                    // give "M1 - 5 ml" and "M2" on separate lines.
                    result = string.Join(Environment.NewLine, activityData.MedicationUsages.Select(u => (!string.IsNullOrWhiteSpace(u.DosageAmountAndType) ? $"{u.Medication} - {u.DosageAmountAndType}" : u.Medication)));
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
            return string.Empty;
        }
    }
}
