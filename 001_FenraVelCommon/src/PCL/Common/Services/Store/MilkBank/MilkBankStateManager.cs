/*
 * Keeps an in-memory model of one family's milk bank (inventory items, transfers and withdrawals)
 * that is rebuilt from local stores, and records deposits, transfers and withdrawals. Each
 * mutating method stamps family, user and time onto the record, saves it, rebuilds the whole model
 * with RefreshStateFromStores, and then broadcasts a state-changed message and a sync request
 * through the MVVM Light messenger. Item balances are never stored as such: each refresh starts
 * every item at its deposit amount and subtracts partial transfers and withdrawals.
 * RefreshStateFromStores must run before any query method, because the lists are unassigned until
 * then. Syncing pulls each entity type from the server when needed, pushes local changes, and
 * refreshes and announces the state only if something came down.
 */
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Models.Enums.MilkBank;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Common;
using FenraVel.DataServiceClient.Common.SyncInfo;
using FenraVel.Models.MilkBank;
using FenraVel.Models.Setting.MilkBank;
using FenraVel.Common.Helpers;

namespace FenraVel.Common.PCL.Common.Services.Store.MilkBank
{
	public class MilkBankStateManager : IMilkBankStateManager
	{
		/// <summary>
		/// Stamped onto new transfers and withdrawals as their creator.
		/// </summary>
		private readonly Guid _userId;
		private readonly Guid _familyId;

		private readonly IFamilyEntityStore<InventoryItem> _inventoryStore;
		private readonly IFamilyEntityStore<Transfer> _transferStore;
		private readonly IFamilyEntityStore<Withdrawal> _withdrawalStore;
		private readonly IMilkBankSettingsStore _milkBankSettingsStore;

		/// <summary>
		/// Replaced as a whole on every refresh, so lists or items handed out earlier are not
		/// updated.
		/// </summary>
		private List<InventoryItem> _inventoryItems;
		private List<Transfer> _transfers;
		private List<Withdrawal> _withdrawals;

		/// <summary>
		/// The engine is created lazily on the first sync; the factory may return null, and then
		/// the sync is skipped.
		/// </summary>
		private readonly Func<ISyncEngine> _syncEngineFunc;
		private ISyncEngine _syncEngine;

		/// <summary>
		/// Target unit for NormalizeAmount in every balance and total this class computes.
		/// </summary>
		public bool UseMetric { get; }

		public MilkBankStateManager(
			Guid userId,
			Guid familyId,
			bool useMetric,
			IFamilyEntityStore<InventoryItem> inventoryStore,
			IFamilyEntityStore<Transfer> transferStore,
			IFamilyEntityStore<Withdrawal> withdrawalStore,
			IMilkBankSettingsStore milkBankSettingsStore,
			Func<ISyncEngine> syncEngineFunc)
		{
			_userId = userId;
			_familyId = familyId;

			_inventoryStore = inventoryStore;
			_transferStore = transferStore;
			_withdrawalStore = withdrawalStore;
			_milkBankSettingsStore = milkBankSettingsStore;

			_syncEngineFunc = syncEngineFunc;
			UseMetric = useMetric;
		}

