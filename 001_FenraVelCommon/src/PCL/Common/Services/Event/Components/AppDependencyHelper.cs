/*
 * Gives event and reminder code one object for reading app state: families, children, the
 * signed-in user, marketing analytics, menu items and any activity still in progress. Family,
 * child, user and analytics lookups go straight to the injected ApplicationSettings. Menu items
 * are indexed once, at construction, by their MenuItemId. In-process activity stores and the
 * serializer are resolved from the container on each call rather than held as fields. Child and
 * family name lookups fall back to localized placeholder labels, so callers get text even for an
 * unknown id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Models.Setting;

namespace FenraVel.Common.PCL.Common.Services.Event.Components
{
    public class AppDependencyHelper : IAppDependencyHelper
    {
        private readonly ApplicationSettings _appSettings;
        private readonly IContainerLocator _locator;
        /// <summary>
        /// Menu items keyed by MenuItemId. The map is built once from the constructor's list, so
        /// items added to that list later are not seen.
        /// </summary>
        private readonly Dictionary<ValidMenuItems, MenuItem> _menuItems;

        public AppDependencyHelper(ApplicationSettings appSettings, IList<MenuItem> menuItems, IContainerLocator locator)
        {
            _appSettings = appSettings;
            _locator = locator;
            // ToDictionary throws ArgumentException if two menu items share a MenuItemId, so the
            // list passed in must have unique ids.
            _menuItems = menuItems.ToDictionary(m => m.MenuItemId, m => m);
        }

        public Family GetFamilyFromId(Guid familyId)
        {
            return _appSettings.GetFamilyFromId(familyId);
        }

        public string GetFamilyNameFromId(Guid familyId)
        {
            var family = _appSettings.GetFamilyFromId(familyId);
            // An unknown id yields the localized default family label instead of null, which keeps
            // notification text formattable.
            return (family != null)
                ? family.Name
                : Resx.Event.Locale_EventMessages.DefaultFamilyLabelWhenNotFound;
        }

        public string GetChildNameFromId(Guid childId)
        {
            var child = _appSettings.GetChildFromId(childId);
            return (child != null)
                ? child.Name
                : Resx.Event.Locale_EventMessages.DefaultBabyLabelWhenNotFound;
        }

        public Child GetChildFromId(Guid childId)
        {
            return _appSettings.GetChildFromId(childId);
        }

        /// <summary>
        /// A menu item missing from the map yields default(ActivityType), the enum's zero value,
        /// rather than an exception.
        /// </summary>
        public ActivityType GetActivityTypeForMenuItem(ValidMenuItems validMenuItem)
        {
            return _menuItems.ContainsKey(validMenuItem)
                ? _menuItems[validMenuItem].ActivityType
                : default(ActivityType);
        }

        public MenuItem GetMenuItemForActivity<T>(T activity)
            where T : IActivity
        {
            // Matches on the runtime type exactly, so an activity whose type is a subclass of an
            // item's TypeOfActivity finds nothing. With no match, FirstOrDefault returns a default
            // pair whose Value is null. If several items share a type, the dictionary's
            // enumeration order decides which one is returned.
            var type = activity.GetType();
            return _menuItems.FirstOrDefault(m => m.Value.TypeOfActivity == type).Value;
        }

        public MenuItem GetMenuItemForActivityType(Type activityType)
        {
            return _menuItems.FirstOrDefault(m => m.Value.TypeOfActivity == activityType).Value;
        }

        public MenuItem GetMenuItemForValidMenuItem(ValidMenuItems validMenuItem)
        {
            return _menuItems.ContainsKey(validMenuItem)
                ? _menuItems[validMenuItem]
                : null;
        }

        public bool IsDemoVersion()
        {
            return GlobalSettings.IsDemoVersion;
        }

        public Family GetOwnerOfFamily()
        {
            return _appSettings.OwnerOfFamily;
        }

        public User GetUser()
        {
            return _appSettings.UserAccount;
        }

        /// <summary>
        /// Local time from DateTime.Now, not UTC.
        /// </summary>
        public DateTime Now()
        {
            return DateTime.Now;
        }

        public MarketingAnalytics GetMarketingAnalytics()
        {
            return _appSettings.MarketingAnalytics;
        }

        public Task SaveMarketingAnalytics()
        {
            return _appSettings.SaveMarketingAnalytics();
        }

        /// <summary>
        /// Returns the activity currently running for a timed menu item, or null. Only the nine
        /// items listed here can be in progress. Any other item returns null before any store is
        /// touched.
        /// </summary>
        public IActivity GetInProcessActivityIfExists(ValidMenuItems activity, Guid familyId, Guid childId)
        {
            if (activity != ValidMenuItems.Sleeping
                && activity != ValidMenuItems.BreastFeeding
                && activity != ValidMenuItems.Pumping
                && activity != ValidMenuItems.Crying
                && activity != ValidMenuItems.Playtime
                && activity != ValidMenuItems.OralCare
                && activity != ValidMenuItems.Outdoor
                && activity != ValidMenuItems.Reading
                && activity != ValidMenuItems.TummyTime)
            {
                return null;
            }

            // Pumping is looked up per family by familyId; every other case is looked up per child
            // by childId. The guard above and this switch list the same nine items, so the throw
            // below is reached only if one list changes without the other.
            switch (activity)
            {
                case ValidMenuItems.BreastFeeding:
                    return InternalGetChildInProcessActivity<InProcessBreastFeeding, BreastFeeding>(childId);
                case ValidMenuItems.Sleeping:
                    return InternalGetChildInProcessActivity<InProcessSleeping, Sleeping>(childId);
                case ValidMenuItems.Pumping:
                    return InternalGetFamilyInProcessActivity<InProcessPumping, Pumping>(familyId);
                case ValidMenuItems.TummyTime:
                    return InternalGetChildInProcessActivity<InProcessTummyTime, TummyTime>(childId);
                case ValidMenuItems.Crying:
                    return InternalGetChildInProcessActivity<InProcessCrying, Crying>(childId);
                case ValidMenuItems.Playtime:
                    return InternalGetChildInProcessActivity<InProcessPlaytime, FenraVel.Models.BabyCare.Playtime>(childId);
                case ValidMenuItems.OralCare:
                    return InternalGetChildInProcessActivity<InProcessOralCare, FenraVel.Models.BabyCare.OralCare>(childId);
                case ValidMenuItems.Outdoor:
                    return InternalGetChildInProcessActivity<InProcessOutdoor, FenraVel.Models.BabyCare.Outdoor>(childId);
                case ValidMenuItems.Reading:
                    return InternalGetChildInProcessActivity<InProcessReading, FenraVel.Models.BabyCare.Reading>(childId);
            }

            throw new ArgumentOutOfRangeException("activity", activity, null);
        }


        /// <summary>
        /// Resolves the serializer from the container on each call, then deserializes the extended
        /// event data into T.
        /// </summary>
        public T Deserialize<T>(string extendedEventActivityData)
        {
            var serializer = _locator.Container.Resolve<ISerializer>();
            return serializer.Deserialize<T>(extendedEventActivityData);
        }

        public List<MenuItem> GetAllMenuItems()
        {
            return _menuItems.Select(m => m.Value).ToList();
        }

        /// <summary>
        /// Resolves the typed in-process store and loads every saved entry. It returns the inner
        /// Activity of the first entry for this child, not the InProcess wrapper. The result is
        /// null when nothing matches, including when the store is empty.
        /// </summary>
        private IActivity InternalGetChildInProcessActivity<T, TA>(Guid childId)
            where T : IInProcessActivity<TA>
            where TA : IChildActivity
        {
            var store = _locator.Container.Resolve<IInProcessChildActivityStore<T, TA>>();
            var inProcess = store.LoadAll().FirstOrDefault(i => i.Activity.ChildId == childId);

            if (inProcess != null)
            {
                return inProcess.Activity;
            }

            return null;
        }

        /// <summary>
        /// Same steps as the child variant, but matches entries on FamilyId.
        /// </summary>
        private IActivity InternalGetFamilyInProcessActivity<T, TA>(Guid familyId)
            where T : IInProcessActivity<TA>
            where TA : IFamilyActivity
        {
            var store = _locator.Container.Resolve<IInProcessFamilyActivityStore<T, TA>>();
            var inProcess = store.LoadAll().FirstOrDefault(i => i.Activity.FamilyId == familyId);

            if (inProcess != null)
            {
                return inProcess.Activity;
            }

            return null;
        }

        /// <summary>
        /// Takes the first stored entry without any id filter; an empty store gives null.
        /// </summary>
        private IActivity InternalGetUserInProcessActivity<T, TA>()
            where T : IInProcessActivity<TA>
            where TA : IUserActivity
        {
            var store = _locator.Container.Resolve<IInProcessUserActivityStore<T, TA>>();
            var inProcess = store.LoadAll().FirstOrDefault();

            if (inProcess != null)
            {
                return inProcess.Activity;
            }

            return null;
        }
    }
}
