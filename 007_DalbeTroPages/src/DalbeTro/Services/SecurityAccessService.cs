/*
 * Decides how much access the signed-in user has to one activity type in the selected family. It
 * reads the selected family, the user, the selected child and the share lists from the global app
 * settings, and it resolves the activity type to a menu item through the injected dependency
 * helper. The checks run in a fixed order and the first one that decides returns: missing context,
 * ownership, a share naming the user, the share's status, the menu item lookup, then the family or
 * child permissions.
 */
using System;
using System.Linq;

using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Security;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;

namespace DalbeTro.Services
{
    /// <summary>
    /// The owner of the selected family has full access. A member's access comes from the share the
    /// family gave them: family activities from its family permissions, child activities from the
    /// permissions for the selected child. A family with no share naming the user is the user's own
    /// (not shared), so access is full.
    /// </summary>
    public class SecurityAccessService : ISecurityAccessService
    {
        private readonly IAppDependencyHelper _appDependencyHelper;

        public SecurityAccessService(IAppDependencyHelper appDependencyHelper)
        {
            _appDependencyHelper = appDependencyHelper;
        }

        /// <summary>
        /// Every gap after the owner and share checks gives NoAccess rather than an exception.
        /// Example: the user is not the owner, the share is accepted, and the activity is a child
        /// activity. If the selected child has CustomAccess but no permission entry whose
        /// ActivityId equals the menu item id, the result is NoAccess.
        /// </summary>
        public ActivityAccessLevelEnum GetAccessLevelForActivityTypeCurrentFamilyAndUser(Type activityType)
        {
            var appSettings = GlobalSettings.AppSettings;
            var family = appSettings?.SelectedFamily;
            var user = appSettings?.UserAccount;

            // With no selected family or no signed-in user there is nothing to grant against. This
            // is checked before ownership so that later steps never dereference null.
            if (family == null || user == null)
            {
                return ActivityAccessLevelEnum.NoAccess;
            }

            if (family.OwnerId == user.UserId)
            {
                return ActivityAccessLevelEnum.FullAccess;
            }

            // The share must match both the family id and the user id, and if several match, the
            // first in list order wins. A null ShareSettings or MemberOfShares list behaves like
            // no match.
            var share = appSettings.ShareSettings?.MemberOfShares?.FirstOrDefault(s => s.FamilyId == family.FamilyId && s.UserId == user.UserId);

            if (share == null)
            {
                return ActivityAccessLevelEnum.FullAccess;
            }

            // Any status other than Accepted blocks access before any permission list is read.
            if (share.ShareStatus != FamilyShareStatusEnum.Accepted)
            {
                return ActivityAccessLevelEnum.NoAccess;
            }

            // Permissions are keyed by the menu item id, so an activity type with no menu item
            // cannot be granted anything.
            var menuItem = _appDependencyHelper.GetMenuItemForActivityType(activityType);

            if (menuItem == null)
            {
                return ActivityAccessLevelEnum.NoAccess;
            }

            // Family activities read only the family permission list, so the selected child plays
            // no part in them.
            if (menuItem.ActivityType == ActivityType.Family)
            {
                return share.FamilyActivityPermissions?.FirstOrDefault(p => p.ActivityId == menuItem.MenuItemId)?.AccessLevel ?? ActivityAccessLevelEnum.NoAccess;
            }

            // When no child is selected, childId is null. The lookup then matches only an entry
            // whose ChildId compares equal to null, and otherwise falls to NoAccess below.
            var childId = appSettings.SelectedChild?.ChildId;
            var childAccess = share.ChildAccessList?.FirstOrDefault(c => c.ChildId == childId);

            if (childAccess == null)
            {
                return ActivityAccessLevelEnum.NoAccess;
            }

            // FullAccess on the child grants every activity for that child without reading its
            // per-activity list. CustomAccess looks up the menu item id in that list, and any
            // other level gives NoAccess.
            switch (childAccess.AccessLevel)
            {
                case ChildAccessLevelEnum.FullAccess:
                    return ActivityAccessLevelEnum.FullAccess;
                case ChildAccessLevelEnum.CustomAccess:
                    return childAccess.ChildActivityPermissions?.FirstOrDefault(p => p.ActivityId == menuItem.MenuItemId)?.AccessLevel ?? ActivityAccessLevelEnum.NoAccess;
                default:
                    return ActivityAccessLevelEnum.NoAccess;
            }
        }
    }
}
