/*
 * Copies a family setting record between the sync service entity and the app model. Its
 * SettingType is an enum kept as byte on the service, and its payload travels in the Settings
 * property.
 */
using FenraVel.DataServiceClient;
using FenraVel.Models.Setting;

namespace DalbeTro.XDataService.POCOToDTOAdapters.Settings
{
	public class FamilySettingAdapter : IPOCOToDTOConverter<FenraVel.DataServiceClient.SyncService.FamilySetting, FamilySettings>
	{
		#region IPOCOToDTOConverter<DataServiceClient.SyncService.FamilySetting, FamilySettings> Implementation	

		public void ToPOCO(FenraVel.DataServiceClient.SyncService.FamilySetting fromValue, FamilySettings toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			// Unlike the milk bank adapters, this adapter copies dates with no time zone
			// conversion in either direction.
			toValue.CreatedOn = fromValue.CreatedOn;
			toValue.SettingType = (FenraVel.Models.Enums.Setting.FamilySettingTypeEnum)fromValue.SettingType;
			toValue.Settings = fromValue.Settings;
			// A null server LastUpdatedOn leaves the model's value as it was.
			if (fromValue.LastUpdatedOn.HasValue)
			{
				toValue.LastUpdatedOn = fromValue.LastUpdatedOn.Value;
			}
		}

		public void ToDTO(FamilySettings fromValue, FenraVel.DataServiceClient.SyncService.FamilySetting toValue, FenraVel.DataServiceClient.SyncService.FenraVelEntities context)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.CreatedOn = fromValue.CreatedOn;
			toValue.SettingType = (byte)fromValue.SettingType;
			toValue.Settings = fromValue.Settings;
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn;
		}

		#endregion
	}
}