		/// <summary>
		/// The order is required: items are loaded and reset first, then transfers subtract from
		/// them, then withdrawals take what is left.
		/// </summary>
		public async Task RefreshStateFromStores()
		{
			// Retrieve all entities from the cache and sort them appropriately as we start to build the data model
			_inventoryItems = (await _inventoryStore.LoadAllAsync().ConfigureAwait(false)).ToEnumerable().ToList();
			// Every balance starts from the full deposit; everything below only subtracts from it.
			foreach (var inventoryItem in _inventoryItems)
				inventoryItem.Balance = inventoryItem.DepositAmount;

			_transfers = (await _transferStore.LoadAllAsync().ConfigureAwait(false)).ToEnumerable().ToList();
			_withdrawals = (await _withdrawalStore.LoadAllAsync().ConfigureAwait(false)).ToEnumerable().ToList();

			// Flesh out the reference objects for all transfers and withdrawals so we have the actual inventory items available
			foreach (var transfer in _transfers)
			{
				// A full transfer moves whole items, so it changes no balance; it only links
				// display items and adds each amount, converted to the display unit, to the
				// transfer's total.
				if (transfer.TransferType == InventoryTransferTypeEnum.Full)
				{
					foreach (var item in transfer.FullInventoryItems)
					{
						var foundInventory = _inventoryItems.FirstOrDefault(i => i.Id == item.InventoryItemId);
						if (foundInventory != null)
						{
							item.InventoryItemForDisplay = foundInventory;
							transfer.TotalAmount += MathHelpers.NormalizeAmount(item.Amount, foundInventory.IsMetric, UseMetric);
						}
					}
				}

				if (transfer.TransferType == InventoryTransferTypeEnum.Partial)
				{
					foreach (var partialItem in transfer.PartialInventoryItems)
					{
						var sourceItem = _inventoryItems.FirstOrDefault(i => i.Id == partialItem.SourceInventoryItemId);
						if (sourceItem != null)
						{
							partialItem.SourceInventoryItemForDisplay = sourceItem;
							// Only the source is reduced, because the target was saved with
							// DepositAmount equal to the moved amount. Example: a source deposited
							// at 10 with 4 moved has a balance of 6, and the target has 4.
							sourceItem.Balance -= partialItem.TargetAmount;
							// Using <= rather than == also marks an item as withdrawn when it is
							// overdrawn.
							if (sourceItem.Balance <= 0)
								sourceItem.IsFullyWithdrawn = true;
						}
						var targetItem = _inventoryItems.FirstOrDefault(i => i.Id == partialItem.TargetInventoryItemId);
						if (targetItem != null)
						{
							partialItem.TargetInventoryItemForDisplay = targetItem;
							// The total uses the target's unit, which TransferPartialItem copies
							// from the source.
							transfer.TotalAmount += MathHelpers.NormalizeAmount(partialItem.TargetAmount, targetItem.IsMetric, UseMetric);
						}
					}
				}
			}

			// Withdrawals are applied in the order they were recorded, so an individual withdrawal
			// counts only what earlier bulk withdrawals left in the item.
			foreach (var withdrawal in _withdrawals.OrderBy(w => w.CreatedOn))
			{
				// An individual withdrawal empties the item, whatever balance remains at this
				// point in the sequence.
				foreach (var withdrawItem in withdrawal.InventoryIndividualItems)
				{
					var foundInventory = _inventoryItems.FirstOrDefault(i => i.Id == withdrawItem.InventoryItemId);
					if (foundInventory != null)
					{
						withdrawItem.InventoryItemForDisplay = foundInventory;
						// The total counts the remaining balance, so an item already partly
						// transferred or withdrawn adds only what was actually left in it.
						withdrawal.TotalAmount += MathHelpers.NormalizeAmount(foundInventory.Balance, foundInventory.IsMetric, UseMetric);

						// Zeroing here means a later withdrawal of the same item adds nothing.
						// Example: deposit 8, then an earlier bulk withdrawal of 3, and this
						// withdrawal adds 5.
						foundInventory.Balance = 0;
						foundInventory.IsFullyWithdrawn = true;
					}
				}
				foreach (var withdrawItem in withdrawal.InventoryBulkItems)
				{
					var foundInventory = _inventoryItems.FirstOrDefault(i => i.Id == withdrawItem.InventoryItemId);
					if (foundInventory != null)
					{
						withdrawItem.InventoryItemForDisplay = foundInventory;
						// A bulk withdrawal subtracts the requested amount, and its total counts
						// that amount even if it exceeds the remaining balance.
						foundInventory.Balance -= withdrawItem.Amount;

						if (foundInventory.Balance <= 0)
							foundInventory.IsFullyWithdrawn = true;

						withdrawal.TotalAmount += MathHelpers.NormalizeAmount(withdrawItem.Amount, foundInventory.IsMetric, UseMetric);
					}
				}
			}
		}

		/// <summary>
		/// Counts all items, so a bank whose items are all fully withdrawn is not reported as
		/// empty.
		/// </summary>
		public bool IsBankEmpty()
		{
			return _inventoryItems.Count == 0;
		}

