/*
 * Copies a milk bank inventory item between the sync service entity and the app model, one field
 * at a time, into a target object the caller already owns. ToPOCO reads server data into the model
 * and ToDTO writes the model back, so a field added to one method needs a matching line in the
 * other. Enum fields travel as byte on the service side. All four dates are shifted: through
 * ToLocalTimeFromServerUtc when read, and to UTC when written.
 */
using System;
using FenraVel.Common.PCL.Contracts;
using FenraVel.DataServiceClient;
using FenraVel.Models.MilkBank;

namespace DalbeTro.XDataService.POCOToDTOAdapters.MilkBank
{
	public class MBInventoryItemAdapter : IPOCOToDTOConverter<FenraVel.DataServiceClient.SyncService.MBInventoryItem, InventoryItem>
	{
		#region IPOCOToDTOConverter<DataServiceClient.SyncService.MBInventoryItem, InventoryItem> Implementation

		public void ToPOCO(FenraVel.DataServiceClient.SyncService.MBInventoryItem fromValue, InventoryItem toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.DepositedOn = fromValue.DepositedOn.ToLocalTimeFromServerUtc();
			toValue.ExpiresOn = fromValue.ExpiresOn.ToLocalTimeFromServerUtc();
			toValue.Location = (FenraVel.Models.Enums.MilkBank.InventoryLocationEnum)fromValue.Location;
			toValue.Type = (FenraVel.Models.Enums.MilkBank.InventoryTypeEnum)fromValue.Type;
			toValue.IsForDonation = fromValue.IsForDonation;
			// DepositAmount is converted to decimal for the model, and the model's value is
			// written back without a cast in ToDTO.
			toValue.DepositAmount = (decimal)fromValue.DepositAmount;
			toValue.IsMetric = fromValue.IsMetric;
			toValue.Label = fromValue.Label;
			toValue.Notes = fromValue.Notes;
			toValue.CreatedByUserId = fromValue.CreatedByUserId;
			toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc();
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToLocalTimeFromServerUtc();
		}

		public void ToDTO(InventoryItem fromValue, FenraVel.DataServiceClient.SyncService.MBInventoryItem toValue, FenraVel.DataServiceClient.SyncService.FenraVelEntities context)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			// ToUniversalTime treats a Local or Unspecified kind as local time, so 14:00 at UTC+2
			// is stored as 12:00. A value already of kind Utc is kept as it is.
			toValue.DepositedOn = fromValue.DepositedOn.ToUniversalTime();
			toValue.ExpiresOn = fromValue.ExpiresOn.ToUniversalTime();
			toValue.Location = (byte)fromValue.Location;
			toValue.Type = (byte)fromValue.Type;
			toValue.IsForDonation = fromValue.IsForDonation;
			toValue.DepositAmount = fromValue.DepositAmount;
			toValue.IsMetric = fromValue.IsMetric;
			toValue.Label = fromValue.Label;
			toValue.Notes = fromValue.Notes;
			toValue.CreatedByUserId = fromValue.CreatedByUserId;
			toValue.CreatedOn = fromValue.CreatedOn.ToUniversalTime();
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToUniversalTime();
		}

		#endregion
	}
}
