/*
 * Wraps one child's activity store of type T so a sync pass can handle it through
 * IActivitySyncInfo. The constructor asks the container for an IChildActivityStore<T>, passing
 * settings built from the child's ChildId and FamilyId. It then copies the store's LastSyncedOn
 * into its own property and records the menu item and both ids.
 */
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using System;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.DataStore;

namespace FenraVel.DataServiceClient.Common.SyncInfo
{
    public class ChildActivitySyncInfo<T> : IActivitySyncInfo
        where T : IChildActivity
    {
        public ChildActivitySyncInfo(IContainerLocator container, ValidMenuItems menuItem, Child child)
        {
            MenuItem = menuItem;
            ActivityStore = container.Container.Resolve<IChildActivityStore<T>, ChildActivityStoreSettings>(
                new ChildActivityStoreSettings(child.ChildId, child.FamilyId));
            // The value is read once, at construction. DateTime? is a value type, so later writes
            // to this property do not reach the store. The cast throws InvalidCastException if the
            // resolved store does not implement IActivityStore<T>.
            LastSyncedOn = ((IActivityStore<T>)ActivityStore).LastSyncedOn;
            FamilyId = child.FamilyId;
            ChildId = child.ChildId;
        }

        public ValidMenuItems MenuItem { get; private set; }

        public Type TypeOfActivity
        {
            get { return typeof(T); }
        }

        public ActivityType ActivityType
        {
            get { return ActivityType.Child; }
        }

        public DateTime? LastSyncedOn { get; set; }

        public bool DoNotPerformSync { get; set; }

        public int DownloadActivityCount { get; set; }

        public IChildActivityStore<T> ActivityStore { get; private set; }

        public Guid FamilyId { get; private set; }

        public Guid ChildId { get; private set; }
    }
}
