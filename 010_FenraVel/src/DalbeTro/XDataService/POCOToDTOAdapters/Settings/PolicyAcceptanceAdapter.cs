/*
 * Copies a user's policy acceptance record, together with the device and app details captured with
 * it, between the sync service entity and the app model. All dates pass through unchanged, with no
 * time zone conversion.
 */
using FenraVel.DataServiceClient;
using FenraVel.Models.Setting;
using DataService = FenraVel.DataServiceClient.SyncService;

namespace DalbeTro.XDataService.POCOToDTOAdapters.Settings
{
	public class PolicyAcceptanceAdapter : IPOCOToDTOConverter<DataService.PolicyAcceptance, PolicyAcceptance>
	{
		#region IPOCOToDTOConverter<DataServiceClient.SyncService.PolicyAcceptance, PolicyAcceptance> Implementation

		public void ToPOCO(DataService.PolicyAcceptance fromValue, PolicyAcceptance toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.UserId = fromValue.UserId;
			toValue.VersionAccepted = fromValue.VersionAccepted;
			toValue.AcceptedOn = fromValue.AcceptedOn;
			toValue.Device = fromValue.Device;
			toValue.AppVersion = fromValue.AppVersion;
			toValue.OS = fromValue.OS;
			toValue.OSVersion = fromValue.OSVersion;
			toValue.Manufacturer = fromValue.Manufacturer;

		    // A null server LastUpdatedOn leaves the model's existing value in place.
		    if (fromValue.LastUpdatedOn.HasValue)
		    {
		        toValue.LastUpdatedOn = fromValue.LastUpdatedOn.Value;
		    }
		}

		public void ToDTO(PolicyAcceptance fromValue, DataService.PolicyAcceptance toValue, DataService.FenraVelEntities context)
		{
			toValue.Id = fromValue.Id;
			toValue.UserId = fromValue.UserId;
			toValue.VersionAccepted = fromValue.VersionAccepted;
			toValue.AcceptedOn = fromValue.AcceptedOn;
			toValue.Device = fromValue.Device;
			toValue.AppVersion = fromValue.AppVersion;
			toValue.OS = fromValue.OS;
			toValue.OSVersion = fromValue.OSVersion;
			toValue.Manufacturer = fromValue.Manufacturer;
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn;
			// The service's CreatedOn is filled from AcceptedOn, and ToPOCO never reads it back,
			// so the two dates match on every record written from here.
			toValue.CreatedOn = fromValue.AcceptedOn;
		}

		#endregion
	}
}
