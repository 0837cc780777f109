/*
 * Sync record for user-scoped activities. The constructor resolves an IUserActivityStore<T> from
 * the container with no key, so which store it gets depends only on the container's registration.
 * It then copies the store's LastSyncedOn; FamilyId and ChildId are not set by the constructor.
 */
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using System;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Setting;

namespace FenraVel.DataServiceClient.Common.SyncInfo
{
    public class UserActivitySyncInfo<T> : IActivitySyncInfo
        where T : IUserActivity
    {
        public UserActivitySyncInfo(IContainerLocator container, ValidMenuItems menuItem)
        {
            MenuItem = menuItem;
            ActivityStore = container.Container.Resolve<IUserActivityStore<T>>();
            // The value is copied once. The cast throws InvalidCastException if the resolved store
            // does not implement IActivityStore<T>.
            LastSyncedOn = ((IActivityStore<T>)ActivityStore).LastSyncedOn;
        }

        public ValidMenuItems MenuItem { get; private set; }

        public Type TypeOfActivity
        {
            get { return typeof(T); }
        }

        public ActivityType ActivityType
        {
            get { return ActivityType.User; }
        }

        public DateTime? LastSyncedOn { get; set; }

        public bool DoNotPerformSync { get; set; }

        public int DownloadActivityCount { get; set; }

        public IUserActivityStore<T> ActivityStore { get; private set; }

        public Guid FamilyId { get; private set; }

        public Guid ChildId { get; private set; }
    }
}
