/*
 * Builds the permission lists of a share. Lazily cached static lists supply the access levels that
 * can be offered, while fixed menu-item lists decide which activities a share must cover.
 * UpdateOwnedChildrenOnFamilyShare walks the owned family's active children, adds or renames a
 * ChildAccess entry for each, then calls AddActivitiesToChildShare so that child covers every
 * child activity; AddActivitiesToFamilyShare does the same for family-wide activities. A share
 * whose Id is Guid.Empty is treated as new, which changes the default level of added entries, and
 * existing entries keep their levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Models.Setting;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Models.Enums.Setting.Sharing;
using FenraVel.Common.Services;
using ValidMenuItems = FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems;

namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
    /// <summary>
    /// Helper lists and methods used to build the permissions of a share.
    /// </summary>
    public static class SharingHelper
    {
        private static List<ChildAccessLevelEnum> _availableChildAccessLevels;

        private static List<ActivityAccessLevelEnum> _availableActivityAccessLevels;

        private static List<MilkBankAccessLevelEnum> _availableMilkBankAccessLevels;

        /// <summary>
        /// The access levels that can be chosen for a child.
        /// </summary>
        public static List<ChildAccessLevelEnum> AvailableChildAccessLevels
        {
            get
            {
                // The list is built on first use, stored in the field and returned as the same
                // instance afterwards, so a caller that changes it changes it for every later
                // caller; its order is the order the values are added.
                var list = _availableChildAccessLevels;
                if (list == null)
                {
                    list = new List<ChildAccessLevelEnum>();
                    list.Add(ChildAccessLevelEnum.CustomAccess);
                    list.Add(ChildAccessLevelEnum.FullAccess);
                    _availableChildAccessLevels = list;
                }
                return list;
            }
        }

        /// <summary>
        /// The access levels that can be chosen for an activity.
        /// </summary>
        public static List<ActivityAccessLevelEnum> AvailableActivityAccessLevels
        {
            get
            {
                var list = _availableActivityAccessLevels;
                if (list == null)
                {
                    list = new List<ActivityAccessLevelEnum>();
                    list.Add(ActivityAccessLevelEnum.ViewOnly);
                    list.Add(ActivityAccessLevelEnum.FullAccess);
                    _availableActivityAccessLevels = list;
                }
                return list;
            }
        }

        /// <summary>
        /// The access levels that can be chosen for the milk bank.
        /// </summary>
        public static List<MilkBankAccessLevelEnum> AvailableMilkBankAccessLevels
        {
            get
            {
                var list = _availableMilkBankAccessLevels;
                if (list == null)
                {
                    list = new List<MilkBankAccessLevelEnum>();
                    list.Add(MilkBankAccessLevelEnum.ViewOnly);
                    list.Add(MilkBankAccessLevelEnum.FullAccess);
                    _availableMilkBankAccessLevels = list;
                }
                return list;
            }
        }

        /// <summary>
        /// Makes sure every active child of the owned family has an entry in the share.
        /// New children get full access on a new share and read only access otherwise.
        /// </summary>
        public static void UpdateOwnedChildrenOnFamilyShare(FamilyShare share)
        {
            // An Id of Guid.Empty is taken as a new share and only affects the level given to
            // children added below.
            var isNew = share.Id == Guid.Empty;

            // Requires OwnerOfFamily to be set. Inactive children are skipped, so their existing
            // entries stay in the share untouched; sorting by name makes new entries append in
            // alphabetical order.
            var children = GlobalSettings.AppSettings.OwnerOfFamily.Children.Where(c => !c.IsInactive).OrderBy(c => c.Name).ToList();

            foreach (var child in children)
            {
                // Entries are matched by ChildId, so a renamed child keeps its access level and
                // only gets its Name refreshed. Example: a new share with an empty list and
                // children Ann and Ben gets two FullAccess entries; a saved share already holding
                // Ann gains Ben with CustomAccess, and Ann is unchanged.
                var childAccess = share.ChildAccessList.FirstOrDefault(c => c.ChildId == child.ChildId);
                if (childAccess == null)
                {
                    childAccess = new ChildAccess
                    {
                        Name = child.Name,
                        ChildId = child.ChildId,
                        AccessLevel = isNew ? ChildAccessLevelEnum.FullAccess : ChildAccessLevelEnum.CustomAccess
                    };
                    share.ChildAccessList.Add(childAccess);
                }
                else
                {
                    childAccess.Name = child.Name;
                }

                AddActivitiesToChildShare(childAccess);
            }
        }

        /// <summary>
        /// Adds the child activities that are missing from the child share.
        /// </summary>
        private static void AddActivitiesToChildShare(ChildAccess childShare)
        {
            // Activities are compared by ActivityId, and every missing one is added as ViewOnly
            // whether or not the share is new. Example: permissions holding Diaper and Sleeping
            // gain the other eight child activities.
            var missing = ChildActivityMenuItems
                .Where(a => childShare.ChildActivityPermissions.All(p => p.ActivityId != a))
                .Select(a => new ActivityAccess { AccessLevel = ActivityAccessLevelEnum.ViewOnly, ActivityId = a });

            childShare.ChildActivityPermissions.AddRange(missing);
        }

        /// <summary>
        /// Adds the family activities that are missing from the share.
        /// </summary>
        public static void AddActivitiesToFamilyShare(FamilyShare share)
        {
            var isNew = share.Id == Guid.Empty;

            // Unlike child activities, the default here depends on the share: a new share with no
            // permissions gets MilkBank and Pumping as FullAccess, a saved share missing Pumping
            // gets it as ViewOnly.
            var missing = FamilyActivityMenuItems
                .Where(a => share.FamilyActivityPermissions.All(p => p.ActivityId != a))
                .Select(m => new ActivityAccess { AccessLevel = isNew ? ActivityAccessLevelEnum.FullAccess : ActivityAccessLevelEnum.ViewOnly, ActivityId = m });

            share.FamilyActivityPermissions.AddRange(missing);
        }

        /// <summary>
        /// Holds every ValidMenuItems value in the order Enum.GetValues returns them, sorted by
        /// underlying value.
        /// </summary>
        public static List<ValidMenuItems> AllMenuItems = Enum.GetValues(typeof(ValidMenuItems)).OfType<ValidMenuItems>().ToList();

        public static List<ValidMenuItems> UserActivityMenuItems = new List<ValidMenuItems>();

        public static List<ValidMenuItems> FamilyActivityMenuItems = new List<ValidMenuItems>
        {
            ValidMenuItems.MilkBank,
            ValidMenuItems.Pumping
        };

        /// <summary>
        /// The order of this list is the order in which missing child permissions are appended.
        /// </summary>
        public static List<ValidMenuItems> ChildActivityMenuItems = new List<ValidMenuItems>
        {
            ValidMenuItems.BottleFeeding,
            ValidMenuItems.BreastFeeding,
            ValidMenuItems.Diaper,
            ValidMenuItems.Sleeping,
            ValidMenuItems.Growth,
            ValidMenuItems.MedicineCabinet,
            ValidMenuItems.ManualVitalStat,
            ValidMenuItems.Milestone,
            ValidMenuItems.DailyActivityDetail,
            ValidMenuItems.SolidFoodFeeding
        };
    }
}
