/*
 * Shows milk bank transfer history, filtered and sorted, with a total amount. The constructor
 * fills the option lists and sets the date range from the first transfer date to now. It sets the
 * default filters and then runs a single refresh. Each filter or sort setter calls RefreshData
 * when its value actually changes. RefreshData pulls every transfer from the state manager,
 * narrows the set by location, type, date, label and notes, and sorts it. It then publishes the
 * result as Transfers and recomputes TotalTransferAmount in the user's unit. ShowNotes
 * re-publishes the same list so the rows redraw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
    public class MilkBankTransferHistoryViewModel : BrimebexViewModelBase
    {
        #region Member Variables

        /// <summary>
        /// Stays false until the end of the constructor. While it is false, RefreshData returns at
        /// once, so the default-setting setters trigger no refreshes.
        /// </summary>
        private readonly bool _isPrepped;
        private readonly IMilkBankStateManager _milkBankStateManager;
        private List<Transfer> _transfers;
        private ObservableCollection<InventorySortOptionEnum> _availableSortOptions;
        private InventorySortOptionEnum _selectedSortOption;
        private DateTime _transferStartDate;
        private DateTime _transferEndDate;
        private ObservableCollection<InventoryLocationEnum> _availableLocations;
        private InventoryLocationEnum _fromLocation;
        private InventoryLocationEnum _toLocation;
        private ObservableCollection<InventoryTransferTypeEnum> _availableTransferTypes;
        private InventoryTransferTypeEnum _selectedTransferType;
        private string _labelFilter;
        private string _notesFilter;
        private bool _showNotes;
        private decimal _totalTransferAmount;

        #endregion Member Variables


        #region Init

        public bool UseMetric { get; }

        public MilkBankTransferHistoryViewModel(INavigationService navigationService, IMilkBankStateManager milkBankStateManager) : 
            base(navigationService)
        {
            // Read once at construction, so a later change to the account setting is not picked up
            // by this instance.
            UseMetric = FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.UseMetric;
            _milkBankStateManager = milkBankStateManager;
            AvailableSortOptions = new ObservableCollection<InventorySortOptionEnum>
            {
                InventorySortOptionEnum.TransferDateNewestToOldest,
                InventorySortOptionEnum.TransferDateOldestToNewest
            };

            AvailableLocations = new ObservableCollection<InventoryLocationEnum>
            {
                InventoryLocationEnum.All,
                InventoryLocationEnum.Freezer,
                InventoryLocationEnum.DeepFreezer
            };

            AvailableTransferTypes = new ObservableCollection<InventoryTransferTypeEnum>
            {
                InventoryTransferTypeEnum.All,
                InventoryTransferTypeEnum.Full,
                InventoryTransferTypeEnum.Partial
            };

            // Written to the fields directly, bypassing the setters and their refresh.
            _transferStartDate = _milkBankStateManager.GetFirstTransferDate();
            _transferEndDate = DateTime.Now;

            // These setters raise change notices. Their RefreshData calls do nothing because
            // _isPrepped is still false.
            SelectedSortOption = InventorySortOptionEnum.TransferDateOldestToNewest;
            FromLocation = InventoryLocationEnum.All;
            ToLocation = InventoryLocationEnum.All;
            SelectedTransferType = InventoryTransferTypeEnum.All;
            _isPrepped = true;
            // The only refresh that actually runs during construction.
            RefreshData();
        }

        #endregion Init

        #region Public Properties

        public List<Transfer> Transfers
        {
            get { return _transfers; }
            set
            {
                // A reference check, so ShowNotes has to pass through null to get a notice for the
                // same list.
                if (value == _transfers) return;
                _transfers = value;
                RaisePropertyChanged(() => Transfers);
            }
        }
        public ObservableCollection<InventorySortOptionEnum> AvailableSortOptions
        {
            get { return _availableSortOptions; }
            set
            {
                if (value == _availableSortOptions) return;
                _availableSortOptions = value;
                RaisePropertyChanged(() => AvailableSortOptions);
            }
        }
        public InventorySortOptionEnum SelectedSortOption
        {
            get { return _selectedSortOption; }
            set
            {
                if (value == _selectedSortOption) return;
                _selectedSortOption = value;
                RaisePropertyChanged(() => SelectedSortOption);
                // Every accepted change re-filters the full transfer list at once, on the calling
                // thread.
                RefreshData();
            }
        }
        public DateTime TransferStartDate
        {
            get { return _transferStartDate; }
            set
            {
                if (value == _transferStartDate) return;
                _transferStartDate = value;
                RaisePropertyChanged(() => TransferStartDate);
                // Only the date part is used when filtering, so a change of time within the same
                // day still refreshes but gives the same result.
                RefreshData();
            }
        }

        public DateTime TransferEndDate
        {
            get { return _transferEndDate; }
            set
            {
                if (value == _transferEndDate) return;
                _transferEndDate = value;
                RaisePropertyChanged(() => TransferEndDate);
                RefreshData();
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
        public InventoryLocationEnum FromLocation
        {
            get { return _fromLocation; }
            set
            {
                if (value == _fromLocation) return;
                _fromLocation = value;
                RaisePropertyChanged(() => FromLocation);
                RefreshData();
            }
        }

        public InventoryLocationEnum ToLocation
        {
            get { return _toLocation; }
            set
            {
                if (value == _toLocation) return;
                _toLocation = value;
                RaisePropertyChanged(() => ToLocation);
                RefreshData();
            }
        }

        public ObservableCollection<InventoryTransferTypeEnum> AvailableTransferTypes
        {
            get { return _availableTransferTypes; }
            set
            {
                if (value == _availableTransferTypes) return;
                _availableTransferTypes = value;
                RaisePropertyChanged(() => AvailableTransferTypes);
            }
        }
        public InventoryTransferTypeEnum SelectedTransferType
        {
            get { return _selectedTransferType; }
            set
            {
                if (value == _selectedTransferType) return;
                _selectedTransferType = value;
                RaisePropertyChanged(() => SelectedTransferType);
                RefreshData();
            }
        }

        public string LabelFilter
        {
            get { return _labelFilter; }
            set
            {
                // An identical string is skipped, so retyping the same text does not refilter.
                if (value == _labelFilter) return;
                _labelFilter = value;
                RaisePropertyChanged(() => LabelFilter);
                RefreshData();
            }
        }
        public string NotesFilter
        {
            get { return _notesFilter; }
            set
            {
                if (value == _notesFilter) return;
                _notesFilter = value;
                RaisePropertyChanged(() => NotesFilter);
                RefreshData();
            }
        }

        public bool ShowNotes
        {
            get { return _showNotes; }
            set
            {
                if (value == _showNotes) return;
                _showNotes = value;
                RaisePropertyChanged(() => ShowNotes);

                //NOTE: Kinda hacking this, but with conditional data templates, it'd be hard to update the UI and I didn't want the overhead of the extended watch listview for this purpose, so this should do
                var transfers = Transfers;
                // Setting null and then the original list raises two notices, so bound templates
                // re-evaluate ShowNotes. Assigning the same list directly would be stopped by the
                // equality check in Transfers.
                Transfers = null;
                Transfers = transfers;
            }
        }

        public decimal TotalTransferAmount
        {
            get { return _totalTransferAmount; }
            set
            {
                if (value == _totalTransferAmount) return;
                _totalTransferAmount = value;
                RaisePropertyChanged(() => TotalTransferAmount);
            }
        }


        private void RefreshData()
        {
            // Keeps the constructor's setter calls from loading data before all the filters hold
            // their defaults.
            if (!_isPrepped) return;

            // Starts from the complete set each time. The Where clauses below compose lazily and
            // only run at ToList.
            IEnumerable<Transfer> transfersToFilter =
                _milkBankStateManager.GetAllTransfers().AsEnumerable();


            // InventoryLocationEnum.All switches this filter off. The same holds for ToLocation
            // and for the transfer type filter with its own All value.
            if (FromLocation != InventoryLocationEnum.All)
                transfersToFilter = transfersToFilter.Where(i => i.TransferFromLocation == FromLocation);

            if (ToLocation != InventoryLocationEnum.All)
                transfersToFilter = transfersToFilter.Where(i => i.TransferToLocation == ToLocation);

            if (SelectedTransferType != InventoryTransferTypeEnum.All)
                transfersToFilter = transfersToFilter.Where(i => i.TransferType == SelectedTransferType);

            // Compares calendar dates only, so the whole end day is included. For example, an end
            // date of today at 15:00 still keeps a transfer made today at 20:00.
            transfersToFilter = transfersToFilter.Where(i => i.TransferredOn.Date >= TransferStartDate.Date && i.TransferredOn.Date <= TransferEndDate.Date);

            // A transfer matches when its text appears, ignoring case, in the label of any full
            // item's display item, or in the source or target display item of any partial item.
            // Items whose display item is null are skipped. Empty or whitespace-only text turns
            // the filter off.
            if (!string.IsNullOrWhiteSpace(LabelFilter))
                transfersToFilter = transfersToFilter.Where(w => 
                    w.FullInventoryItems.Any(i => i.InventoryItemForDisplay != null 
                        && i.InventoryItemForDisplay.Label.CaseInsensitiveContains(LabelFilter, StringComparison.CurrentCultureIgnoreCase))  
                    || w.PartialInventoryItems.Any(i => i.SourceInventoryItemForDisplay != null 
                        && i.SourceInventoryItemForDisplay.Label.CaseInsensitiveContains(LabelFilter, StringComparison.CurrentCultureIgnoreCase))
                    || w.PartialInventoryItems.Any(i => i.TargetInventoryItemForDisplay != null 
                        && i.TargetInventoryItemForDisplay.Label.CaseInsensitiveContains(LabelFilter, StringComparison.CurrentCultureIgnoreCase)));
            
            // Whitespace-only text is ignored here as well.
            if (!string.IsNullOrWhiteSpace(NotesFilter))
                transfersToFilter = transfersToFilter.Where(i => i.Notes.CaseInsensitiveContains(NotesFilter, StringComparison.CurrentCultureIgnoreCase));


            // Any other sort option leaves the order that GetAllTransfers returned.
            switch (SelectedSortOption)
            {
                case InventorySortOptionEnum.TransferDateNewestToOldest:
                    transfersToFilter = transfersToFilter.OrderByDescending(i => i.TransferredOn);
                    break;
                case InventorySortOptionEnum.TransferDateOldestToNewest:
                    transfersToFilter = transfersToFilter.OrderBy(i => i.TransferredOn);
                    break;
            }


            // Materialized once here, so the total below sums the same list the view shows.
            Transfers = transfersToFilter.ToList();
            // Full items add their DepositAmount and partial items add their TargetAmount. Each
            // amount is normalized from its item's unit to the user's unit, and a null display
            // item counts as zero. For example, a full item of 100 and a partial target of 30,
            // both already in the user's unit, total 130.
            TotalTransferAmount = Transfers.Sum(w =>
                    w.FullInventoryItems.Sum(i => i.InventoryItemForDisplay?.DepositAmount.NormalizeAmount(i.InventoryItemForDisplay.IsMetric, UseMetric)??0M)
                    + w.PartialInventoryItems.Sum(i => i.TargetInventoryItemForDisplay != null ? i.TargetAmount.NormalizeAmount(i.TargetInventoryItemForDisplay.IsMetric, UseMetric) : 0M));
        }
    }

        #endregion Public Properties
}
