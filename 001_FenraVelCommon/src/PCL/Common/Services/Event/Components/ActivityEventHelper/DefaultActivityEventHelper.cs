/*
 * Serves reminder events tied to one menu item. It finds the most recent logged activity for the
 * event by resolving the matching child, family or user activity store at runtime. It builds the
 * activity names used in device and in-app notification captions and messages, and picks the time
 * a recurring interval starts from. Every notification and label member is virtual, so subclasses
 * override the pieces they need and set the capability flags in their constructors. The menu-item
 * table is built once from appDependencyHelper and read by GetMostRecentActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.DeviceNotification;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.DataStore;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper
{
    using Event = FenraVel.Models.Event.Event;

    public class DefaultActivityEventHelper : IActivityEventHelper
    {
        /// <summary>
        /// Menu items keyed by MenuItemId, used to learn each event's activity kind and model type.
        /// </summary>
        private readonly Dictionary<ValidMenuItems, MenuItem> _menuItems;

        protected readonly IContainerLocator Locator;
        protected readonly IAppDependencyHelper AppDependencyHelper;

        /// <summary>
        /// Identifies the menu item this helper serves. The three flags below stay false unless a
        /// subclass constructor sets them.
        /// </summary>
        public ValidMenuItems MenuItemId { get; }
        public bool HasExtendedActivityDataDetailsLabel { get; protected set; }
        public bool ShowExtendedActivityDataDetailsInGlance { get; protected set; }
        public bool HasCustomMostRecentFiltering { get; protected set; }

        public DefaultActivityEventHelper(IContainerLocator locator, IAppDependencyHelper appDependencyHelper, ValidMenuItems menuItemId)
        {
            MenuItemId = menuItemId;
            // Duplicate MenuItemId values make ToDictionary throw, so construction fails.
            this._menuItems = appDependencyHelper.GetAllMenuItems().ToDictionary(m => m.MenuItemId, m => m);
            this.Locator = locator;
            this.AppDependencyHelper = appDependencyHelper;
        }

        public IActivity GetInProcessActivityIfExists(Event eventToProcess)
        {
            return AppDependencyHelper.GetInProcessActivityIfExists(eventToProcess.MenuItem, eventToProcess.FamilyId, eventToProcess.ChildId);
        }

        public virtual IActivity GetMostRecentActivity(Event eventToProcess)
        {
            IActivity mostRecentActivity = null;
            // An event whose menu item was not in the list at construction throws
            // KeyNotFoundException here.
            var menuItem = _menuItems[eventToProcess.MenuItem];
            // The three kind checks are separate ifs. For any ActivityType other than Child,
            // Family or User the result stays null.
            if (menuItem.ActivityType == ActivityType.Child)
            {
                // The activity model type is known only at runtime, so the closed store interface,
                // such as IChildActivityStore<TypeOfActivity>, is built by reflection.
                var childActivityStoreInterfaceType = typeof(IChildActivityStore<>).MakeGenericType(menuItem.TypeOfActivity);
                var modelParams = new ChildActivityStoreSettings(eventToProcess.ChildId, eventToProcess.FamilyId);
                // The delegate exists only to reach the generic definition of Resolve<,>. That
                // definition is closed over the store interface and ChildActivityStoreSettings,
                // then invoked with the settings as its one argument.
                object childActivityStoreInstance = new Func<object, object>(Locator.Container.Resolve<object, object>).GetMethodInfo().GetGenericMethodDefinition().MakeGenericMethod(childActivityStoreInterfaceType, typeof(ChildActivityStoreSettings)).Invoke(Locator.Container, new object[] { modelParams });
                // LoadMostRecentActivity is found by name with an empty parameter list on the
                // concrete store type. A null return stays null after the cast.
                mostRecentActivity = (IActivity)childActivityStoreInstance.GetType().GetRuntimeMethod("LoadMostRecentActivity", new Type[0]).Invoke(childActivityStoreInstance, null);
            }

            if (menuItem.ActivityType == ActivityType.Family)
            {
                var familyActivityStoreInterfaceType = typeof(IFamilyActivityStore<>).MakeGenericType(menuItem.TypeOfActivity);
                // Family stores are resolved with the event's FamilyId Guid as their only
                // parameter.
                object familyActivityStoreInstance = new Func<object, object>(Locator.Container.Resolve<object, object>).GetMethodInfo().GetGenericMethodDefinition().MakeGenericMethod(familyActivityStoreInterfaceType, typeof(Guid)).Invoke(Locator.Container, new object[] { eventToProcess.FamilyId });
                mostRecentActivity = (IActivity)familyActivityStoreInstance.GetType().GetRuntimeMethod("LoadMostRecentActivity", new Type[0]).Invoke(familyActivityStoreInstance, null);
            }

            if (menuItem.ActivityType == ActivityType.User)
            {
                var familyActivityStoreInterfaceType = typeof(IUserActivityStore<>).MakeGenericType(menuItem.TypeOfActivity);
                // User stores take no parameter, so the single-type-argument Resolve overload is
                // closed and invoked with no arguments.
                object familyActivityStoreInstance = new Func<object>(Locator.Container.Resolve<object>).GetMethodInfo().GetGenericMethodDefinition().MakeGenericMethod(familyActivityStoreInterfaceType).Invoke(Locator.Container, null);
                mostRecentActivity = (IActivity)familyActivityStoreInstance.GetType().GetRuntimeMethod("LoadMostRecentActivity", new Type[0]).Invoke(familyActivityStoreInstance, null);
            }

            return mostRecentActivity;
        }

        public virtual string GetActivityNameForDeviceNotificationCaption(Event eventToProcess)
        {
            // For custom activities the caption is only the custom label, which may be null or
            // empty.
            if (eventToProcess.MenuItem == ValidMenuItems.CustomActivity)
            {
                return eventToProcess.CustomLabel;
            }

            // With a short title T, the label "evening" gives "T (evening)", while a null or
            // whitespace label gives plain "T".
            string formattedItemTitle = eventToProcess.MenuItem.ValidMenuItemToShortString();
            if (string.IsNullOrWhiteSpace(eventToProcess.CustomLabel))
            {
                return formattedItemTitle;
            }

            return $"{formattedItemTitle} ({eventToProcess.CustomLabel})";
        }

        /// <summary>
        /// Calls the caption virtually, so a subclass that overrides only the caption changes the
        /// message too.
        /// </summary>
        public virtual string GetActivityNameForDeviceNotificationMessage(Event eventToProcess)
        {
            return GetActivityNameForDeviceNotificationCaption(eventToProcess);
        }

        public virtual string GetActivityNameForInAppNotificationCaption(EventReminderNotificationData eventData)
        {
            if (eventData.MenuItem == ValidMenuItems.CustomActivity)
            {
                return eventData.CustomLabel;
            }

            // In-app captions use ValidMenuItemsToString, where device captions use
            // ValidMenuItemToShortString.
            string formattedItemTitle = eventData.MenuItem.ValidMenuItemsToString();
            if (string.IsNullOrWhiteSpace(eventData.CustomLabel))
            {
                return formattedItemTitle;
            }

            return $"{formattedItemTitle} ({eventData.CustomLabel})";
        }

        /// <summary>
        /// Like the device message, this dispatches virtually to the in-app caption.
        /// </summary>
        public virtual string GetActivityNameForInAppNotificationMessage(EventReminderNotificationData eventData)
        {
            return GetActivityNameForInAppNotificationCaption(eventData);
        }

        /// <summary>
        /// No details label by default. Subclasses that set HasExtendedActivityDataDetailsLabel
        /// override this.
        /// </summary>
        public virtual string GetExtendedDataDetailsLabel(string extendedData)
        {
            return String.Empty;
        }

        public virtual string GetGlanceExtendedDetailsLabel()
        {
            return String.Empty;
        }

        /// <summary>
        /// For recurring events that start counting when the activity ends, the interval starts
        /// at the end of a breast-feeding or sleeping entry. In every other case it starts at
        /// OccurredDate.
        /// </summary>
        public DateTime GetIntervalStartFromActivity(Event eventToProcess, IActivity activity)
        {
            // Non-recurring events, and recurring ones using any other start method, skip to
            // OccurredDate.
            if (eventToProcess.Type == EventType.Recurring && eventToProcess.RecurringEventIntervalStartMethod == IntervalStartMethod.ActivityEndedAt)
            {
                // Matches on the runtime type's simple name, so any other type name falls through
                // to OccurredDate.
                string activityType = activity.GetType().Name;
                switch (activityType)
                {
                    case "BreastFeeding":
                        var breastFeedingActivity = (BreastFeeding)activity;
                        if (breastFeedingActivity.EndedAt.HasValue)
                        {
                            return breastFeedingActivity.EndedAt.Value;
                        }
                        // With no EndedAt, the end is estimated as OccurredDate plus
                        // TotalSessionLength seconds. For example, 10:00 plus 1,800 gives 10:30.
                        return breastFeedingActivity.OccurredDate.AddSeconds(breastFeedingActivity.TotalSessionLength);
                    case "Sleeping":
                        return ((Sleeping)activity).EndedAt;
                }
            }

            return activity.OccurredDate;
        }

        /// <summary>
        /// By default there is no custom device notification text. Subclasses override the Has*
        /// checks together with the matching Get* methods.
        /// </summary>
        public virtual bool HasCustomDeviceNotificationCaption(Event eventToProcess)
        {
            return false;
        }

        public virtual bool HasCustomDeviceNotificationMessage(Event eventToProcess)
        {
            return false;
        }

        public virtual string GetCustomDeviceNotificationTitle(Event eventToProcess)
        {
            return String.Empty;
        }

        public virtual string GetCustomDeviceNotificationMessage(Event eventToProcess, string childName, ReminderInterval interval, string intervalAsString)
        {
            return String.Empty;
        }
    }
}
