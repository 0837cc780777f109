/*
 * Backs the milk-bank goal screen, pairing the all-locations balance with a goal manager's
 * calculated figures. Construction starts a store reload followed by RefreshBalances. Each later
 * MilkBankStateChangedMessage reruns RefreshBalances on the dispatcher, which also recalculates
 * the goal.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
    public class MilkBankGoalViewModel : BrimebexViewModelBase
    {
        private readonly IMilkBankStateManager _milkBankStateManager;
        private MilkBankGoalManager _goalManager;

        /// <summary>
        /// PrepData's task is not awaited, so the constructor returns and messages are registered
        /// while loading may still be running.
        /// </summary>
        public MilkBankGoalViewModel(INavigationService navigationService, IMilkBankStateManager milkBankStateManager, MilkBankGoalManager goalManager) : base(navigationService)
        {
            this._milkBankStateManager = milkBankStateManager;
            this._goalManager = goalManager;
            this.PrepData();
            this.RegisterMessages();
        }
        
        private void RegisterMessages()
        {
            // Registered against this instance. Each message queues both a balance refresh and a
            // goal recalculation.
            Messenger.Default.Register<MilkBankStateChangedMessage>(this, m =>
            {
                GlobalServices.DispatcherService.BeginInvoke(async () => await this.RefreshBalances());
            });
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

        private decimal _totalBalance;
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

        /// <summary>
        /// The setter for TotalBalance also raises a change for this string, so a binding to it
        /// updates when the balance changes.
        /// </summary>
        public string TotalBalanceAsString => this.TotalBalance.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + (this._milkBankStateManager.UseMetric 
                                                  ? Locale_Shared.FluidMillilitersSuffix
                                                  : Locale_Shared.FluidOuncesSuffix);


        private async Task PrepData()
        {
            // IsBusy stays true across the store reload and the refresh that reads the reloaded
            // state.
            this.IsBusy = true;
            await this._milkBankStateManager.RefreshStateFromStores();
            await this.RefreshBalances();
            this.IsBusy = false;
        }

        private async Task RefreshBalances()
        {
            // This total is the balance over all locations, whereas the goal manager sums only the
            // freezer and deep-freezer balances.
            this.TotalBalance = this._milkBankStateManager.GetBalance(InventoryLocationEnum.All);
            await this.GoalManager.RefreshCalculations();
        }
    }
}
