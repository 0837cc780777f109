/*
 * Runs the screen for moving milk bank inventory between the freezer and the deep freezer, from
 * picking what to move through confirming the move. The constructor fills the fixed choice lists
 * and starts a state refresh. The lazily created Transfer holds the two locations, and its change
 * handler keeps them opposite. Either a list of whole items or one bulk item with an amount is
 * chosen, optionally with an expiry shift in months. PerformTransfer checks that input in a fixed
 * order, asks for confirmation and then passes either a partial bulk move or a whole-item move to
 * the state manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.MilkBank.Contracts;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;
using FenraVel.ViewModels.Base;
using FenraVel.Resx;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
    /// <summary>
    /// Screen state for moving inventory between freezer and deep freezer. A transfer covers either a set
    /// of whole items or one bulk container, and the bulk container can be moved in full or in
    /// part.
    /// </summary>
    public class MilkBankTransferViewModel : BrimebexViewModelBase, IViewModelWithSelectInventory
    {
        #region COMPONENTS

        /// <summary>
        /// Provides the unit preference, the store refresh and the two transfer operations that do
        /// the actual move.
        /// </summary>
        readonly IMilkBankStateManager _milkBankStateManager;

        #endregion

        #region FIELDS

        /// <summary>
        /// Item saved by SaveNewInventoryItemDetails after the details page;
        /// UpdateNewPartialInventoryFromBulkSource reuses this same instance so edits made there
        /// carry over.
        /// </summary>
        InventoryItem _updateNewInventoryDetails;
        /// <summary>
        /// Set by PrepSingleItemForTransfer; after a finished transfer it makes navigation go back
        /// one extra step.
        /// </summary>
        bool _isPreppedFromSingleItem;

        /// <summary>
        /// Created on first read of TransferRequest rather than in the constructor.
        /// </summary>
        Transfer _transferRequest;
        ObservableCollection<InventoryLocationEnum> _availableLocations;
        ObservableCollection<InventoryTypeEnum> _availableTypes;
        InventoryTypeEnum _selectedInventoryType;

        bool _isAdjustExpiration;
        ObservableCollection<InventoryExpirationAdjustmentTypeEnum> _availableExpirationAdjustmentTypes;
        InventoryExpirationAdjustmentTypeEnum _selectedExpirationAdjustmentType;
        List<int> _availableExpirationAdjustmentAmounts;
        int _selectedExpirationAdjustmentAmount;

        /// <summary>
        /// Whole items to move when the type is Individual; ignored for Bulk transfers.
        /// </summary>
        RangeObservableCollection<InventoryItem> _fullInventoryItems;

        /// <summary>
        /// Bulk source for a Bulk transfer; its Balance is compared with BulkAmountToTransfer to
        /// choose between a partial and a full move.
        /// </summary>
        InventoryItem _selectedBulkItem;
        decimal _bulkAmountToTransfer;
        /// <summary>
        /// Describes the bulk item that a partial transfer creates at the destination; rebuilt by
        /// UpdateNewPartialInventoryFromBulkSource.
        /// </summary>
        InventoryItem _newInventoryItem;

        #endregion

        #region ETC

        /// <summary>
        /// Read once from the state manager in the constructor and not refreshed afterwards.
        /// </summary>
        public bool UseMetric
        {
            get;
            private set;
        }

        public MilkBankTransferViewModel(INavigationService navigationService, IMilkBankStateManager milkBankStateManager) : base(navigationService)
        {
            _milkBankStateManager = milkBankStateManager;
            UseMetric = _milkBankStateManager.UseMetric;

            AvailableLocations = new ObservableCollection<InventoryLocationEnum>()
            {
                InventoryLocationEnum.DeepFreezer,
                InventoryLocationEnum.Freezer
            };

            AvailableTypes = new ObservableCollection<InventoryTypeEnum>()
            {
                InventoryTypeEnum.Individual,
                InventoryTypeEnum.Bulk
            };

            AvailableExpirationAdjustmentTypes = new ObservableCollection<InventoryExpirationAdjustmentTypeEnum>()
            {
                InventoryExpirationAdjustmentTypeEnum.ExtendBy,
                InventoryExpirationAdjustmentTypeEnum.ReduceBy
            };

            // Offers expiry shifts of 0 to 23 months; Range(0, 24) yields 24 values starting at 0.
            AvailableExpirationAdjustmentAmounts = Enumerable.Range(0, 24).ToList();

            // The Individual and ExtendBy defaults match a new request, which moves from
            // DeepFreezer into Freezer.
            SelectedInventoryType = InventoryTypeEnum.Individual;
            SelectedExpirationAdjustmentType = InventoryExpirationAdjustmentTypeEnum.ExtendBy;
            SelectedExpirationAdjustmentAmount = 0;

            // The returned Task is not awaited, so the constructor returns while the refresh is
            // still running and IsBusy stays true until it ends.
            PrepData();
        }

        #endregion

        #region TRANSFER-REQUEST

        public Transfer TransferRequest
        {
            get
            {
                // The object initializer sets both locations before the handler is attached, so
                // creating the request does not run the location sync or reset the expiry type.
                if (_transferRequest == null)
                {
                    _transferRequest = CreateNewTransferInventoryRequest();
                    _transferRequest.PropertyChanged += TransferRequest_PropertyChanged;
                }
                return _transferRequest;
            }
            set
            {
                if (value == _transferRequest)
                {
                    return;
                }
                // Detaches from the old request so a replaced Transfer no longer drives this view
                // model.
                if (_transferRequest != null)
                {
                    _transferRequest.PropertyChanged -= TransferRequest_PropertyChanged;
                }
                _transferRequest = value;
                RaisePropertyChanged(() => TransferRequest);
                if (_transferRequest != null)
                {
                    _transferRequest.PropertyChanged += TransferRequest_PropertyChanged;
                }
            }
        }

        void TransferRequest_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // From and to must always differ, and only freezer and deep freezer exist, so setting one
            // side forces the other. That write raises this handler again for the other side,
            // which sets the first side back to the value it already holds.
            if (e.PropertyName == "TransferToLocation")
            {
                TransferRequest.TransferFromLocation = TransferRequest.TransferToLocation == InventoryLocationEnum.DeepFreezer ? InventoryLocationEnum.Freezer : InventoryLocationEnum.DeepFreezer;
            }
            else if (e.PropertyName == "TransferFromLocation")
            {
                TransferRequest.TransferToLocation = TransferRequest.TransferFromLocation == InventoryLocationEnum.DeepFreezer ? InventoryLocationEnum.Freezer : InventoryLocationEnum.DeepFreezer;

                // Moving into the freezer defaults the adjustment to extending expiry. Moving into
                // the deep freezer defaults it to shortening expiry.
                if (TransferRequest.TransferToLocation == InventoryLocationEnum.Freezer)
                {
                    SelectedExpirationAdjustmentType = InventoryExpirationAdjustmentTypeEnum.ExtendBy;
                }
                else
                {
                    SelectedExpirationAdjustmentType = InventoryExpirationAdjustmentTypeEnum.ReduceBy;
                }
            }
        }

        #endregion

        #region PROPERTIES

        public ObservableCollection<InventoryLocationEnum> AvailableLocations
        {
            get
            {
                return _availableLocations;
            }
            set
            {
                if (value == _availableLocations)
                {
                    return;
                }
                _availableLocations = value;
                RaisePropertyChanged(() => AvailableLocations);
            }
        }

        public ObservableCollection<InventoryTypeEnum> AvailableTypes
        {
            get
            {
                return _availableTypes;
            }
            set
            {
                if (value == _availableTypes)
                {
                    return;
                }
                _availableTypes = value;
                RaisePropertyChanged(() => AvailableTypes);
            }
        }

        /// <summary>
        /// A change here can switch a bulk transfer between partial and full, so
        /// IsPartialBulkTransfer is raised as well.
        /// </summary>
        public InventoryTypeEnum SelectedInventoryType
        {
            get
            {
                return _selectedInventoryType;
            }
            set
            {
                if (value == _selectedInventoryType)
                {
                    return;
                }
                _selectedInventoryType = value;
                RaisePropertyChanged(() => SelectedInventoryType);
                RaisePropertyChanged(() => IsPartialBulkTransfer);
            }
        }

        public bool IsAdjustExpiration
        {
            get
            {
                return _isAdjustExpiration;
            }
            set
            {
                if (value == _isAdjustExpiration)
                {
                    return;
                }
                _isAdjustExpiration = value;
                RaisePropertyChanged(() => IsAdjustExpiration);
            }
        }

        public ObservableCollection<InventoryExpirationAdjustmentTypeEnum> AvailableExpirationAdjustmentTypes
        {
            get
            {
                return _availableExpirationAdjustmentTypes;
            }
            set
            {
                if (value == _availableExpirationAdjustmentTypes)
                {
                    return;
                }
                _availableExpirationAdjustmentTypes = value;
                RaisePropertyChanged(() => AvailableExpirationAdjustmentTypes);
            }
        }

        public InventoryExpirationAdjustmentTypeEnum SelectedExpirationAdjustmentType
        {
            get
            {
                return _selectedExpirationAdjustmentType;
            }
            set
            {
                if (value == _selectedExpirationAdjustmentType)
                {
                    return;
                }
                _selectedExpirationAdjustmentType = value;
                RaisePropertyChanged(() => SelectedExpirationAdjustmentType);
            }
        }

        public List<int> AvailableExpirationAdjustmentAmounts
        {
            get
            {
                return _availableExpirationAdjustmentAmounts;
            }
            set
            {
                if (value == _availableExpirationAdjustmentAmounts)
                {
                    return;
                }
                _availableExpirationAdjustmentAmounts = value;
                RaisePropertyChanged(() => AvailableExpirationAdjustmentAmounts);
            }
        }

        public int SelectedExpirationAdjustmentAmount
        {
            get
            {
                return _selectedExpirationAdjustmentAmount;
            }
            set
            {
                if (value == _selectedExpirationAdjustmentAmount)
                {
                    return;
                }
                _selectedExpirationAdjustmentAmount = value;
                RaisePropertyChanged(() => SelectedExpirationAdjustmentAmount);
            }
        }

        public RangeObservableCollection<InventoryItem> FullInventoryItems
        {
            get
            {
                // Created on first read, so callers such as PrepSingleItemForTransfer can Add
                // without a null check.
                return _fullInventoryItems ?? (_fullInventoryItems = new RangeObservableCollection<InventoryItem>());
            }
            set
            {
                if (value == _fullInventoryItems)
                {
                    return;
                }
                _fullInventoryItems = value;
                RaisePropertyChanged(() => FullInventoryItems);
            }
        }

        public InventoryItem SelectedBulkItem
        {
            get
            {
                return _selectedBulkItem;
            }
            set
            {
                if (value == _selectedBulkItem)
                {
                    return;
                }
                _selectedBulkItem = value;
                RaisePropertyChanged(() => SelectedBulkItem);
            }
        }

        /// <summary>
        /// Compared with the bulk item's Balance. For example, with Balance 10, an amount of 4 is a
        /// partial move, 10 is a full move, 12 is rejected and 0 is rejected.
        /// </summary>
        public decimal BulkAmountToTransfer
        {
            get
            {
                return _bulkAmountToTransfer;
            }
            set
            {
                if (value == _bulkAmountToTransfer)
                {
                    return;
                }
                _bulkAmountToTransfer = value;
                RaisePropertyChanged(() => BulkAmountToTransfer);
                RaisePropertyChanged(() => IsPartialBulkTransfer);
            }
        }

        #endregion

        Transfer CreateNewTransferInventoryRequest()
        {
            // Both timestamps come from separate DateTime.Now reads, so they can differ by a few
            // ticks.
            return new Transfer()
            {
                TransferredOn = DateTime.Now,
                TransferFromLocation = InventoryLocationEnum.DeepFreezer,
                TransferToLocation = InventoryLocationEnum.Freezer,
                CreatedOn = DateTime.Now
            };
        }

        /// <summary>
        /// The list of selectable items is meant to come from the source side of the transfer.
        /// </summary>
        public InventoryLocationEnum GetSelectInventoryLocation()
        {
            return TransferRequest.TransferFromLocation;
        }

        public bool IsPartialBulkTransfer
        {
            get
            {
                // True only for Bulk with a chosen item whose Balance differs from the amount.
                // Changing SelectedBulkItem alone does not raise this property.
                return SelectedInventoryType == InventoryTypeEnum.Bulk && SelectedBulkItem != null && SelectedBulkItem.Balance != BulkAmountToTransfer;
            }
        }

        /// <summary>
        /// Builds the destination item for a partial bulk move. It copies family, unit, label and
        /// expiry from the source and takes the deposit amount, date and location from this screen.
        /// </summary>
        void UpdateNewPartialInventoryFromBulkSource()
        {
            // When the details page was saved earlier, that same object is updated in place, so
            // its other edited fields are kept.
            InventoryItem newInventoryItem = _updateNewInventoryDetails ?? new InventoryItem();
            newInventoryItem.DepositedOn = TransferRequest.TransferredOn;
            newInventoryItem.DepositAmount = BulkAmountToTransfer;
            newInventoryItem.FamilyId = SelectedBulkItem.FamilyId;
            newInventoryItem.Location = TransferRequest.TransferToLocation;
            newInventoryItem.Type = InventoryTypeEnum.Bulk;
            newInventoryItem.IsMetric = SelectedBulkItem.IsMetric;
            newInventoryItem.ExpiresOn = SelectedBulkItem.ExpiresOn;
            // A label the user typed on the details page wins over the source label, which only
            // fills a blank one.
            if (string.IsNullOrWhiteSpace(newInventoryItem.Label))
            {
                newInventoryItem.Label = SelectedBulkItem.Label;
            }
            if (IsAdjustExpiration)
            {
                // Worked example: ReduceBy with 3 on a source expiring at the end of June gives
                // AddMonths(-3), so the new item expires at the end of March. With
                // IsAdjustExpiration off, the source expiry is kept as is.
                var changeAmount = 0;
                if (SelectedExpirationAdjustmentType == InventoryExpirationAdjustmentTypeEnum.ExtendBy)
                {
                    changeAmount = SelectedExpirationAdjustmentAmount;
                }
                else
                {
                    changeAmount = -SelectedExpirationAdjustmentAmount;
                }
                newInventoryItem.ExpiresOn = SelectedBulkItem.ExpiresOn.AddMonths(changeAmount);
            }
            // When the reused instance is already NewInventoryItem, the setter returns early and
            // no change notification is raised.
            NewInventoryItem = newInventoryItem;
        }

        public InventoryItem NewInventoryItem
        {
            get
            {
                return _newInventoryItem;
            }
            set
            {
                if (value == _newInventoryItem)
                {
                    return;
                }
                _newInventoryItem = value;
                RaisePropertyChanged(() => NewInventoryItem);
            }
        }

        #region COMMANDS

        public RelayCommand EditNewInventoryDetailsCommand
        {
            // A new RelayCommand is built on each read. The same holds for the other two commands.
            get { return new RelayCommand(async () => await EditNewInventoryDetails()); }
        }

        async Task EditNewInventoryDetails()
        {
            // Builds the destination item first so the details page opens with current values.
            UpdateNewPartialInventoryFromBulkSource();
            await _navigationService.NavigateToAsync(GlobalConstants.Pages.MilkBank.MilkBankTransferNewInventoryDetailsPage);
        }

        public RelayCommand SaveNewInventoryItemDetailsCommand
        {
            get { return new RelayCommand(async () => await SaveNewInventoryItemDetails()); }
        }

        async Task SaveNewInventoryItemDetails()
        {
            // Keeps the edited item so a later rebuild and PerformTransfer use it rather than a
            // fresh one.
            _updateNewInventoryDetails = NewInventoryItem;
            await _navigationService.GoBack();
        }

        public RelayCommand PerformTransferCommand
        {
            get { return new RelayCommand(async () => await PerformTransfer()); }
        }

        /// <summary>
        /// Each check returns after its message, so only the first failing rule is reported. The
        /// order matters: the empty-selection check runs before any SelectedBulkItem member is
        /// read, so the later bulk checks never see a null item.
        /// </summary>
        async Task PerformTransfer()
        {
            // Without the add-on, an upgrade message is sent instead, and no check or transfer
            // runs.
            if (!GlobalSettings.AddOnFeatures.IsMilkBankEnabled)
            {
                Messenger.Default.Send(new DisplayUpgradeForMilkBankPageMessage());
                return;
            }

            // A transfer dated later than the current local time is refused.
            if (TransferRequest.TransferredOn > DateTime.Now)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_FutureTransferDate_Caption,
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_FutureTransferDate_Message,
                    new string[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel });
                return;
            }

            // && binds tighter than ||, so this reads as (Individual with no items) or (Bulk with
            // no item chosen).
            if (SelectedInventoryType == InventoryTypeEnum.Individual && FullInventoryItems.Count == 0 || SelectedInventoryType == InventoryTypeEnum.Bulk && SelectedBulkItem == null)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_NoInventorySelected_Caption,
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_NoInventorySelected_Message,
                    new string[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel });
                return;
            }

            // For Individual, one item already at the destination blocks the whole transfer.
            if (SelectedInventoryType == InventoryTypeEnum.Individual && FullInventoryItems.Any(i => i.Location == TransferRequest.TransferToLocation) || SelectedInventoryType == InventoryTypeEnum.Bulk && SelectedBulkItem.Location == TransferRequest.TransferToLocation)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_CannotTransferToSameLocation_Caption,
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_CannotTransferToSameLocation_Message,
                    new string[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel });
                return;
            }

            // Amounts above the balance are refused here, so the equality test below only
            // separates partial from full moves.
            if (SelectedInventoryType == InventoryTypeEnum.Bulk && (SelectedBulkItem.Balance < BulkAmountToTransfer))
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_TransferAmountTooLarge_Caption,
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_TransferAmountTooLarge_Message,
                    new string[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel });
                return;
            }

            if (SelectedInventoryType == InventoryTypeEnum.Bulk && BulkAmountToTransfer <= 0)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_ZeroTransferAmount_Caption,
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Notification_ZeroTransferAmount_Message,
                    new string[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel });
                return;
            }

            // Any answer other than the Transfer button label, including Cancel, leaves everything
            // unchanged.
            var promptResponse = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Prompt_ConfirmTransfer_Caption,
                    FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Prompt_ConfirmTransfer_Message,
                    new string[] { FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Transfer_ButtonLabel,
                        FenraVel.Resx.Shared.Locale_Shared.AppBar_Cancel });
            if (promptResponse != FenraVel.Resx.MilkBank.Locale_MilkBank_MakeATransfer.Transfer_ButtonLabel)
            {
                return;
            }

            // The signed month count goes on the request: ExtendBy 6 stores 6, ReduceBy 6 stores
            // -6, and off stores 0.
            if (IsAdjustExpiration)
            {
                var changeAmount = 0;
                if (SelectedExpirationAdjustmentType == InventoryExpirationAdjustmentTypeEnum.ExtendBy)
                {
                    changeAmount = SelectedExpirationAdjustmentAmount;
                }
                else
                {
                    changeAmount = -SelectedExpirationAdjustmentAmount;
                }
                TransferRequest.ExpirationAdjustmentMonths = changeAmount;
            }
            else
            {
                TransferRequest.ExpirationAdjustmentMonths = 0;
            }

            // The same TransferRequest lives across attempts, so both lists are emptied before
            // each call to the state manager.
            TransferRequest.FullInventoryItems.Clear();
            TransferRequest.PartialInventoryItems.Clear();
            // Same rule as IsPartialBulkTransfer. It is reached only after the amount has been
            // checked to be above zero and no larger than the balance.
            if (SelectedInventoryType == InventoryTypeEnum.Bulk && SelectedBulkItem.Balance != BulkAmountToTransfer)
            {
                // Rebuilds the destination item with the final amount, expiry and location, even
                // when the details page was never opened.
                UpdateNewPartialInventoryFromBulkSource();
                await _milkBankStateManager.TransferPartialItem(TransferRequest, SelectedBulkItem, BulkAmountToTransfer, NewInventoryItem);

            }
            else
            {
                var itemsToTransfer = new List<InventoryItem>();
                if (SelectedInventoryType == InventoryTypeEnum.Bulk)
                {
                    // A bulk amount equal to the balance moves the whole item like an individual
                    // one.
                    itemsToTransfer = new List<InventoryItem>() { SelectedBulkItem };
                }
                else
                {
                    itemsToTransfer = FullInventoryItems.ToList();
                }
                await _milkBankStateManager.TransferFullItems(TransferRequest, itemsToTransfer);
            }
            // The second GoBack also leaves the page that sent the single item here.
            await _navigationService.GoBack();
            if (_isPreppedFromSingleItem)
            {
                await _navigationService.GoBack();
            }
        }

        #endregion

        /// <summary>
        /// IsBusy stays true while the stores are reloaded. An exception there would skip the reset
        /// to false.
        /// </summary>
        async Task PrepData()
        {
            IsBusy = true;
            await _milkBankStateManager.RefreshStateFromStores();
            IsBusy = false;
        }

        /// <summary>
        /// Prefills the screen for one item. A bulk item starts with its full balance, which makes
        /// a full move until the amount is changed.
        /// </summary>
        public void PrepSingleItemForTransfer(InventoryItem itemToTransfer)
        {
            _isPreppedFromSingleItem = true;
            if (itemToTransfer.Type == InventoryTypeEnum.Bulk)
            {
                SelectedBulkItem = itemToTransfer;
                BulkAmountToTransfer = itemToTransfer.Balance;
            }
            else
            {
                FullInventoryItems.Add(itemToTransfer);
            }
            SelectedInventoryType = itemToTransfer.Type;
            // Setting the source runs the change handler, which sets the destination and the
            // expiry adjustment type. The next line sets the same destination explicitly.
            TransferRequest.TransferFromLocation = itemToTransfer.Location;
            TransferRequest.TransferToLocation = itemToTransfer.Location == InventoryLocationEnum.DeepFreezer ? InventoryLocationEnum.Freezer : InventoryLocationEnum.DeepFreezer;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removes any Messenger registrations for this instance after the base cleanup.
            Messenger.Default.Unregister(this);
        }
    }
}
