/*
 * Copies a member's nickname and color for one child between the sync service row and the app
 * model. Only these three fields move; MemberShareSettingsAdapter creates the rows and registers
 * them with the data service context.
 */
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using DataService = FenraVel.DataServiceClient.SyncService;
using FenraVel.DataServiceClient;
using FenraVel.Common.PCL.Contracts;

namespace DalbeTro.XDataService.POCOToDTOAdapters.Sharing
{
	public class MemberChildSettingsAdapter 
	{
		public static void ToPOCO(DataService.ShareMemberChildSetting fromValue, MemberChildSettings toValue)
		{
			toValue.ChildId = fromValue.ChildId;
			toValue.NickName = fromValue.NickName;
			toValue.Color = fromValue.Color;
		}

		public static void ToDTO(MemberChildSettings fromValue, DataService.ShareMemberChildSetting toValue)
		{
			toValue.ChildId = fromValue.ChildId;
			toValue.NickName = fromValue.NickName;
			toValue.Color = fromValue.Color;
		}
	}
}
