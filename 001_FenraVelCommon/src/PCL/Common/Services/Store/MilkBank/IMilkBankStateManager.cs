/*
 * Declares the contract for milk bank state: balances by location and by purpose, deposits,
 * transfers and withdrawals of inventory items, history lists and first dates, and refreshing from
 * stores or syncing with a server. Mutating and loading members return Task, while balance, lookup
 * and history queries return values directly.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using FenraVel.Models.MilkBank;
using FenraVel.Models.Enums.MilkBank;

namespace FenraVel.Common.PCL.Common.Services.Store.MilkBank
{
    public interface IMilkBankStateManager
    {
        bool UseMetric { get; }

        bool IsBankEmpty();

        Task RefreshStateFromStores();

        decimal GetBalance(InventoryLocationEnum location);

        decimal GetForBabyBalance();

        decimal GetForDonationBalance();

        Task DepositItem(InventoryItem inventoryItem);

        InventoryItem GetInventoryItem(Guid id);

        Task TransferFullItems(Transfer transferRequest, IList<InventoryItem> inventoryItems);

        /// <summary>
        /// Moves only an amount from one source item into a target item, unlike TransferFullItems,
        /// which takes whole items as a list.
        /// </summary>
        Task TransferPartialItem(Transfer transferRequest, InventoryItem sourceItem, decimal transferAmount, InventoryItem targetItem);

        Task WithdrawIndividualItems(Withdrawal withdrawalRequest, IList<InventoryItem> inventoryItems);

        Task WithdrawBulkItem(Withdrawal withdrawalRequest, InventoryItem selectedBulkItem, decimal bulkAmountToWithdraw);

        DateTime GetFirstDepositDate();

        DateTime GetFirstTransferDate();

        DateTime GetFirstWithdrawalDate();

        List<InventoryItem> GetAllAvailableInventoryItems();

        List<Transfer> GetAllTransfers();

        List<Withdrawal> GetAllWithdrawals();

        Task SyncMilkBankWithServer();
    }
}
