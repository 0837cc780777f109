/*
 * Backs a form that records a milk deposit into freezer or deep freezer inventory, either as a new
 * item or as an edit of an existing one. The constructor starts an unawaited load that refreshes
 * the state manager, caches both location balances and reads the family's settings while IsBusy is
 * set. The edited InventoryItem is created lazily, and its change notifications drive the balance
 * display and the expiry date. GoodForMonths and the item's ExpiresOn are kept in step in both
 * directions, with two flag fields stopping each update from echoing back. Saving runs validation
 * prompts, deposits through the state manager, links an optional pumping record, navigates back
 * and, when editing, copies the result into the original item.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using FenraVel.Common.Services;
using FenraVel.Common.Helpers;

using FenraVel.Resx.MilkBank;
using FenraVel.Resx.Shared;

using FenraVel.Models.Setting;
using FenraVel.Models.Setting.MilkBank;
using FenraVel.Models.MilkBank;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums.MilkBank;

using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.DailyActivity;

using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;

using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
    public class MilkBankDepositViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Supplies the creator id for new items built in CreateNewInventoryItem.
        /// </summary>
        private readonly User _user;
        /// <summary>
        /// Selects which family's milk bank settings PrepData loads.
        /// </summary>
        private readonly Guid _familyId;

        private readonly IMilkBankStateManager _milkBankStateManager;
        private readonly IMilkBankSettingsStore _milkBankSettingsStore;
        /// <summary>
        /// Holds the pumping history list whose in-memory entry is patched after a pumping is
        /// linked to a deposit.
        /// </summary>
        private readonly PumpingViewModel _pumpingViewModel;
        private readonly IFamilyActivityStore<Pumping> _pumpingStore;

        public MilkBankDepositViewModel(INavigationService navigationService, User user, Guid familyId, 
            IMilkBankStateManager milkBankStateManager, IMilkBankSettingsStore milkBankSettingsStore, 
            PumpingViewModel pumpingViewModel, IFamilyActivityStore<Pumping> pumpingStore) : base(navigationService)
        {
            _user = user;
            _familyId = familyId;

            _milkBankStateManager = milkBankStateManager;
            _milkBankSettingsStore = milkBankSettingsStore;
            _pumpingViewModel = pumpingViewModel;
            _pumpingStore = pumpingStore;

            AvailableTypes = new ObservableCollection<InventoryTypeEnum>
            {
                InventoryTypeEnum.Individual,
                InventoryTypeEnum.Bulk
            };

            AvailableLocations = new ObservableCollection<InventoryLocationEnum>
            {
                InventoryLocationEnum.Freezer,
                InventoryLocationEnum.DeepFreezer
            };

            // PrepData is not awaited, so construction returns while loading goes on. IsBusy is
            // set before its first await, which is what PrepForEdit waits on.
            PrepData();
        }

        private MilkBankSettings _milkBankSettings;

        /// <summary>
        /// Balances cached once per load; RefreshLocationBalance swaps between them without asking
        /// the state manager again.
        /// </summary>
        private decimal _freezerBalance;
        private decimal _deepFreezerBalance;

        /// <summary>
        /// Optional pumping whose amount seeds the new item and which is linked to the deposited
        /// item on save.
        /// </summary>
        private Pumping _pumpingToDeposit;
        /// <summary>
        /// The caller's item during an edit; the form works on a copy, and this one only receives
        /// the values after a successful save.
        /// </summary>
        private InventoryItem _sourceEditItem;

        private InventoryItem _inventoryItem;
        /// <summary>
        /// The getter creates the item on first read, so any member touching InventoryItem can
        /// bring it into existence, including SetDefaultExpiration called from PrepData.
        /// </summary>
        public InventoryItem InventoryItem
        {
            get
            {
                if (_inventoryItem == null)
                {
                    _inventoryItem = CreateNewInventoryItem();

                    // The field is assigned before SetDefaultExpiration runs, so its own reads of
                    // InventoryItem return this item and do not recurse.
                    _inventoryItem.PropertyChanged += InventoryItemPropertyChanged;

                    SetDefaultExpiration();
                }

                return _inventoryItem;
            }

            set
            {
                if (value == _inventoryItem)
                {
                    return;
                }

                // Moves the change subscription from the old item to the new one, so edits to a
                // replaced item no longer touch the balance or expiry.
                if (_inventoryItem != null)
                {
                    _inventoryItem.PropertyChanged -= InventoryItemPropertyChanged;
                }

                _inventoryItem = value;
                RaisePropertyChanged(() => InventoryItem);

                if (_inventoryItem != null)
                {
                    _inventoryItem.PropertyChanged += InventoryItemPropertyChanged;
                }
            }
        }

        private bool _isEditMode;
        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }

            set
            {
                if(value == _isEditMode)
                {
                    return;
                }

                _isEditMode = value;
                RaisePropertyChanged(() => IsEditMode);
            }
        }

        private bool _showForDonationCheckbox = true;
        public bool ShowForDonationCheckbox
        {
            get
            {
                return _showForDonationCheckbox;
            }

            set
            {
                if(value == _showForDonationCheckbox)
                {
                    return;
                }

                _showForDonationCheckbox = value;
                RaisePropertyChanged(() => ShowForDonationCheckbox);
            }
        }

        /// <summary>
        /// A location change switches the shown balance and resets the expiry to that storage's
        /// default; a typed expiry recomputes the months; a new deposit date moves the expiry by
        /// the current months.
        /// </summary>
        private void InventoryItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Location")
            {
                RefreshLocationBalance();
                SetDefaultExpiration();
            }
            else if (e.PropertyName == "ExpiresOn")
            {
                // If the expiration is being manually updated, update the "Good For Months" field as well.
                if(_automaticallyUpdatingExpirationFromMonths == false)
                {
                    _automaticallyUpdatingGoodForMonthsFromExpiration = true;

                    // Months are approximated as 30-day blocks: deposited on 1 January and
                    // expiring on 1 April gives 90 days, so 3.0 months. The flag stops the
                    // GoodForMonths setter from rewriting this expiry.
                    GoodForMonths = (InventoryItem.ExpiresOn - InventoryItem.DepositedOn).TotalDays / 30d;

                    _automaticallyUpdatingGoodForMonthsFromExpiration = false;
                }
            }
            else if (e.PropertyName == "DepositedOn")
            {
                UpdateExpirationFromGoodForMonths();
            }
        }

        private ObservableCollection<InventoryTypeEnum> _availableTypes;
        public ObservableCollection<InventoryTypeEnum> AvailableTypes
        {
            get
            {
                return _availableTypes;
            }

            set
            {
                if(value == _availableTypes)
                {
                    return;
                }

                _availableTypes = value;
                RaisePropertyChanged(() => AvailableTypes);
            }
        }

        private ObservableCollection<InventoryLocationEnum> _availableLocations;
        public ObservableCollection<InventoryLocationEnum> AvailableLocations
        {
            get
            {
                return _availableLocations;
            }

            set
            {
                if(value == _availableLocations)
                {
                    return;
                }

                _availableLocations = value;
                RaisePropertyChanged(() => AvailableLocations);
            }
        }

        private decimal _currentBalance;
        public decimal CurrentBalance
        {
            get
            {
                return _currentBalance;
            }

            set
            {
                if(value == _currentBalance)
                {
                    return;
                }

                _currentBalance = value;
                RaisePropertyChanged(() => CurrentBalance);
                // The string form depends on the balance, so bindings to it must be told as well.
                RaisePropertyChanged(() => CurrentBalanceAsString);
            }
        }

        public string CurrentBalanceAsString
        {
            get
            {
                // The unit suffix follows the state manager's UseMetric setting, not the item's
                // own IsMetric.
                return CurrentBalance.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + (_milkBankStateManager.UseMetric ? Locale_Shared.FluidMillilitersSuffix : Locale_Shared.FluidOuncesSuffix);
            }
        }

        private double _goodForMonths;
        public double GoodForMonths
        {
            get
            {
                return _goodForMonths;
            }

            set
            {
                if(value == _goodForMonths)
                {
                    return;
                }

                _goodForMonths = value;
                RaisePropertyChanged(() => GoodForMonths);

                // Skipped while the months are being derived from a typed expiry; otherwise a
                // value such as 2.9 would be truncated and overwrite the user's date.
                if(_automaticallyUpdatingGoodForMonthsFromExpiration == false)
                {
                    UpdateExpirationFromGoodForMonths();
                }
            }
        }
            
        public RelayCommand SaveInventoryItemCommand
        {
            get
            {
                // Each read builds a new command around SaveInventoryItem.
                return new RelayCommand(async () =>
                {
                    await SaveInventoryItem();
                });
            }
        }

        /// <summary>
        /// Set while the expiry is written from the months, so the ExpiresOn handler does not
        /// recompute the months from it.
        /// </summary>
        private bool _automaticallyUpdatingExpirationFromMonths;
        /// <summary>
        /// Set while the months are derived from an expiry, so the GoodForMonths setter does not
        /// write the expiry back.
        /// </summary>
        private bool _automaticallyUpdatingGoodForMonthsFromExpiration;

        /// <summary>
        /// Checks run in order and each failure stops the save: feature enabled, deposit date not
        /// in the future, amount above zero, then an optional switch to bulk and a confirmation for
        /// new items.
        /// </summary>
        private async Task SaveInventoryItem()
        {
            if (!GlobalSettings.AddOnFeatures.IsMilkBankEnabled)
            {
                Messenger.Default.Send(new DisplayUpgradeForMilkBankPageMessage());
                return;
            }

            if (InventoryItem.DepositedOn > DateTime.Now)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_MilkBank_MakeADeposit.Notification_FutureDepositDate_Caption, Locale_MilkBank_MakeADeposit.Notification_FutureDepositDate_Message, Locale_Shared.OkButtonLabel);

                return;
            }

            if (InventoryItem.DepositAmount <= 0M)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_MilkBank_MakeADeposit.Notification_ZeroDepositAmount_Caption, Locale_MilkBank_MakeADeposit.Notification_ZeroDepositAmount_Message, Locale_Shared.OkButtonLabel);

                return;
            }

            // The prompt returns the label of the pressed button. Choosing Yes only switches the
            // type to Bulk and returns, so the user must save again; No continues with an
            // Individual item.
            if (InventoryItem.Type == InventoryTypeEnum.Individual && MathHelpers.NormalizeAmount(InventoryItem.DepositAmount, InventoryItem.IsMetric, false) >= 12M)
            {
                var switchResult = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_MilkBank_MakeADeposit.Notification_SwitchToBulk_Caption, Locale_MilkBank_MakeADeposit.Notification_SwitchToBulk_Message, Locale_MilkBank_MakeADeposit.Notification_SwitchToBulk_No_ButtonLabel, Locale_MilkBank_MakeADeposit.Notification_SwitchToBulk_Yes_ButtonLabel);

                if (switchResult == Locale_MilkBank_MakeADeposit.Notification_SwitchToBulk_Yes_ButtonLabel)
                {
                    InventoryItem.Type = InventoryTypeEnum.Bulk;

                    return;
                }
            }

            // Edits skip the confirmation; for a new deposit any answer other than the deposit
            // button cancels.
            if(IsEditMode == false)
            {
                var confirmResult = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_MilkBank_MakeADeposit.Prompt_ConfirmDeposit_Caption, Locale_MilkBank_MakeADeposit.Prompt_ConfirmDeposit_Message, Locale_MilkBank_MakeADeposit.Deposit_ButtonLabel, Locale_Shared.AppBar_Cancel);

                if (confirmResult != Locale_MilkBank_MakeADeposit.Deposit_ButtonLabel)
                {
                    return;
                }
            }

            await _milkBankStateManager.DepositItem(InventoryItem);

            if (_pumpingToDeposit != null)
            {
                // Runs after DepositItem so the item's Id is the one stored with the deposit.
                _pumpingToDeposit.MilkBankInventoryItemId = InventoryItem.Id;

                await Task.Run(() => _pumpingStore.SaveActivity(_pumpingToDeposit, false));

                // The history entry is patched in memory so the pumping list shows the link
                // without reloading from the store.
                var matchingPumping = _pumpingViewModel.History.FirstOrDefault(p => p.Activity.Id == _pumpingToDeposit.Id);

                if (matchingPumping != null)
                {
                    ((Pumping)matchingPumping.Activity).MilkBankInventoryItemId = InventoryItem.Id;
                }
            }

            await _navigationService.GoBack();

            // The source item is updated only after the deposit and navigation, so a cancelled or
            // failed save leaves it untouched. Its balance is reset to the full deposit amount.
            if (IsEditMode)
            {
                _sourceEditItem.CopyFromAnother(InventoryItem);
                _sourceEditItem.Balance = InventoryItem.DepositAmount;
            }
        }

        /// <summary>
        /// Order matters: settings must be loaded before SetDefaultExpiration does anything, and
        /// the balances must be cached before RefreshLocationBalance picks one.
        /// </summary>
        private async Task PrepData()
        {
            IsBusy = true;

            await _milkBankStateManager.RefreshStateFromStores();

            _freezerBalance = _milkBankStateManager.GetBalance(InventoryLocationEnum.Freezer);
            _deepFreezerBalance = _milkBankStateManager.GetBalance(InventoryLocationEnum.DeepFreezer);

            _milkBankSettings = await _milkBankSettingsStore.GetMilkBankSettingsForFamily(_familyId);

            SetDefaultExpiration();

            RefreshLocationBalance();

            ShowForDonationCheckbox = !_milkBankSettings.HideForDonationCheckbox;

            IsBusy = false;
        }

        private void RefreshLocationBalance()
        {
            // Locations other than the two listed leave CurrentBalance at its previous value.
            switch (InventoryItem.Location)
            {
                case InventoryLocationEnum.Freezer:
                    {
                        CurrentBalance = _freezerBalance;

                        break;
                    }

                case InventoryLocationEnum.DeepFreezer:
                    {
                        CurrentBalance = _deepFreezerBalance;

                        break;
                    }
            }
        }

        /// <summary>
        /// New items start as Individual, in the Freezer, deposited now; a pumping set beforehand
        /// supplies the amount and unit.
        /// </summary>
        private InventoryItem CreateNewInventoryItem()
        {
            var inventoryItem = new InventoryItem
            {
                CreatedByUserId = _user.UserId,
                CreatedOn = DateTime.Now,
                Type = InventoryTypeEnum.Individual,
                DepositedOn = DateTime.Now,
                Location = InventoryLocationEnum.Freezer
            };

            if (_pumpingToDeposit != null)
            {
                RefreshInventoryItemFromPumpingToDeposit(inventoryItem);
            }

            return inventoryItem;
        }

        private void RefreshInventoryItemFromPumpingToDeposit(InventoryItem inventoryItem)
        {
            inventoryItem.DepositAmount = _pumpingToDeposit.TotalAmount;
            inventoryItem.IsMetric = _pumpingToDeposit.IsMetric;
        }

        public void SetPumpingToDeposit(Pumping pumpingToDeposit)
        {
            // Kept for SaveInventoryItem, which links this pumping to the deposited item.
            _pumpingToDeposit = pumpingToDeposit;

            // Before the item exists, the copy happens later when the item is
            // created. This call only updates an item that is already live.
            if (_inventoryItem != null)
            {
                RefreshInventoryItemFromPumpingToDeposit(_inventoryItem);
            }
        }

        private void SetDefaultExpiration()
        {
            // Returns before settings have loaded, and for an item with a non-default Id, so such
            // an item keeps its expiry when its location changes.
            if (_milkBankSettings == null || (_inventoryItem != null && _inventoryItem.Id != default(Guid)))
            {
                return;
            }

            // Assigning GoodForMonths can already update the expiry through its setter; the call
            // below covers the case where the value did not change.
            if (InventoryItem.Location == InventoryLocationEnum.Freezer)
            {
                GoodForMonths = _milkBankSettings.DefaultFreezerExpirationMonths;
            }
            else if (InventoryItem.Location == InventoryLocationEnum.DeepFreezer)
            {
                GoodForMonths = _milkBankSettings.DefaultDeepFreezerExpirationMonths;
            }

            // The setter pushes the expiry only when the months change: a new item gets its storage
            // type's expiry even when the months already hold that value.
            UpdateExpirationFromGoodForMonths();
        }

        /// <summary>
        /// The months are cast to int, so whole calendar months are added: 3.33 months on a 15
        /// March deposit gives 15 June. The flag keeps the ExpiresOn handler from recomputing the
        /// months.
        /// </summary>
        private void UpdateExpirationFromGoodForMonths()
        {
            _automaticallyUpdatingExpirationFromMonths = true;

            InventoryItem.ExpiresOn = InventoryItem.DepositedOn.AddMonths((int)GoodForMonths);

            _automaticallyUpdatingExpirationFromMonths = false;
        }

        /// <summary>
        /// Switches the form to edit an existing item. Waits in 250 ms steps until the load has
        /// finished, then works on a copy and reads the months from its dates.
        /// </summary>
        public async Task PrepForEdit(InventoryItem item)
        {
            // Wait until the pending data load has finished, so that it doesn't reset the item afterwards.
            while(IsBusy)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(250));
            }

            // Kept so SaveInventoryItem can write the edited values back into the caller's item.
            _sourceEditItem = item;

            var editCopy = new InventoryItem();

            editCopy.CopyFromAnother(item);

            // Setting the property moves the change subscription to the copy, but the setter does
            // not apply a default expiry, so the copied dates stay as they are.
            InventoryItem = editCopy;

            // The months value is taken from the item's own dates without rewriting its expiry.
            _automaticallyUpdatingGoodForMonthsFromExpiration = true;
            GoodForMonths = (editCopy.ExpiresOn - editCopy.DepositedOn).TotalDays / 30d;
            _automaticallyUpdatingGoodForMonthsFromExpiration = false;

            // Shows the cached balance for the copy's location.
            RefreshLocationBalance();

            // Set last. In edit mode the save skips the confirmation prompt and copies the result
            // into the source item.
            IsEditMode = true;
        }
    }
}
