/*
 * Maps a family's milk bank settings, and the per-child goal rows under them, between the sync
 * service entity and the app model. ToPOCO copies the scalar fields and builds ChildSettings from
 * the server rows. ToDTO copies the scalars back, then swaps the server's child rows through the
 * data service context: it deletes every existing row and queues a new one for each model child.
 * Several fields carry different names on each side, such as IsOverridePumpingAmount against
 * IsOverrideMilkProduction, so fields are matched by the pairings written here, not by name.
 */
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.Contracts;
using FenraVel.DataServiceClient;
using FenraVel.Models.Setting.MilkBank;

namespace DalbeTro.XDataService.POCOToDTOAdapters.MilkBank
{
	public class MBSettingAdapter : IPOCOToDTOConverter<FenraVel.DataServiceClient.SyncService.MBSetting, MilkBankSettings>
	{
		#region IPOCOToDTOConverter<DataServiceClient.SyncService.MBSetting, MilkBankSettings> Implementation

		public void ToPOCO(FenraVel.DataServiceClient.SyncService.MBSetting fromValue, MilkBankSettings toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.DefaultFreezerExpirationMonths = fromValue.DefaultFreezerExpirationMonths;
			toValue.DefaultDeepFreezerExpirationMonths = fromValue.DefaultDeepFreezerExpirationMonths;
			toValue.IsOverridePumpingAmount = fromValue.IsOverrideMilkProduction;
			toValue.OverrideDailyPumpingAmount = (decimal)fromValue.OverrideDailyMilkProductionAmount;
			toValue.IsMetricOverridePumping = fromValue.IsMetricOverrideMilkProduction;
			toValue.HideForDonationCheckbox = fromValue.HideForDonationCheckbox;
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToLocalTimeFromServerUtc();
			toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc();
			// With a null or empty server list, ChildSettings is not touched, so the model keeps
			// whatever children it held before the call.
			if (fromValue.MBSettingChilds != null && fromValue.MBSettingChilds.Count > 0)
			{
				toValue.ChildSettings = new ObservableCollection<MilkBankSettingsChild>();
				foreach (var child in fromValue.MBSettingChilds)
				{
					toValue.ChildSettings.Add(new MilkBankSettingsChild
					{
						ChildId = child.ChildId,
						IsGoalEnabled = child.IsGoalEnabled,
						GoalFeedWithBreastMilkUntilAgeInMonths = child.GoalFeedWithBreastMilkUntilAgeInMonths,
						IsOverrideMilkConsumption = child.IsOverrideMilkConsumption,
						OverrideDailyMilkConsumptionAmount = (decimal)child.OverrideDailyMilkConsumptionAmount,
						IsMetricOverrideMilkConsumption = child.IsMetricOverrideMilkConsumption
					});
				}
			}
		}

		public void ToDTO(MilkBankSettings fromValue, FenraVel.DataServiceClient.SyncService.MBSetting toValue, FenraVel.DataServiceClient.SyncService.FenraVelEntities context)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			// The service stores these month counts as byte, so the model's values are narrowed
			// here.
			toValue.DefaultFreezerExpirationMonths = (byte)fromValue.DefaultFreezerExpirationMonths;
			toValue.DefaultDeepFreezerExpirationMonths = (byte)fromValue.DefaultDeepFreezerExpirationMonths;
			toValue.IsOverrideMilkProduction = fromValue.IsOverridePumpingAmount;
			toValue.OverrideDailyMilkProductionAmount = fromValue.OverrideDailyPumpingAmount;
			toValue.IsMetricOverrideMilkProduction = fromValue.IsMetricOverridePumping;
			toValue.HideForDonationCheckbox = fromValue.HideForDonationCheckbox;
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToUniversalTime();
			toValue.CreatedOn = fromValue.CreatedOn.ToUniversalTime();
			// Existing server children are marked for deletion rather than matched against the
			// model, so every save resends the full child list.
			if(toValue.MBSettingChilds.Count > 0)
			{
				foreach (var child in toValue.MBSettingChilds)
				{
					context.DeleteObject(child);
				}
			}
			if (fromValue.ChildSettings != null && fromValue.ChildSettings.Count > 0)
			{
				foreach (var child in fromValue.ChildSettings)
				{
					// The new row is tied to its parent only through SettingId, taken from the
					// model's Id. No AddLink is made here, unlike in the sharing adapters.
					var serverChild = new FenraVel.DataServiceClient.SyncService.MBSettingChild
					{
						SettingId = fromValue.Id,
						ChildId = child.ChildId,
						IsGoalEnabled = child.IsGoalEnabled,
						GoalFeedWithBreastMilkUntilAgeInMonths = (byte)child.GoalFeedWithBreastMilkUntilAgeInMonths,
						IsOverrideMilkConsumption = child.IsOverrideMilkConsumption,
						OverrideDailyMilkConsumptionAmount = child.OverrideDailyMilkConsumptionAmount,
						IsMetricOverrideMilkConsumption = child.IsMetricOverrideMilkConsumption
					};
					// Each child is only queued on the context, so the rows reach the server when
					// the caller saves that context.
					context.AddToMBSettingChilds(serverChild);
					context.UpdateObject(serverChild);
				}
			}
		}

		#endregion
	}
}
