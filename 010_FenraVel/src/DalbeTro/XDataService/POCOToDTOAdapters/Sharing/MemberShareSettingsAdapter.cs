/*
 * Converts a member's own view of a family share between the sync service entity and the app
 * model: its nickname, visibility, notification level and per-child display settings. Child rows
 * are copied one by one through MemberChildSettingsAdapter. ToDTO replaces all the server's child
 * rows on the data service context.
 */
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using DataService = FenraVel.DataServiceClient.SyncService;
using FenraVel.DataServiceClient;
using FenraVel.Common.PCL.Contracts;

namespace DalbeTro.XDataService.POCOToDTOAdapters.Sharing
{
	public static class MemberShareSettingsAdapter
	{
		public static void ToPOCO(DataService.ShareMemberSetting fromValue, MemberShareSettings toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyShareId = fromValue.ShareFamilyUserId;
			toValue.FamilyNickName = fromValue.FamilyNickName;
			toValue.IsHidden = fromValue.IsHidden;
			toValue.LastSyncedOn = fromValue.LastSyncedOn.ToLocalTimeFromServerUtc();
			toValue.NotificationLevel = (FenraVel.Common.PCL.Models.Enums.Setting.Sharing.ActivityNotificationLevelEnum)fromValue.NotificationLevel;

			// ChildSettings is always replaced by a new collection, so any reference held to the
			// old one does not see the rows added here.
			toValue.ChildSettings = new RangeObservableCollection<MemberChildSettings>();
			foreach (var s in fromValue.ShareMemberChildSettings)
			{
				var c = new MemberChildSettings();
				MemberChildSettingsAdapter.ToPOCO(s, c);
				toValue.ChildSettings.Add(c);
			}
		}

		public static void ToDTO(MemberShareSettings fromValue, DataService.ShareMemberSetting toValue, DataService.FenraVelEntities context)
		{
			// LastSyncedOn is read in ToPOCO but is not written back here.
			toValue.Id = fromValue.Id;
			toValue.ShareFamilyUserId = fromValue.FamilyShareId;
			toValue.FamilyNickName = fromValue.FamilyNickName;
			toValue.IsHidden = fromValue.IsHidden;
			toValue.NotificationLevel = (short)fromValue.NotificationLevel;

			// Old child rows are marked for deletion before the collection is cleared, and the
			// clear comes after the loop, so the collection is not changed while it is enumerated.
			if (toValue.ShareMemberChildSettings.Count > 0)
			{
				foreach (var c in toValue.ShareMemberChildSettings)
				{
                    context.DeleteObject(c);
				}

				toValue.ShareMemberChildSettings.Clear();
			}

			// Every model child becomes a new row, which is added to the parent's collection,
			// queued as an insert and linked to the parent.
			foreach (var c in fromValue.ChildSettings)
			{
				var child = new DataService.ShareMemberChildSetting();
				MemberChildSettingsAdapter.ToDTO(c, child);
				toValue.ShareMemberChildSettings.Add(child);

                context.AddToShareMemberChildSetting(child);
                context.AddLink(toValue, "ShareMemberChildSettings", child);
			}
		}
	}
}
