/*
 * Maps milk bank withdrawals and their individual and bulk inventory items between the sync
 * entities and the app model. It follows the transfer adapter's pattern. ToPOCO builds fresh item
 * collections from the DTO rows. ToDTO copies the header fields as UTC, deletes the existing child
 * rows through the context and adds a new row per model item, keyed by WithdrawalId. Individual
 * items carry only an inventory item reference, while bulk items also carry an amount.
 */
using FenraVel.Common.PCL.Contracts;
using FenraVel.Common.Helpers;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;

namespace DalbeTro.XDataService.POCOToDTOAdapters.MilkBank
{
	public class MBWithdrawalAdapter : IPOCOToDTOConverter<MBWithdrawal, Withdrawal>
	{
		#region IPOCOToDTOConverter implementation

		/// <summary>
		/// Collections are created only when the DTO holds rows of that kind, so a null or empty
		/// child list leaves the model's collection as it was.
		/// </summary>
		public void ToPOCO (MBWithdrawal fromValue, Withdrawal toValue)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.WithdrawnOn = fromValue.WithdrawnOn.ToLocalTimeFromServerUtc ();
			toValue.Location = (InventoryLocationEnum)fromValue.Location;
			toValue.Reason = (WithdrawalReasonEnum)fromValue.Reason;
			toValue.Notes = fromValue.Notes;
			toValue.CreatedByUserId = fromValue.CreatedByUserId;
			toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc ();

			// InventoryIndividualItems
			if (fromValue.MBWithdrawalIndividualItems != null && fromValue.MBWithdrawalIndividualItems.Count > 0) {
				toValue.InventoryIndividualItems = new RangeObservableCollection<WithdrawalIndividualItem> ();
				foreach (MBWithdrawalIndividualItem i in fromValue.MBWithdrawalIndividualItems) {
					// An individual item maps one whole inventory item, so only its Id and the
					// inventory item reference are copied.
					toValue.InventoryIndividualItems.Add (new WithdrawalIndividualItem {
						Id = i.Id,
						InventoryItemId = i.InventoryItemId
					});
				}
			}

			// InventoryBulkItems
			if (fromValue.MBWithdrawalBulkItems != null && fromValue.MBWithdrawalBulkItems.Count > 0) {
				toValue.InventoryBulkItems = new RangeObservableCollection<WithdrawalBulkItem> ();
				foreach (MBWithdrawalBulkItem b in fromValue.MBWithdrawalBulkItems) {
					// Bulk amounts are cast to decimal for the model.
					toValue.InventoryBulkItems.Add (new WithdrawalBulkItem {
						Id = b.Id,
						InventoryItemId = b.InventoryItemId,
						Amount = (decimal)b.Amount
					});
				}
			}
		}

		/// <summary>
		/// The context receives the deletes and inserts for the child rows, while the header values
		/// are only written to toValue's fields.
		/// </summary>
		public void ToDTO (Withdrawal fromValue, MBWithdrawal toValue, FenraVelEntities context)
		{
			toValue.Id = fromValue.Id;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.WithdrawnOn = fromValue.WithdrawnOn.ToUniversalTime ();
			toValue.Location = (byte)fromValue.Location;
			toValue.Reason = (byte)fromValue.Reason;
			toValue.Notes = fromValue.Notes;
			toValue.CreatedByUserId = fromValue.CreatedByUserId;
			toValue.CreatedOn = fromValue.CreatedOn.ToUniversalTime ();

			// Inventory Individual Items
			if (toValue.MBWithdrawalIndividualItems.Count > 0) {
				foreach (var item in toValue.MBWithdrawalIndividualItems) {
					context.DeleteObject (item);
				}
			}

			// Inventory Bulk Items
			if (toValue.MBWithdrawalBulkItems.Count > 0) {
				foreach (var item in toValue.MBWithdrawalBulkItems) {
					context.DeleteObject (item);
				}
			}

			// Individual Items
			if (fromValue.InventoryIndividualItems != null && fromValue.InventoryIndividualItems.Count > 0) {
				foreach (var item in fromValue.InventoryIndividualItems) {
					// Only the inventory item reference is copied; the model item's Id is not
					// carried over to the new row.
					var entity = new MBWithdrawalIndividualItem {
						WithdrawalId = fromValue.Id,
						InventoryItemId = item.InventoryItemId
					};

					context.AddToMBWithdrawalIndividualItems (entity);
					context.UpdateObject (entity);
				}
			}

			// Bulk Items
            if (fromValue.InventoryBulkItems != null && fromValue.InventoryBulkItems.Count > 0) {
                foreach (var item in fromValue.InventoryBulkItems) {
                    var entity = new MBWithdrawalBulkItem {
                        WithdrawalId = fromValue.Id,
                        InventoryItemId = item.InventoryItemId,
                        Amount = item.Amount
                    };

                    // Registered with the context and then marked changed, with the same two calls
                    // used for the individual rows above.
                    context.AddToMBWithdrawalBulkItems (entity);
                    context.UpdateObject (entity);
                }
            }
		}

		#endregion
	}
}
