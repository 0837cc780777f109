/*
 * Holds sync details for family-scoped activities, shaped like the child variant. The constructor
 * resolves an IFamilyActivityStore<T> keyed by the family Guid and copies the store's LastSyncedOn
 * into its own property. ActivityType is fixed to Family, and TypeOfActivity reports T.
 */
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using System;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Setting;

namespace FenraVel.DataServiceClient.Common.SyncInfo
{
    public class FamilyActivitySyncInfo<T> : IActivitySyncInfo
        where T : IFamilyActivity
    {
        public FamilyActivitySyncInfo(IContainerLocator container, ValidMenuItems menuItem, Guid familyId)
        {
            ActivityStore = container.Container.Resolve<IFamilyActivityStore<T>, Guid>(familyId);
            // This is a one-time copy into an auto-property, so setting LastSyncedOn afterwards
            // changes only this object, not the store.
            LastSyncedOn = ((IActivityStore<T>)ActivityStore).LastSyncedOn;
            MenuItem = menuItem;
            FamilyId = familyId;
        }

        public ValidMenuItems MenuItem { get; private set; }

        public Type TypeOfActivity
        {
            get { return typeof(T); }
        }

        public ActivityType ActivityType
        {
            get { return ActivityType.Family; }
        }

        public DateTime? LastSyncedOn { get; set; }

        public bool DoNotPerformSync { get; set; }

        /// <summary>
        /// Starts at 0, just as DoNotPerformSync starts false. Both have public setters, so the
        /// code running the sync can fill them in.
        /// </summary>
        public int DownloadActivityCount { get; set; }

        public IFamilyActivityStore<T> ActivityStore { get; private set; }

        public Guid FamilyId { get; private set; }

        public Guid ChildId { get; private set; }
    }
}
