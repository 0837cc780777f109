/*
 * Maps milk bank transfers, each with lists of full and partial inventory items, between the sync
 * entities and the app model. ToPOCO builds new item collections from the DTO's child rows,
 * casting amounts to decimal and converting times to local. ToDTO copies the header fields back as
 * UTC and marks every existing child row for deletion through the context. It then adds a new
 * child entity for each model item, linked by TransferId.
 */
using FenraVel.Common.PCL.Contracts;
using FenraVel.Common.Helpers;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;

namespace DalbeTro.XDataService.POCOToDTOAdapters.MilkBank
{
	public class MBTransferAdapter : IPOCOToDTOConverter<MBTransfer, Transfer>
	{
		#region IPOCOToDTOConverter implementation

		/// <summary>
		/// Item collections on the model are replaced only when the DTO has at least one row of
		/// that kind; with none, toValue keeps the collection it already had.
		/// </summary>
		public void ToPOCO (MBTransfer fromValue, Transfer toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.TransferredOn = fromValue.TransferredOn.ToLocalTimeFromServerUtc ();
			toValue.TransferType = (InventoryTransferTypeEnum)fromValue.TransferType;
			toValue.TransferFromLocation = (InventoryLocationEnum)fromValue.TransferFromLocation;
			toValue.TransferToLocation = (InventoryLocationEnum)fromValue.TransferToLocation;
			toValue.ExpirationAdjustmentMonths = fromValue.ExpirationAdjustmentMonths;
			toValue.Notes = fromValue.Notes;
			toValue.CreatedByUserId = fromValue.CreatedByUserId;
			toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc ();

			// FullInventoryItems
			if (fromValue.MBTransferFullItems != null && fromValue.MBTransferFullItems.Count > 0) {
				toValue.FullInventoryItems = new RangeObservableCollection<TransferFullItem> ();
				foreach (MBTransferFullItem f in fromValue.MBTransferFullItems) {
					// Each row becomes a new model item that keeps its Id, has its amount cast to
					// decimal and has both expiry dates converted to local time.
					toValue.FullInventoryItems.Add (new TransferFullItem {
						Id = f.Id,
						InventoryItemId = f.InventoryItemId,
						Amount = (decimal)f.Amount,
						PreviousExpiresOn = f.PreviousExpiresOn.ToLocalTimeFromServerUtc (),
						NewExpiresOn = f.NewExpiresOn.ToLocalTimeFromServerUtc ()
					});
				}
			}

			// PartialInventoryItems
			if (fromValue.MBTransferPartialItems != null && fromValue.MBTransferPartialItems.Count > 0) {
				toValue.PartialInventoryItems = new RangeObservableCollection<TransferPartialItem> ();
				foreach (MBTransferPartialItem p in fromValue.MBTransferPartialItems) {
					// Partial items keep both sides of the split, source and target, each with its
					// own item id, amount and expiry converted to local time.
					toValue.PartialInventoryItems.Add (new TransferPartialItem {
						Id = p.Id,
						SourceInventoryItemId = p.SourceInventoryItemId,
						SourceOriginalAmount = (decimal)p.SourceOriginalAmount,
						SourceExpiresOn = p.SourceExpiresOn.ToLocalTimeFromServerUtc (),
						TargetInventoryItemId = p.TargetInventoryItemId,
						TargetAmount = (decimal)p.TargetAmount,
						TargetExpiresOn = p.TargetExpiresOn.ToLocalTimeFromServerUtc ()
					});
				}
			}
		}

		/// <summary>
		/// Child rows are rewritten rather than matched: existing rows are deleted and every model
		/// item is added again as a new entity.
		/// </summary>
		public void ToDTO (Transfer fromValue, MBTransfer toValue, FenraVelEntities context)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.TransferredOn = fromValue.TransferredOn.ToUniversalTime ();
			toValue.TransferType = (byte)fromValue.TransferType;
			toValue.TransferFromLocation = (byte)fromValue.TransferFromLocation;
			toValue.TransferToLocation = (byte)fromValue.TransferToLocation;
			// ExpirationAdjustmentMonths is narrowed to short for the column.
			toValue.ExpirationAdjustmentMonths = (short)fromValue.ExpirationAdjustmentMonths;
			toValue.Notes = fromValue.Notes;
			toValue.CreatedByUserId = fromValue.CreatedByUserId;
			toValue.CreatedOn = fromValue.CreatedOn.ToUniversalTime ();

			// Transfer Full Items
			if (toValue.MBTransferFullItems.Count > 0) {
				foreach (var item in toValue.MBTransferFullItems) {
					context.DeleteObject (item);
				}
			}

			// Transfer Partial Items
			if (toValue.MBTransferPartialItems.Count > 0) {
				foreach (var item in toValue.MBTransferPartialItems) {
					context.DeleteObject (item);
				}
			}

			// Full Inventory Items
			if (fromValue.FullInventoryItems != null && fromValue.FullInventoryItems.Count > 0) {
				foreach (var item in fromValue.FullInventoryItems) {
					// New entities carry the model item's values but not its Id; TransferId ties
					// each one to the transfer header.
					var entity = new MBTransferFullItem {
						TransferId = fromValue.Id,
						InventoryItemId = item.InventoryItemId,
						Amount = item.Amount,
						PreviousExpiresOn = item.PreviousExpiresOn.ToUniversalTime (),
						NewExpiresOn = item.NewExpiresOn.ToUniversalTime ()
					};

					// AddToMBTransferFullItems registers the entity with the context, and
					// UpdateObject then marks it as changed.
					context.AddToMBTransferFullItems (entity);
					context.UpdateObject (entity);
				}
			}

			// Partial Inventory Items
			if (fromValue.PartialInventoryItems != null && fromValue.PartialInventoryItems.Count > 0) {
				foreach (var item in fromValue.PartialInventoryItems) {
					var entity = new MBTransferPartialItem {
						TransferId = fromValue.Id,
						SourceInventoryItemId = item.SourceInventoryItemId,
						SourceOriginalAmount = item.SourceOriginalAmount,
						SourceExpiresOn = item.SourceExpiresOn.ToUniversalTime (),
						TargetInventoryItemId = item.TargetInventoryItemId,
						TargetAmount = item.TargetAmount,
						TargetExpiresOn = item.TargetExpiresOn.ToUniversalTime ()
					};

					// Partial rows are registered and marked changed with the same two calls as
					// the full rows above.
					context.AddToMBTransferPartialItems (entity);
					context.UpdateObject (entity);
				}
			}
		}

		#endregion
	}
}
