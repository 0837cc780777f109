/*
 * Drives the screen for recording a milk withdrawal, either of whole individual items or of part
 * of one bulk item. The constructor fills the location, reason and type choices, picks defaults,
 * and starts a refresh of the state manager's data. The screen fills the lazily created
 * WithdrawalRequest and either the individual item list or the bulk item and amount;
 * PrepSingleItemForWithdraw can seed these. PerformWithdrawalCommand runs PerformWithdrawal, which
 * validates the input, asks for confirmation, hands the request to the state manager and navigates
 * back.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.ViewModels.MilkBank.Contracts;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;
using FenraVel.Resx;
using FenraVel.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
  public class MilkBankWithdrawalViewModel : BrimebexViewModelBase, IViewModelWithSelectInventory
  {
    #region Fields ########################################################
    private readonly IMilkBankStateManager _milkBankStateManager;

    /// <summary>
    /// Set only by PrepSingleItemForWithdraw. It makes PerformWithdrawal go back two pages instead
    /// of one.
    /// </summary>
    private bool _isPreppedFromSingleItem;

    /// <summary>
    /// Created on first read of WithdrawalRequest, with WithdrawnOn and CreatedOn set to that
    /// moment.
    /// </summary>
    private Withdrawal _withdrawalRequest;

    private ObservableCollection<InventoryLocationEnum> _availableLocations;
    private InventoryLocationEnum _selectedLocation;
    private ObservableCollection<InventoryTypeEnum> _availableTypes;
    private InventoryTypeEnum _selectedInventoryType;

    private ObservableCollection<WithdrawalReasonEnum> _availableReasons;

    //will show if type == individual
    private RangeObservableCollection<InventoryItem> _individualInventoryItems;

    //will show if type == bulk
    private InventoryItem _selectedBulkItem;
    /// <summary>
    /// Used only when SelectedInventoryType is Bulk. It must be above zero and no larger than
    /// SelectedBulkItem.Balance for a withdrawal to go ahead.
    /// </summary>
    private decimal _bulkAmountToWithdraw;
    #endregion

    #region Properties ###################################################
    public bool UseMetric { get; }
    #endregion
    public MilkBankWithdrawalViewModel(INavigationService navigationService, IMilkBankStateManager milkBankStateManager) 
      : base(navigationService)
    {
      _milkBankStateManager = milkBankStateManager;
      // Taken from the state manager here, unlike the history screen, which reads the account
      // settings.
      UseMetric = _milkBankStateManager.UseMetric;

      // There is no "All" entry: a withdrawal needs one concrete location.
      AvailableLocations = new ObservableCollection<InventoryLocationEnum>()
      {
        InventoryLocationEnum.Freezer,
        InventoryLocationEnum.DeepFreezer
      };

      AvailableReasons = new ObservableCollection<WithdrawalReasonEnum>()
      {
        WithdrawalReasonEnum.Feeding,
        WithdrawalReasonEnum.Donated,
        WithdrawalReasonEnum.Discarded,
        WithdrawalReasonEnum.Other
      };

      AvailableTypes = new ObservableCollection<InventoryTypeEnum>()
      {
        InventoryTypeEnum.Individual,
        InventoryTypeEnum.Bulk
      };
      SelectedInventoryType = InventoryTypeEnum.Individual;
      SelectedLocation = InventoryLocationEnum.Freezer;

      // Reading WithdrawalRequest here creates the request, so its timestamps are set at
      // construction.
      WithdrawalRequest.Reason = WithdrawalReasonEnum.Feeding;

      // Not awaited, so the constructor returns while the refresh runs. IsBusy marks the refresh
      // while it is in progress.
      PrepData();
    }

    #region Bindings #####################################################
    public Withdrawal WithdrawalRequest
    {
      get { return _withdrawalRequest ?? (_withdrawalRequest = new Withdrawal() {WithdrawnOn = DateTime.Now, CreatedOn = DateTime.Now}); }
      set
      {
        if (value == _withdrawalRequest) return;
        _withdrawalRequest = value;
        RaisePropertyChanged(() => WithdrawalRequest);
      }
    }

    public ObservableCollection<InventoryLocationEnum> AvailableLocations
    {
      get { return _availableLocations; }
      set
      {
        if (value == _availableLocations) return;
        _availableLocations = value;
        RaisePropertyChanged(() => AvailableLocations);
      }
    }

    public InventoryLocationEnum SelectedLocation
    {
      get { return _selectedLocation; }
      set
      {
        if (value == _selectedLocation) return;
        _selectedLocation = value;
        RaisePropertyChanged(() => SelectedLocation);
      }
    }

    public ObservableCollection<InventoryTypeEnum> AvailableTypes
    {
      get { return _availableTypes; }
      set
      {
        if (value == _availableTypes) return;
        _availableTypes = value;
        RaisePropertyChanged(() => AvailableTypes);
      }
    }

    public InventoryTypeEnum SelectedInventoryType
    {
      get { return _selectedInventoryType; }
      set
      {
        if (value == _selectedInventoryType) return;
        _selectedInventoryType = value;
        RaisePropertyChanged(() => SelectedInventoryType);
      }
    }

    /// <summary>
    /// Satisfies IViewModelWithSelectInventory by exposing the location currently chosen on this
    /// screen.
    /// </summary>
    public InventoryLocationEnum GetSelectInventoryLocation()
    {
      return SelectedLocation;
    }
    #region BulkInventory ################################################

    public ObservableCollection<WithdrawalReasonEnum> AvailableReasons
    {
      get { return _availableReasons; }
      set
      {
        if (value == _availableReasons) return;
        _availableReasons = value;
        RaisePropertyChanged(() => AvailableReasons);
      }
    }

    #endregion

    #region IndividualInventory ##########################################

    public RangeObservableCollection<InventoryItem> IndividualInventoryItems
    {
      // Created lazily, so Count in PerformWithdrawal and Add in PrepSingleItemForWithdraw always
      // have a collection to work on.
      get { return _individualInventoryItems ?? (_individualInventoryItems = new RangeObservableCollection<InventoryItem>()); }
      set
      {
        if (value == _individualInventoryItems) return;
        _individualInventoryItems = value;
        RaisePropertyChanged(() => IndividualInventoryItems);
      }
    }

    #endregion

    #region Bulk #########################################################
    public InventoryItem SelectedBulkItem
    {
      get { return _selectedBulkItem; }
      set
      {
        if (value == _selectedBulkItem) return;
        _selectedBulkItem = value;
        RaisePropertyChanged(() => SelectedBulkItem);
      }
    }

    public decimal BulkAmountToWithdraw
    {
      get { return _bulkAmountToWithdraw; }
      set
      {
        if (value == _bulkAmountToWithdraw) return;
        
        _bulkAmountToWithdraw = value;
        RaisePropertyChanged(() => BulkAmountToWithdraw);
      }
    }
    #endregion

    #region Commands ##############################################################
    public RelayCommand PerformWithdrawalCommand
    {
      get
      {
        // Each read of the property builds a new command that awaits PerformWithdrawal.
        return new RelayCommand(async () =>
        {
          await PerformWithdrawal();
        });
      }
    }
    #endregion

    #endregion

    #region Methods ######################################################
    
    private async Task PerformWithdrawal()
    {
      // Without the add-on, the code sends a message asking for the upgrade page and records
      // nothing.
      if (!GlobalSettings.AddOnFeatures.IsMilkBankEnabled)
      {
        Messenger.Default.Send(new DisplayUpgradeForMilkBankPageMessage());
        return;
      }

      if (WithdrawalRequest.WithdrawnOn > DateTime.Now)
      {
        await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Notification_FutureWithdrawalDate_Caption, Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Notification_FutureWithdrawalDate_Message, Resx.Shared.Locale_Shared.OkButtonLabel);
        return;
      }

      // Individual mode needs at least one listed item; bulk mode needs a chosen item.
      if ((SelectedInventoryType == InventoryTypeEnum.Individual && IndividualInventoryItems.Count == 0) ||
          (SelectedInventoryType == InventoryTypeEnum.Bulk && SelectedBulkItem == null))
      {
        await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Notification_NoInventorySelected_Caption, Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Notification_NoInventorySelected_Message, Resx.Shared.Locale_Shared.OkButtonLabel);
        return;
      }

      // The previous check returned whenever bulk mode had no item, so SelectedBulkItem is
      // non-null here. Example: with a balance of 100 and an amount of 120, the code stops with
      // the too-large message.
      if (SelectedInventoryType == InventoryTypeEnum.Bulk && SelectedBulkItem.Balance < BulkAmountToWithdraw)
      {
        await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Notification_WithdrawalAmountTooLarge_Caption, Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Notification_WithdrawalAmountTooLarge_Message, Resx.Shared.Locale_Shared.OkButtonLabel);
        return;
      }

      // This check runs after the balance check, so an amount of 0 against a balance of 100 passes
      // that check and is stopped here.
      if (SelectedInventoryType == InventoryTypeEnum.Bulk && BulkAmountToWithdraw <= 0)
      {
        await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Notification_ZeroTransferAmount_Caption, Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Notification_ZeroTransferAmount_Message, Resx.Shared.Locale_Shared.OkButtonLabel);
        return;
      }

      string response = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
          Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Prompt_ConfirmWithdraw_Caption, 
          Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Prompt_ConfirmWithdraw_Message, 
          Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Withdraw_ButtonLabel, 
          Resx.Shared.Locale_Shared.AppBar_Cancel);
      
      // User can back out of confirmation
      if (response != Resx.MilkBank.Locale_MilkBank_MakeAWithdrawal.Withdraw_ButtonLabel)
        return;
      
      // The location is copied onto the request only at confirmation time, so changes made on the
      // screen before then are picked up.
      WithdrawalRequest.Location = SelectedLocation;

      // Individual mode withdraws every listed item; bulk mode withdraws BulkAmountToWithdraw from
      // the single chosen item.
      if (SelectedInventoryType == InventoryTypeEnum.Individual)
        await _milkBankStateManager.WithdrawIndividualItems(WithdrawalRequest, IndividualInventoryItems);
      else
        await _milkBankStateManager.WithdrawBulkItem(WithdrawalRequest, SelectedBulkItem, BulkAmountToWithdraw);

      await _navigationService.GoBack();
      
      // A screen seeded from a single item pops one further page after this one.
      if (_isPreppedFromSingleItem)
        await _navigationService.GoBack();
    }

    private async Task PrepData()
    {
      IsBusy = true;

      // IsBusy is cleared only when this await completes normally.
      await _milkBankStateManager.RefreshStateFromStores();

      IsBusy = false;
    }

    /// <summary>
    /// The caller passes the item to preselect. It then decides the mode and location.
    /// </summary>
    public void PrepSingleItemForWithdraw(InventoryItem itemToWithdraw)
    {
      _isPreppedFromSingleItem = true;

      if (itemToWithdraw.Type == InventoryTypeEnum.Bulk)
      {
        SelectedBulkItem = itemToWithdraw;
        // The amount defaults to the item's full remaining balance, which passes both bulk checks
        // when that balance is positive.
        BulkAmountToWithdraw = itemToWithdraw.Balance;
      }
      else
      {
        // This appends, so each call adds another item to the list.
        IndividualInventoryItems.Add(itemToWithdraw);
      }

      // Type and location follow the item, overriding the constructor's defaults.
      SelectedInventoryType = itemToWithdraw.Type;
      SelectedLocation = itemToWithdraw.Location;
    }
    
    public override void Dispose()
    {
      base.Dispose();
      // Drops any Messenger.Default registrations held for this instance once the base cleanup has
      // run.
      Messenger.Default.Unregister(this);
    }
    #endregion
  }
}
