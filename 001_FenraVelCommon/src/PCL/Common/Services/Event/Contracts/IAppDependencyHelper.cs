/*
 * Gathers the application lookups the event services use behind one interface. These include
 * family, child and user data, menu-item and activity-type mapping, demo status, the current time,
 * marketing analytics and deserialization of extended event data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Event.Contracts
{
    public interface IAppDependencyHelper
    {
        string GetFamilyNameFromId(Guid familyId);

        string GetChildNameFromId(Guid childId);

        Child GetChildFromId(Guid childId);
        
        ActivityType GetActivityTypeForMenuItem(ValidMenuItems menuItem);

        MenuItem GetMenuItemForActivity<T>(T activity) where T : IActivity;
        MenuItem GetMenuItemForActivityType(Type activityType);

        MenuItem GetMenuItemForValidMenuItem(ValidMenuItems menuItem);

        bool IsDemoVersion();

        Family GetOwnerOfFamily();

        User GetUser();

        /// <summary>
        /// Because the current time comes through the interface, an implementation can supply its
        /// own clock.
        /// </summary>
        DateTime Now();

        MarketingAnalytics GetMarketingAnalytics();

        Task SaveMarketingAnalytics();

        IActivity GetInProcessActivityIfExists(ValidMenuItems activity, Guid familyId, Guid childId);

        T Deserialize<T>(string extendedEventActivityData);

        List<MenuItem> GetAllMenuItems();
    }
}
