/*
 * Copies child-sharing settings between the client model (ChildAccess) and the service entity
 * (ShareChildAccess), with casts between each side's enum and numeric types. ToPOCO fills the
 * client object from server data; ToDTO fills the server entity and registers each new activity
 * row with the data context so that a later SaveChanges sends it.
 */
using System;
using System.Linq;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;

namespace DalbeTro.XDataService.POCOToDTOAdapters.Sharing
{
    public static class ChildAccessAdapter
    {
        public static void ToPOCO(ShareChildAccess fromValue, ChildAccess toValue)
        {
            toValue.Id = fromValue.Id;
            toValue.AccessLevel = (ChildAccessLevelEnum)fromValue.AccessLevel;
            toValue.ChildId = fromValue.ChildId;

            // Each server activity row becomes an ActivityAccess whose numeric ids and levels are
            // cast back to the client enums, and the result is handed to ClearWithAddRange on the
            // permission list.
            toValue.ChildActivityPermissions.ClearWithAddRange(
                    fromValue.ShareChildActivityAccesses.Select(server => new ActivityAccess()
                    {
                        ActivityId = (FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems)server.ActivityId,
                        AccessLevel = (ActivityAccessLevelEnum)server.AccessLevel
                    })
                );
        }

        public static void ToDTO(ChildAccess fromValue, ShareChildAccess toValue, FenraVelEntities context)
        {
            toValue.Id = fromValue.Id;
            toValue.AccessLevel = (short)fromValue.AccessLevel;
            toValue.ChildId = fromValue.ChildId;

            // Activity rows are written only for CustomAccess with at least one permission; any
            // other level sends the access level alone.
            if ((fromValue.AccessLevel == ChildAccessLevelEnum.CustomAccess) && (fromValue.ChildActivityPermissions != null) && (fromValue.ChildActivityPermissions.Count() > 0))
            {
                // Permissions at Unknown or NoAccess get no server row.
                foreach (var p in fromValue.ChildActivityPermissions.Where(p => ((p.AccessLevel != ActivityAccessLevelEnum.Unknown) && (p.AccessLevel != ActivityAccessLevelEnum.NoAccess))))
                {
                    ShareChildActivityAccess shareChildActivityAccess = new ShareChildActivityAccess()
                    {
                        ActivityId = (short)p.ActivityId,
                        AccessLevel = (byte)p.AccessLevel
                    };
                    // Each row is appended to the entity's collection and then registered twice
                    // with the context: once as a new object and once as a link from the parent.
                    toValue.ShareChildActivityAccesses.Add(shareChildActivityAccess);

                    context.AddToShareChildActivityAccesses(shareChildActivityAccess);

                    // AddLink records the parent-to-row relationship under the navigation property
                    // name, so the saved rows are attached to this parent.
                    context.AddLink(toValue, "ShareChildActivityAccesses", shareChildActivityAccess);
                }
            }

        }
    }
}
