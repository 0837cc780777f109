/*
 * Converts a family share between the sync service entity and the app model. A share is the record
 * tying a member to a family through an invite code, a status and access levels, and it carries
 * per-child access rows and family-wide activity permissions. ToPOCO refills the model's existing
 * collections in place and hands child rows to ChildAccessAdapter. ToDTO copies the scalars and
 * marks every existing child, nested activity and family activity row for deletion on the context.
 * It then queues new rows and links for each entry whose level is not Unknown, and these changes
 * reach the server when the context is saved.
 */
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using DataService = FenraVel.DataServiceClient.SyncService;
using FenraVel.DataServiceClient;
using FenraVel.Common.PCL.Contracts;

namespace DalbeTro.XDataService.POCOToDTOAdapters.Sharing
{
	public static class FamilyShareAdapter
	{
		public static void ToPOCO(DataService.ShareFamilyUser fromValue, FamilyShare toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.UserId = fromValue.MemberId;
			toValue.Name = fromValue.Name;
			toValue.InviteCode = fromValue.InviteCode;
			// Status is short on the service and MilkBankAccessLevel is byte; both are cast
			// straight to their enums.
			toValue.ShareStatus = (FenraVel.Common.PCL.Models.Enums.Setting.Sharing.FamilyShareStatusEnum) fromValue.Status;

			toValue.MilkBankAccessLevel = (FenraVel.Models.Enums.Setting.Sharing.MilkBankAccessLevelEnum)fromValue.MilkBankAccessLevel;

			// LastSyncedOn is copied as is. LastUpdatedOn below is converted from server UTC, and
			// only when it has a value.
			toValue.LastSyncedOn = fromValue.LastSyncedOn;

			if (fromValue.LastUpdatedOn.HasValue)
			{
				toValue.LastUpdatedOn = fromValue.LastUpdatedOn.Value.ToLocalTimeFromServerUtc();
			}


			var localChildAccessList = new List<ChildAccess>();
			if (fromValue.ShareChildAccesses != null && fromValue.ShareChildAccesses.Count > 0)
			{
				foreach (var s in fromValue.ShareChildAccesses)
				{
					var c = new ChildAccess();
					ChildAccessAdapter.ToPOCO(s, c);
					localChildAccessList.Add(c);
				}
			}

			// The list is built first and applied in one call on the existing collection, so the
			// model keeps the same collection instance rather than getting a new one.
			toValue.ChildAccessList.ClearWithAddRange(localChildAccessList);

			if (fromValue.ShareFamilyActivityAccesses == null || fromValue.ShareFamilyActivityAccesses.Count == 0)
			{
				toValue.FamilyActivityPermissions.Clear();
			}
			else
			{
				toValue.FamilyActivityPermissions.ClearWithAddRange(fromValue.ShareFamilyActivityAccesses.Select(server => new ActivityAccess { ActivityId = (FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems)server.ActivityId, AccessLevel = (FenraVel.Common.PCL.Models.Enums.Setting.Sharing.ActivityAccessLevelEnum)server.AccessLevel }));
			}
		}

		public static void ToDTO(FamilyShare fromValue, DataService.ShareFamilyUser toValue, DataService.FenraVelEntities context)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.MemberId = fromValue.UserId;
			toValue.Name = fromValue.Name;
			toValue.InviteCode = fromValue.InviteCode;
			toValue.Status = (short)fromValue.ShareStatus;
			toValue.MilkBankAccessLevel = (byte)fromValue.MilkBankAccessLevel; 
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToUniversalTime();


			if (toValue.ShareChildAccesses.Count > 0)
			{
				foreach (var c in toValue.ShareChildAccesses)
				{
					// Nested activity rows are deleted before their parent child-access row. Each
					// collection is cleared only after its loop finishes, so nothing is removed
					// from a collection while it is being enumerated.
					if (c.ShareChildActivityAccesses.Count > 0)
					{
						foreach (var ca in c.ShareChildActivityAccesses)
						{
							context.DeleteObject(ca);
						}

						c.ShareChildActivityAccesses.Clear();
					}

					context.DeleteObject(c);
				}

				toValue.ShareChildAccesses.Clear();
			}

			if (toValue.ShareFamilyActivityAccesses.Count > 0)
			{
				foreach (var af in toValue.ShareFamilyActivityAccesses)
				{
					context.DeleteObject(af);
				}

				toValue.ShareFamilyActivityAccesses.Clear();
			}


			// Unknown levels are not sent, so on the server a missing row stands for
			// that level.
			if (fromValue.ChildAccessList != null && fromValue.ChildAccessList.Count > 0)
			{
				foreach (var c in fromValue.ChildAccessList.Where(c => c.AccessLevel != FenraVel.Common.PCL.Models.Enums.Setting.Sharing.ChildAccessLevelEnum.Unknown))
				{
					var childAccess = new FenraVel.DataServiceClient.SyncService.ShareChildAccess();
					// Each new row is queued as an insert, added to the parent's collection and
					// linked to the parent on the context before ChildAccessAdapter fills its
					// fields.
					context.AddToShareChildAccesses(childAccess);
					toValue.ShareChildAccesses.Add(childAccess);
					context.AddLink(toValue, "ShareChildAccesses", childAccess);
					ChildAccessAdapter.ToDTO(c, childAccess, context);
				}
			}

			if (fromValue.FamilyActivityPermissions != null && fromValue.FamilyActivityPermissions.Count > 0)
			{
				foreach (var p in fromValue.FamilyActivityPermissions.Where(p => p.AccessLevel != FenraVel.Common.PCL.Models.Enums.Setting.Sharing.ActivityAccessLevelEnum.Unknown))
				{
					var activityAccess = new FenraVel.DataServiceClient.SyncService.ShareFamilyActivityAccess
					{
						AccessLevel = (byte)p.AccessLevel,
						ActivityId = (short)(int)p.ActivityId
					};

					// Family activity rows get the same three steps as the child rows above: added
					// to the collection, queued on the context, then linked to the parent share.
					toValue.ShareFamilyActivityAccesses.Add(activityAccess);
					context.AddToShareFamilyActivityAccesses(activityAccess);
					context.AddLink(toValue, "ShareFamilyActivityAccesses", activityAccess);
				}
			}
		}
	}
}
