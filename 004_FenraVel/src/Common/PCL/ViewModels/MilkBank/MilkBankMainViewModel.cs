/*
 * Drives the main milk-bank screen. It shows freezer and deep-freezer balances and their sum, the
 * for-baby and for-donation balances, and a goal manager's figures. The constructor starts
 * PrepData, which reloads the state manager from its stores and then runs RefreshBalances. Each
 * MilkBankStateChangedMessage later reruns RefreshBalances through the dispatcher. RefreshBalances
 * reads every figure from the state manager, sets the properties, and finally awaits the goal
 * recalculation. Each amount string appends a millilitre or fluid-ounce suffix chosen by the state
 * manager's UseMetric.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
    public class MilkBankMainViewModel : BrimebexViewModelBase
    {
        private readonly IMilkBankStateManager _milkBankStateManager;
        private bool _isBankEmpty;
        private decimal _freezerBalance;
        private decimal _deepFreezerBalance;
        private decimal _forBabyBalance;
        private decimal _forDonationBalance;
        private decimal _totalBalance;
        private bool _isUsingMultipleLocations;
        private bool _hasForBabyAndDonationBalances;
        private MilkBankGoalManager _goalManager;

        /// <summary>
        /// PrepData's task is not awaited, so the constructor returns and messages are registered
        /// while loading may still be running.
        /// </summary>
        public MilkBankMainViewModel(INavigationService navigationService, IMilkBankStateManager milkBankStateManager, MilkBankGoalManager goalManager) : base(navigationService)
        {
            this._milkBankStateManager = milkBankStateManager;
            this._goalManager = goalManager;
            this.PrepData();
            this.RegisterMessages();
        }
        
        private void RegisterMessages()
        {
            // Every state-change message queues a full RefreshBalances on the dispatcher service,
            // including the goal recalculation.
            Messenger.Default.Register<MilkBankStateChangedMessage>(this, m =>
            {
                GlobalServices.DispatcherService.BeginInvoke(async () => await this.RefreshBalances());
            });
        }

        public bool IsBankEmpty
        {
            get => this._isBankEmpty;
            set
            {
                if (value == this._isBankEmpty) return;
                this._isBankEmpty = value;
                this.RaisePropertyChanged();
            }
        }
        /// <summary>
        /// The setter also notifies FreezerBalanceAsString, because that string is computed from
        /// this value and has no setter. Each balance setter below follows the same pattern.
        /// </summary>
        public decimal FreezerBalance
        {
            get => this._freezerBalance;
            set
            {
                if (value == this._freezerBalance) return;
                this._freezerBalance = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(this.FreezerBalanceAsString));
            }
        }
        /// <summary>
        /// The suffix follows the state manager's UseMetric at the moment the string is read, not
        /// the goal manager's IsMetric.
        /// </summary>
        public string FreezerBalanceAsString => this.FreezerBalance.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + (this._milkBankStateManager.UseMetric 
            ? Locale_Shared.FluidMillilitersSuffix 
            : Locale_Shared.FluidOuncesSuffix);


        public decimal DeepFreezerBalance
        {
            get => this._deepFreezerBalance;
            set
            {
                if (value == this._deepFreezerBalance) return;
                this._deepFreezerBalance = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(this.DeepFreezerBalanceAsString));
            }
        }
        public string DeepFreezerBalanceAsString => this.DeepFreezerBalance.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + (this._milkBankStateManager.UseMetric 
            ? Locale_Shared.FluidMillilitersSuffix
            : Locale_Shared.FluidOuncesSuffix);

        public decimal ForBabyBalance
        {
            get => this._forBabyBalance;
            set
            {
                if (value == this._forBabyBalance) return;
                this._forBabyBalance = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(this.ForBabyBalanceAsString));
            }
        }
        public string ForBabyBalanceAsString => this.ForBabyBalance.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + (this._milkBankStateManager.UseMetric 
            ? Locale_Shared.FluidMillilitersSuffix
            : Locale_Shared.FluidOuncesSuffix);

        public decimal ForDonationBalance
        {
            get => this._forDonationBalance;
            set
            {
                if (value == this._forDonationBalance) return;
                this._forDonationBalance = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(this.ForDonationBalanceAsString));
            }
        }
        public string ForDonationBalanceAsString => this.ForDonationBalance.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + (this._milkBankStateManager.UseMetric 
            ? Locale_Shared.FluidMillilitersSuffix
            : Locale_Shared.FluidOuncesSuffix);

        /// <summary>
        /// RefreshBalances sets this to freezer plus deep freezer only, unlike the goal screen's
        /// total, which covers all locations.
        /// </summary>
        public decimal TotalBalance
        {
            get => this._totalBalance;
            set
            {
                if (value == this._totalBalance) return;
                this._totalBalance = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(this.TotalBalanceAsString));
            }
        }
        public string TotalBalanceAsString => TotalBalance.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + (this._milkBankStateManager.UseMetric 
            ? Locale_Shared.FluidMillilitersSuffix
            : Locale_Shared.FluidOuncesSuffix);

        /// <summary>
        /// True only when both the freezer and the deep freezer hold a positive balance.
        /// </summary>
        public bool IsUsingMultipleLocations
        {
            get => this._isUsingMultipleLocations;
            set
            {
                if (value == this._isUsingMultipleLocations) return;
                this._isUsingMultipleLocations = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True only when both the for-baby and the for-donation balances are positive.
        /// </summary>
        public bool HasForBabyAndDonationBalances
        {
            get => this._hasForBabyAndDonationBalances;
            set
            {
                if (value == this._hasForBabyAndDonationBalances) return;
                this._hasForBabyAndDonationBalances = value;
                this.RaisePropertyChanged();
            }
        }

        public MilkBankGoalManager GoalManager
        {
            get => this._goalManager;
            set
            {
                if (value == this._goalManager) return;
                this._goalManager = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// IsBusy stays true across the store reload and the whole refresh, including the goal
        /// recalculation.
        /// </summary>
        private async Task PrepData()
        {
            this.IsBusy = true;
            await this._milkBankStateManager.RefreshStateFromStores();
            await this.RefreshBalances();
            this.IsBusy = false;
        }

        private async Task RefreshBalances()
        {
            // Emptiness comes directly from the state manager, not from the balances read below.
            this.IsBankEmpty = this._milkBankStateManager.IsBankEmpty();
            this.FreezerBalance = this._milkBankStateManager.GetBalance(InventoryLocationEnum.Freezer);
            this.DeepFreezerBalance = this._milkBankStateManager.GetBalance(InventoryLocationEnum.DeepFreezer);
            // Sums the two properties just assigned, so it must come after them. For example, 300
            // + 200 gives 500.
            this.TotalBalance = this.FreezerBalance + this.DeepFreezerBalance;
            this.IsUsingMultipleLocations = this.FreezerBalance > 0 && this.DeepFreezerBalance > 0;
            this.ForBabyBalance = this._milkBankStateManager.GetForBabyBalance();
            this.ForDonationBalance = this._milkBankStateManager.GetForDonationBalance();
            this.HasForBabyAndDonationBalances = this.ForBabyBalance > 0 && this.ForDonationBalance > 0;
            // Goal figures are recalculated last, after every balance here has been set. The goal
            // manager reads its own freezer balances from the state manager.
            await this.GoalManager.RefreshCalculations();
        }
    }

}