		public decimal GetBalance(InventoryLocationEnum location)
		{
			// All means every location. Fully withdrawn items are left out even if their
			// balance is not exactly zero, and each balance is converted to the display unit
			// before summing.
			return _inventoryItems.Where(i =>
				!i.IsFullyWithdrawn &&
				(location == InventoryLocationEnum.All || i.Location == location)
			).Sum(i => MathHelpers.NormalizeAmount(i.Balance, i.IsMetric, UseMetric));
		}

		/// <summary>
		/// Together with GetForDonationBalance this splits the available items by IsForDonation, so
		/// both sums add up to GetBalance(All).
		/// </summary>
		public decimal GetForBabyBalance()
		{
			return _inventoryItems.Where(i => !i.IsFullyWithdrawn && !i.IsForDonation).Sum(i => MathHelpers.NormalizeAmount(i.Balance, i.IsMetric, UseMetric));
		}

		public decimal GetForDonationBalance()
		{
			return _inventoryItems.Where(i => !i.IsFullyWithdrawn && i.IsForDonation).Sum(i => MathHelpers.NormalizeAmount(i.Balance, i.IsMetric, UseMetric));
		}

		/// <summary>
		/// The new item's balance exists only after the refresh, which is why the refresh follows
		/// the save.
		/// </summary>
		public async Task DepositItem(InventoryItem inventoryItem)
		{
			inventoryItem.FamilyId = _familyId;
			inventoryItem.LastUpdatedOn = DateTime.Now;

			await _inventoryStore.SaveAsync(inventoryItem);

			await RefreshStateFromStores();
			SendStateChangedMessages();
		}

		public InventoryItem GetInventoryItem(Guid id)
		{
			// Returns null when no loaded item has that id.
			return _inventoryItems.FirstOrDefault(i => i.Id == id);
		}

		/// <summary>
		/// Each entry records the item's current balance, not its deposit, and the expiry shifted
		/// by ExpirationAdjustmentMonths; the moved items are then updated and saved one by one.
		/// </summary>
		public async Task TransferFullItems(Transfer transferRequest, IList<InventoryItem> inventoryItems)
		{
			transferRequest.FamilyId = _familyId;
			transferRequest.TransferType = InventoryTransferTypeEnum.Full;
			transferRequest.CreatedByUserId = _userId;
			transferRequest.CreatedOn = DateTime.Now;
			transferRequest.FullInventoryItems.ClearWithAddRange(inventoryItems.Select(i => new TransferFullItem
			{
				InventoryItemId = i.Id,
				Amount = i.Balance,
				PreviousExpiresOn = i.ExpiresOn,
				NewExpiresOn = i.ExpiresOn.AddMonths(transferRequest.ExpirationAdjustmentMonths)
			}));
			// Cleared so that a refresh treats this record only as a full transfer.
			transferRequest.PartialInventoryItems.Clear();

			await _transferStore.SaveAsync(transferRequest);
			// The refresh below replaces this list anyway, but adding the transfer keeps it
			// visible to other callers until then.
			_transfers.Add(transferRequest);
			foreach (var transferItem in transferRequest.FullInventoryItems)
			{
				var foundInventory = _inventoryItems.FirstOrDefault(i => i.Id == transferItem.InventoryItemId);
				if (foundInventory != null)
				{
					foundInventory.LastUpdatedOn = DateTime.Now;
					foundInventory.Location = transferRequest.TransferToLocation;
					// The location and timestamp are saved in any case; the expiry changes only
					// for a non-zero adjustment.
					if (transferRequest.ExpirationAdjustmentMonths != 0)
						foundInventory.ExpiresOn = foundInventory.ExpiresOn.AddMonths(transferRequest.ExpirationAdjustmentMonths);
					await _inventoryStore.SaveAsync(foundInventory);
				}
			}

			await RefreshStateFromStores();
			SendStateChangedMessages();
		}

