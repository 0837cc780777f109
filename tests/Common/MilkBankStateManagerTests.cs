/*
 * Records deposits, transfers and withdrawals in a MilkBankStateManager and checks the balances
 * per location and per item. Every manager from NewManager uses family stores over one
 * FileStoreService and one family id, so a second manager reads what the first one wrote. Each
 * test calls RefreshStateFromStores before using a manager. A reopened manager shows that balances
 * are worked out again from the saved records, not stored themselves.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalbeTro.Android.Services.Data;
using FenraVel.Common.PCL.Common.Services.Store;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;
using Xunit;

namespace DalbeTro.Tests.Common
{
    /// <summary>
    /// The milk bank's balances as deposits, transfers and withdrawals are recorded: kept in the
    /// family's stores and rebuilt from them.
    /// </summary>
    public class MilkBankStateManagerTests
    {
        /// <summary>
        /// xUnit makes a new class instance per test, so every test gets its own family id and its
        /// own records.
        /// </summary>
        private readonly Guid _familyId = Guid.NewGuid();
        private readonly FileStoreService _fileStore = new FileStoreService(new SerializerService());

        private MilkBankStateManager NewManager()
        {
            // Each manager gets a new first Guid, but the same family id and file store, so
            // reopening sees the same records.
            return new MilkBankStateManager(Guid.NewGuid(), _familyId, true,
                new FamilyEntityStore<InventoryItem>(_fileStore, _familyId),
                new FamilyEntityStore<Transfer>(_fileStore, _familyId),
                new FamilyEntityStore<Withdrawal>(_fileStore, _familyId),
                new MilkBankSettingsStore(_fileStore),
                () => null);
        }

        /// <summary>
        /// A metric deposit made today that expires in six months.
        /// </summary>
        private static InventoryItem Milk(decimal amount, InventoryLocationEnum location, bool forDonation = false)
        {
            return new InventoryItem
            {
                DepositAmount = amount, IsMetric = true, Location = location, IsForDonation = forDonation,
                DepositedOn = DateTime.Today, ExpiresOn = DateTime.Today.AddMonths(6)
            };
        }

        [Fact]
        public async Task DepositsAndTransfersMoveTheBalanceAndExpiry()
        {
            var bank = NewManager();
            // The state is loaded from the empty stores before anything is deposited.
            await bank.RefreshStateFromStores();
            Assert.True(bank.IsBankEmpty());

            var a = Milk(100, InventoryLocationEnum.Freezer);
            var b = Milk(50, InventoryLocationEnum.Freezer);
            await bank.DepositItem(a);
            await bank.DepositItem(b);
            await bank.DepositItem(Milk(30, InventoryLocationEnum.DeepFreezer, forDonation: true));

            // 100 + 50 + 30 = 180 in all; the 30 marked for donation is left out of the for-baby
            // balance (150).
            Assert.Equal(180, bank.GetBalance(InventoryLocationEnum.All));
            Assert.Equal(150, bank.GetForBabyBalance());
            Assert.Equal(30, bank.GetForDonationBalance());

            // A full transfer moves the item and pushes its expiry out.
            await bank.TransferFullItems(new Transfer { TransferToLocation = InventoryLocationEnum.DeepFreezer, ExpirationAdjustmentMonths = 3 }, new[] { bank.GetInventoryItem(b.Id) });
            // b's 50 moves out of the freezer: 150 - 50 = 100, and the deep freezer holds 30 + 50
            // = 80.
            Assert.Equal(100, bank.GetBalance(InventoryLocationEnum.Freezer));
            Assert.Equal(80, bank.GetBalance(InventoryLocationEnum.DeepFreezer));
            // Six months from the deposit plus the 3-month adjustment gives nine months.
            Assert.Equal(DateTime.Today.AddMonths(9), bank.GetInventoryItem(b.Id).ExpiresOn);

            // A partial transfer splits 40 off into a new item; the source keeps the rest.
            var split = Milk(0, InventoryLocationEnum.Unknown);
            // Moves 40 of a into the split item, which is placed at the deep freezer.
            await bank.TransferPartialItem(new Transfer { TransferToLocation = InventoryLocationEnum.DeepFreezer }, bank.GetInventoryItem(a.Id), 40, split);
            Assert.Equal(60, bank.GetInventoryItem(a.Id).Balance);
            Assert.Equal(60, bank.GetBalance(InventoryLocationEnum.Freezer));
            // The deep freezer now holds 80 + 40 = 120.
            Assert.Equal(120, bank.GetBalance(InventoryLocationEnum.DeepFreezer));
        }

        [Fact]
        public async Task WithdrawalsEmptyItemsAndTheStateIsRebuiltFromTheStores()
        {
            var bank = NewManager();
            await bank.RefreshStateFromStores();
            var a = Milk(100, InventoryLocationEnum.Freezer);
            var c = Milk(30, InventoryLocationEnum.Freezer);
            await bank.DepositItem(a);
            await bank.DepositItem(c);

            // A bulk withdrawal of 25 from a leaves 100 - 25 = 75.
            await bank.WithdrawBulkItem(new Withdrawal { Location = InventoryLocationEnum.Freezer }, bank.GetInventoryItem(a.Id), 25);
            Assert.Equal(75, bank.GetInventoryItem(a.Id).Balance);

            // An individual withdrawal takes the whole of c (30).
            await bank.WithdrawIndividualItems(new Withdrawal { Location = InventoryLocationEnum.Freezer }, new[] { bank.GetInventoryItem(c.Id) });
            // Withdrawing the remaining 75 empties a.
            await bank.WithdrawBulkItem(new Withdrawal { Location = InventoryLocationEnum.Freezer }, bank.GetInventoryItem(a.Id), 75);

            // Once both items are empty, none is listed as available.
            Assert.Empty(bank.GetAllAvailableInventoryItems());
            Assert.Equal(0, bank.GetBalance(InventoryLocationEnum.All));

            // Balances are not stored: a fresh manager works them out again from the records.
            var reopened = NewManager();
            await reopened.RefreshStateFromStores();
            // The bank is not empty because records exist, even though the balance is 0.
            Assert.False(reopened.IsBankEmpty());
            Assert.Equal(0, reopened.GetBalance(InventoryLocationEnum.All));
            // The reopened manager sees all three withdrawals.
            Assert.Equal(3, reopened.GetAllWithdrawals().Count);
        }

        [Fact]
        public async Task AnIndividualWithdrawalCountsOnlyWhatWasLeftInTheItem()
        {
            var bank = NewManager();
            await bank.RefreshStateFromStores();
            var a = Milk(100, InventoryLocationEnum.Freezer);
            await bank.DepositItem(a);
            // a goes from 100 to 60 after the 40 split off, then to 35 after the 25 withdrawn.
            await bank.TransferPartialItem(new Transfer { TransferToLocation = InventoryLocationEnum.DeepFreezer }, bank.GetInventoryItem(a.Id), 40, Milk(0, InventoryLocationEnum.Unknown));
            await bank.WithdrawBulkItem(new Withdrawal { Location = InventoryLocationEnum.Freezer }, bank.GetInventoryItem(a.Id), 25);

            // Ids decide the order the stores list records in; the total must not depend on it.
            for (var i = 0; i < 4; i++)
                await bank.WithdrawBulkItem(new Withdrawal { Location = InventoryLocationEnum.Freezer }, bank.GetInventoryItem(a.Id), 1);
            // The four 1-unit withdrawals leave 31 in a, which this individual withdrawal takes in
            // full.
            var individual = new Withdrawal { Location = InventoryLocationEnum.Freezer };
            await bank.WithdrawIndividualItems(individual, new[] { bank.GetInventoryItem(a.Id) });

            var reopened = NewManager();
            await reopened.RefreshStateFromStores();
            // 100 - 40 - 25 - 4 = 31; the total stays right no matter which order the rebuilt
            // records are listed in.
            Assert.Equal(31, reopened.GetAllWithdrawals().Single(w => w.Id == individual.Id).TotalAmount);
            // Only the 40 split into the deep freezer is left, because a is empty.
            Assert.Equal(40, reopened.GetBalance(InventoryLocationEnum.All));
        }
    }
}