		/// <summary>
		/// The source item itself is not saved; its reduced balance comes from the partial entry on
		/// the next refresh. The target's ExpiresOn is not set here, so it is taken from the
		/// caller's object.
		/// </summary>
		public async Task TransferPartialItem(Transfer transferRequest, InventoryItem sourceItem, decimal transferAmount, InventoryItem targetItem)
		{
			// Setup the new inventory item and save it to the store
			targetItem.FamilyId = sourceItem.FamilyId;
			targetItem.CreatedOn = DateTime.Now;
			targetItem.CreatedByUserId = _userId;
			targetItem.LastUpdatedOn = DateTime.Now;
			targetItem.DepositedOn = sourceItem.DepositedOn; // We want to maintain the original deposit date
			targetItem.DepositAmount = transferAmount;
			targetItem.IsMetric = sourceItem.IsMetric;
			targetItem.Type = sourceItem.Type;
			targetItem.Location = transferRequest.TransferToLocation;
			await _inventoryStore.SaveAsync(targetItem);

			// Setup the transfer request and save it to the store
			transferRequest.FullInventoryItems.Clear();
			transferRequest.PartialInventoryItems.Clear();
			transferRequest.PartialInventoryItems.Add(new TransferPartialItem
			{
				SourceInventoryItemId = sourceItem.Id,
				SourceOriginalAmount = sourceItem.DepositAmount,
				SourceExpiresOn = sourceItem.ExpiresOn,
				TargetInventoryItemId = targetItem.Id,
				TargetAmount = transferAmount,
				TargetExpiresOn = targetItem.ExpiresOn
			});
			transferRequest.FamilyId = _familyId;
			transferRequest.TransferType = InventoryTransferTypeEnum.Partial;
			transferRequest.CreatedByUserId = _userId;
			transferRequest.CreatedOn = DateTime.Now;
			await _transferStore.SaveAsync(transferRequest);

			await RefreshStateFromStores();
			SendStateChangedMessages();
		}

		public async Task WithdrawIndividualItems(Withdrawal withdrawalRequest, IList<InventoryItem> inventoryItems)
		{
			withdrawalRequest.FamilyId = _familyId;
			withdrawalRequest.CreatedByUserId = _userId;
			withdrawalRequest.CreatedOn = DateTime.Now;
			// Only item ids are stored; the amount taken is worked out on refresh from each item's
			// remaining balance.
			withdrawalRequest.InventoryIndividualItems.ClearWithAddRange(inventoryItems.Select(i => new WithdrawalIndividualItem
			{
				InventoryItemId = i.Id
			}));

			await _withdrawalStore.SaveAsync(withdrawalRequest);

			await RefreshStateFromStores();
			SendStateChangedMessages();
		}

		/// <summary>
		/// The amount is kept in the item's own unit and converted only when totals are computed.
		/// </summary>
		public async Task WithdrawBulkItem(Withdrawal withdrawalRequest, InventoryItem selectedBulkItem, decimal bulkAmountToWithdraw)
		{
			withdrawalRequest.FamilyId = _familyId;
			withdrawalRequest.CreatedByUserId = _userId;
			withdrawalRequest.CreatedOn = DateTime.Now;
			withdrawalRequest.InventoryBulkItems.Clear();
			withdrawalRequest.InventoryBulkItems.Add(new WithdrawalBulkItem
			{
				InventoryItemId = selectedBulkItem.Id,
				Amount = bulkAmountToWithdraw
			});

			await _withdrawalStore.SaveAsync(withdrawalRequest);

			await RefreshStateFromStores();
			SendStateChangedMessages();
		}

		public DateTime GetFirstDepositDate()
		{
			// Returns the current time for an empty bank, so callers always get a date.
			return _inventoryItems.Count == 0 ? DateTime.Now : _inventoryItems.Min(i => i.DepositedOn);
		}

		public DateTime GetFirstTransferDate()
		{
			return _transfers.Count == 0 ? DateTime.Now : _transfers.Min(i => i.TransferredOn);
		}

		public DateTime GetFirstWithdrawalDate()
		{
			return _withdrawals.Count == 0 ? DateTime.Now : _withdrawals.Min(i => i.WithdrawnOn);
		}

		public List<InventoryItem> GetAllAvailableInventoryItems()
		{
			// Returns a new list holding the same item objects, with balances as of the last
			// refresh.
			return _inventoryItems.Where(i => !i.IsFullyWithdrawn).ToList();
		}

		public List<Withdrawal> GetAllWithdrawals()
		{
			return _withdrawals.ToList();
		}

		public List<Transfer> GetAllTransfers()
		{
			return _transfers.ToList();
		}

		/// <summary>
		/// Pulls server changes for each entity type, pushes local changes, and refreshes and
		/// announces the state only when the pull changed local data.
		/// </summary>
		public async Task SyncMilkBankWithServer()
		{
			// Without an engine the whole sync is skipped silently.
			if (!VerifySyncEngineExists())
				return;

			// Retrieve the list of all known entities from the server to find out what we need to do
			var syncEntities = await _syncEngine.GetEntitySyncInfoListFromServer().ConfigureAwait(false);

			// Pull changes from the server as appropriate
			SyncQueryResponse<MilkBankSettings> serverSettings = null;
			var serverInventory = await GetAndProcessFamilyEntitiesFromServerAsNeeded(syncEntities, _inventoryStore).ConfigureAwait(false);
			var serverTransfers = await GetAndProcessFamilyEntitiesFromServerAsNeeded(syncEntities, _transferStore).ConfigureAwait(false);
			var serverWithdrawal = await GetAndProcessFamilyEntitiesFromServerAsNeeded(syncEntities, _withdrawalStore).ConfigureAwait(false);
			// Settings are fetched as a global entity rather than a family entity, under the same
			// DoNotPerformSync check.
			if (syncEntities.Exists(s => s.TypeOfEntity == typeof(MilkBankSettings) && !s.DoNotPerformSync))
				serverSettings = await _syncEngine.GetAndProcessGlobalEntitiesFromServer(_milkBankSettingsStore).ConfigureAwait(false);

			// Send any local changes up to the server as well
			await _syncEngine.SendEntitiesToCloudAsync(_inventoryStore).ConfigureAwait(false);
			await _syncEngine.SendEntitiesToCloudAsync(_transferStore).ConfigureAwait(false);
			await _syncEngine.SendEntitiesToCloudAsync(_withdrawalStore).ConfigureAwait(false);
			await _syncEngine.SendEntitiesToCloudAsync(_milkBankSettingsStore).ConfigureAwait(false);

			// Handle if we may have pulled new changes from the server down
			if ((serverInventory != null && serverInventory.WasLocalUpdatedFromServer) ||
			    (serverTransfers != null && serverTransfers.WasLocalUpdatedFromServer) ||
			    (serverWithdrawal != null && serverWithdrawal.WasLocalUpdatedFromServer) ||
			    (serverSettings != null && serverSettings.WasLocalUpdatedFromServer))
			{
				// Refresh our state data if we're sending out that the state was updated from the server
				// This needs to happen before we send the state change message below!
				await RefreshStateFromStores().ConfigureAwait(false);

				// The true flag marks a change that came from the server, unlike the false sent by
				// SendStateChangedMessages.
				Messenger.Default.Send(new MilkBankStateChangedMessage(_familyId, true));
			}
		}

		/// <summary>
		/// Returns null when the server list has no entry for T or marks it DoNotPerformSync, so
		/// callers must check for null before reading WasLocalUpdatedFromServer.
		/// </summary>
		private async Task<SyncQueryResponse<T>> GetAndProcessFamilyEntitiesFromServerAsNeeded<T>(List<IEntitySyncInfo> syncEntities, IFamilyEntityStore<T> entityStore) where T : IFamilyEntity
		{
			SyncQueryResponse<T> returningResponse = null;
			if (syncEntities.Exists(s => s.TypeOfEntity == typeof(T) && !s.DoNotPerformSync))
				returningResponse = await _syncEngine.GetAndProcessFamilyEntitiesFromServer(entityStore).ConfigureAwait(false);

			return returningResponse;
		}


		/// <summary>
		/// Called only after a local change and a refresh: the false flag marks a local origin, and
		/// the second message asks for a cloud sync.
		/// </summary>
		private void SendStateChangedMessages()
		{
			Messenger.Default.Send(new MilkBankStateChangedMessage(_familyId, false));
			// Sync them with the cloud automatically after delivering any local updates
			Messenger.Default.Send(new SyncMilkBankMessage());
		}

		/// <summary>
		/// Once a non-null engine is obtained it is cached; while the factory returns null, each
		/// call tries again.
		/// </summary>
		private bool VerifySyncEngineExists()
		{
			if (_syncEngine != null)
				return true;

			_syncEngine = _syncEngineFunc.Invoke();
			return _syncEngine != null;
		}
	}
}
