/*
 * Backs a screen that lists available milk bank inventory, lets the user filter, sort and tick
 * items, and hands the chosen items back to the previous page. PrepData seeds the filters and must
 * run before anything is listed. After that, every filter setter and every
 * MilkBankStateChangedMessage rebuilds InventoryItems from the state manager through
 * RefreshAvailableInventory. Ticks are remembered across rebuilds in a private list, so an item
 * hidden by a filter keeps its selection when it reappears. SelectInventoryCommand checks the bulk
 * rule, navigates back and then broadcasts the selection as a MilkBankInventorySelectedMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;
using FenraVel.Resx.Shared;
using FenraVel.Resx.MilkBank;
using FenraVel.ViewModels.Base;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
    public class MilkBankViewSelectInventoryViewModel : BrimebexViewModelBase
    {
        private readonly IMilkBankStateManager _milkBankStateManager;
        /// <summary>
        /// Stays false until PrepData has set all filters. While it is false, the setter-triggered
        /// refreshes during seeding return early, and only the explicit refresh at the end of
        /// PrepData runs.
        /// </summary>
        private bool _isPrepped;
        /// <summary>
        /// Selections remembered across rebuilds. RefreshAvailableInventory adds ticked rows and
        /// drops unticked visible rows, while entries for items currently filtered out are left
        /// untouched.
        /// </summary>
        private readonly List<InventoryItem> _selectedItems = new List<InventoryItem>();
        /// <summary>
        /// Set while the select-all loop writes every row, so SelectableItemChanged skips per-row
        /// validation and recounting until the loop is done.
        /// </summary>
        private bool _updatingSelectedStatusForAllItems;

        public MilkBankViewSelectInventoryViewModel(INavigationService navigationService, IMilkBankStateManager milkBankStateManager) : base(navigationService)
        {
            _milkBankStateManager = milkBankStateManager;

            AvailableInventoryTypes = new ObservableCollection<InventoryTypeEnum>
            {
                InventoryTypeEnum.All,
                InventoryTypeEnum.Individual,
                InventoryTypeEnum.Bulk
            };

            AvailableLocations = new ObservableCollection<InventoryLocationEnum>
            {
                InventoryLocationEnum.All,
                InventoryLocationEnum.DeepFreezer,
                InventoryLocationEnum.Freezer
            };

            AvailableSortOptions = new ObservableCollection<InventorySortOptionEnum>
            {
                InventorySortOptionEnum.DepositDateOldestToNewest,
                InventorySortOptionEnum.DepositDateNewestToOldest,
                InventorySortOptionEnum.ExpirationDateOldestToNewest,
                InventorySortOptionEnum.ExpirationDateNewestToOldest,
            };

            RegisterMessages();
        }

        private void RegisterMessages()
        {
            // The refresh is queued through the dispatcher's BeginInvoke rather than run inline,
            // so it runs as separate dispatcher work after the current work. Before PrepData it
            // does nothing.
            Messenger.Default.Register<MilkBankStateChangedMessage>(this, m =>
            {
                GlobalServices.DispatcherService.BeginInvoke(RefreshAvailableInventory);
            });
        }

        private ViewTypeEnum _viewType;
        public ViewTypeEnum ViewType
        {
            get { return _viewType; }
            set
            {
                if (value == _viewType) return;
                _viewType = value;
                RaisePropertyChanged(() => ViewType);
            }
        }

        private List<SelectableItem<InventoryItem>> _inventoryItems;
        public List<SelectableItem<InventoryItem>> InventoryItems
        {
            // Never returns null: a missing list is replaced by an empty one and stored in the
            // field, so a read between the two assignments in ShowNotes leaves an empty list
            // behind.
            get { return _inventoryItems ?? (_inventoryItems = new List<SelectableItem<InventoryItem>>()); }
            set
            {
                // Assigning the same list instance is a no-op that raises nothing. Otherwise rows
                // of the outgoing list are unhooked before the swap and rows of the new list are
                // hooked after it, so only listed rows drive the selection logic.
                if (ReferenceEquals(value, _inventoryItems)) return;
                if (_inventoryItems != null)
                {
                    foreach (var item in _inventoryItems)
                    {
                        item.PropertyChanged -= SelectableItemChanged;
                    }
                }
                _inventoryItems = value;
                RaisePropertyChanged(() => InventoryItems);
                if (_inventoryItems != null)
                {
                    foreach (var item in _inventoryItems)
                    {
                        item.PropertyChanged += SelectableItemChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to a row's Selected flag: runs the bulk rule, then recomputes the select-all
        /// tri-state and the selected total. ValidateSelectedItems is started without awaiting, but
        /// its untick of the offending row happens before its first await, so the recount below
        /// already sees it. That untick raises this handler again, where the count is back to one
        /// and validation passes.
        /// </summary>
        private void SelectableItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Selected") return;
            if (_updatingSelectedStatusForAllItems) return;
            ValidateSelectedItems(sender as ISelectableItem);
            RefreshSelectedUnSelectedStatus();
            RaisePropertyChanged(() => AmountSelected);
        }

        private bool _showLocationPicker;
        public bool ShowLocationPicker
        {
            get { return _showLocationPicker; }
            set
            {
                if (value == _showLocationPicker) return;
                _showLocationPicker = value;
                RaisePropertyChanged(() => ShowLocationPicker);
            }
        }

        private bool _showInventoryTypeIcon;
        public bool ShowInventoryTypeIcon
        {
            get { return _showInventoryTypeIcon; }
            set
            {
                if (value == _showInventoryTypeIcon) return;
                _showInventoryTypeIcon = value;
                RaisePropertyChanged(() => ShowInventoryTypeIcon);
            }
        }

        private ObservableCollection<InventoryLocationEnum> _availableLocations;
        public ObservableCollection<InventoryLocationEnum> AvailableLocations
        {
            get { return _availableLocations; }
            set
            {
                if (ReferenceEquals(value, _availableLocations)) return;
                _availableLocations = value;
                RaisePropertyChanged(() => AvailableLocations);
            }
        }

        private InventoryLocationEnum _selectedLocation;
        public InventoryLocationEnum SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                if (value == _selectedLocation) return;
                _selectedLocation = value;
                RaisePropertyChanged(() => SelectedLocation);
                // Each filter setter triggers a full rebuild; assigning the current value again
                // rebuilds nothing.
                RefreshAvailableInventory();
            }
        }

        public decimal AmountSelected
        {
            get
            {
                if (InventoryItems.Count == 0) return decimal.Zero;
                // Each balance is converted by MathHelpers.NormalizeAmount from the item's own
                // unit (IsMetric) to the unit the state manager currently uses, so metric and
                // non-metric rows can be added together.
                return InventoryItems.Where(i => i.Selected).Sum(i => MathHelpers.NormalizeAmount(i.Item.Balance, i.Item.IsMetric, _milkBankStateManager.UseMetric));
            }
        }

        public decimal AmountDisplayed
        {
            // Same conversion as AmountSelected, but over every listed row, ticked or not.
            get { return InventoryItems.Sum(i => MathHelpers.NormalizeAmount(i.Item.Balance, i.Item.IsMetric, _milkBankStateManager.UseMetric)); }
        }

        public string AmountDisplayedAsString
        {
            get
            {
                // Formats the displayed total with the shared decimal format and appends the
                // millilitre or fluid-ounce suffix according to UseMetric.
                return AmountDisplayed.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + (_milkBankStateManager.UseMetric ? Locale_Shared.FluidMillilitersSuffix : Locale_Shared.FluidOuncesSuffix);
            }
        }

        private ObservableCollection<InventorySortOptionEnum> _availableSortOptions;
        public ObservableCollection<InventorySortOptionEnum> AvailableSortOptions
        {
            get { return _availableSortOptions; }
            set
            {
                if (ReferenceEquals(value, _availableSortOptions)) return;
                _availableSortOptions = value;
                RaisePropertyChanged(() => AvailableSortOptions);
            }
        }

        private InventorySortOptionEnum _selectedSortOption;
        public InventorySortOptionEnum SelectedSortOption
        {
            get { return _selectedSortOption; }
            set
            {
                if (value == _selectedSortOption) return;
                _selectedSortOption = value;
                RaisePropertyChanged(() => SelectedSortOption);
                RefreshAvailableInventory();
            }
        }

        private DateTime _depositStartDate;
        public DateTime DepositStartDate
        {
            get { return _depositStartDate; }
            set
            {
                if (value == _depositStartDate) return;
                _depositStartDate = value;
                RaisePropertyChanged(() => DepositStartDate);
                RefreshAvailableInventory();
            }
        }

        private DateTime _depositEndDate;
        public DateTime DepositEndDate
        {
            get { return _depositEndDate; }
            set
            {
                if (value == _depositEndDate) return;
                _depositEndDate = value;
                RaisePropertyChanged(() => DepositEndDate);
                RefreshAvailableInventory();
            }
        }

        private ObservableCollection<InventoryTypeEnum> _availableInventoryTypes;
        public ObservableCollection<InventoryTypeEnum> AvailableInventoryTypes
        {
            get { return _availableInventoryTypes; }
            set
            {
                if (ReferenceEquals(value, _availableInventoryTypes)) return;
                _availableInventoryTypes = value;
                RaisePropertyChanged(() => AvailableInventoryTypes);
            }
        }

        private InventoryTypeEnum _selectedInventoryType;
        public InventoryTypeEnum SelectedInventoryType
        {
            get { return _selectedInventoryType; }
            set
            {
                if (value == _selectedInventoryType) return;
                _selectedInventoryType = value;
                RaisePropertyChanged(() => SelectedInventoryType);
                RefreshAvailableInventory();
            }
        }

        private string _labelFilter;
        public string LabelFilter
        {
            get { return _labelFilter; }
            set
            {
                if (value == _labelFilter) return;
                _labelFilter = value;
                RaisePropertyChanged(() => LabelFilter);
                RefreshAvailableInventory();
            }
        }

        private string _notesFilter;
        public string NotesFilter
        {
            get { return _notesFilter; }
            set
            {
                if (value == _notesFilter) return;
                _notesFilter = value;   
                RaisePropertyChanged(() => NotesFilter);
                RefreshAvailableInventory();
            }
        }

        private bool _showNotes;
        public bool ShowNotes
        {
            get { return _showNotes; }
            set
            {
                if (value == _showNotes) return;
                _showNotes = value;
                RaisePropertyChanged(() => ShowNotes);
                // Assigning null and then the same list forces two change notifications, so bound
                // views redraw the rows with or without notes. The null step unhooks every row and
                // the second step hooks them again, so each handler stays attached once.
                var inventory = InventoryItems;
                InventoryItems = null;
                InventoryItems = inventory;
            }
        }

        private bool _isForDonation;
        public bool IsForDonation
        {
            get { return _isForDonation; }
            set
            {
                if (value == _isForDonation) return;
                _isForDonation = value;
                RaisePropertyChanged(() => IsForDonation);
                RefreshAvailableInventory();
            }
        }

        private bool _showIsForDonationFilter;
        public bool ShowIsForDonationFilter
        {
            get { return _showIsForDonationFilter; }
            set
            {
                if (value == _showIsForDonationFilter) return;
                _showIsForDonationFilter = value;
                RaisePropertyChanged(() => ShowIsForDonationFilter);
            }
        }
        
        /// <summary>
        /// Tri-state for the select-all control: true when every listed row is ticked, false when
        /// none is, and null when the selection is mixed.
        /// </summary>
        private bool? _selectUnSelectAllStatus;
        public bool? SelectUnSelectAllStatus
        {
            get { return _selectUnSelectAllStatus; }
            set
            {
                if (Equals(value, _selectUnSelectAllStatus)) return;
                _selectUnSelectAllStatus = value;
                RaisePropertyChanged(() => SelectUnSelectAllStatus);
                // A null value changes no rows; true or false is pushed to every row. When
                // RefreshSelectedUnSelectedStatus sets true or false, the rows already hold that
                // value, so the push changes nothing.
                UpdateSelectFlagOnAllItems();
                RaisePropertyChanged(() => AmountSelected);
            }
        }
        
        private void UpdateSelectFlagOnAllItems()
        {
            if (!_selectUnSelectAllStatus.HasValue) return;
            _updatingSelectedStatusForAllItems = true;
            foreach (var item in InventoryItems)
            {
                item.Selected = _selectUnSelectAllStatus.Value;
            }
            _updatingSelectedStatusForAllItems = false;
        }

        /// <summary>
        /// Enforces that only one row may be ticked while the Bulk type filter is active; other
        /// type filters always pass. When called for a row, that row is unticked before the prompt.
        /// When called with null from SelectInventory, nothing is unticked and the false result
        /// stops the selection. Example: under Bulk with row A ticked, ticking B gives a count of
        /// 2, so B is unticked, the prompt shows and false is returned.
        /// </summary>
        private async Task<bool> ValidateSelectedItems(ISelectableItem item)
        {           
            if(SelectedInventoryType == InventoryTypeEnum.Bulk)
            {
                if (InventoryItems.Count(i => i.Selected) > 1)
                {
                    if (item != null) item.Selected = false;

                    await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                        Locale_MilkBank_ViewSelectInventory.Notification_OnlyOneBulkItemCanBeSelected_Caption,
                        Locale_MilkBank_ViewSelectInventory.Notification_OnlyOneBulkItemCanBeSelected_Message,
                        new[] { Locale_Shared.OkButtonLabel });
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A new RelayCommand is built on each read. It has no CanExecute, so the check runs inside
        /// SelectInventory.
        /// </summary>
        public RelayCommand SelectInventoryCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await SelectInventory();
                });
            }
        }

        private async Task SelectInventory()
        {
            if (!await ValidateSelectedItems(null)) return;
            // The selection is captured before navigating back. The message is sent only after
            // GoBack has completed.
            var selectedItems = InventoryItems.Where(i => i.Selected).Select(i => i.Item).ToList();
            await _navigationService.GoBack();
            Messenger.Default.Send(new MilkBankInventorySelectedMessage(SelectedInventoryType, selectedItems));
        }

        /// <summary>
        /// Seeds the filters. The view type picks the default sort: newest deposits first for
        /// ViewInventory, oldest first otherwise. The deposit range runs from the first recorded
        /// deposit to now, and the location picker appears only when no specific location was
        /// passed. Previously chosen items are re-ticked by Id after the first refresh. Each tick
        /// goes through SelectableItemChanged, so under the Bulk filter a second item is unticked
        /// and the prompt is shown.
        /// </summary>
        public void PrepData(ViewTypeEnum viewType, InventoryTypeEnum inventoryType, InventoryLocationEnum location, List<InventoryItem> existingSelectedItems)
        {
            ViewType = viewType;
            ShowLocationPicker = location == InventoryLocationEnum.All;
            
            SelectedLocation = location;
            SelectedInventoryType = inventoryType;
            DepositStartDate = _milkBankStateManager.GetFirstDepositDate();
            DepositEndDate = DateTime.Now;

            if (ViewType == ViewTypeEnum.ViewInventory) SelectedSortOption = InventorySortOptionEnum.DepositDateNewestToOldest;
            else SelectedSortOption = InventorySortOptionEnum.DepositDateOldestToNewest;

            _isPrepped = true;

            // The one refresh during seeding that actually fills the list.
            RefreshAvailableInventory();
            
            // The type icon shows only in ViewInventory and only when the listed rows mix
            // individual and bulk items. Both this and the donation-filter visibility are judged
            // on the list from the first refresh and are not updated by later filter changes.
            ShowInventoryTypeIcon = viewType == ViewTypeEnum.ViewInventory 
                && InventoryItems.Any(i => i.Item.Type == InventoryTypeEnum.Individual) 
                && InventoryItems.Any(i => i.Item.Type == InventoryTypeEnum.Bulk);

            ShowIsForDonationFilter = InventoryItems.Any(i => i.Item.IsForDonation);
            
            if (existingSelectedItems != null)
            {
                foreach (var selectedItem in existingSelectedItems)
                {
                    var item = InventoryItems.FirstOrDefault(i => i.Item.Id == selectedItem.Id);
                    if (item != null) item.Selected = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list in three steps. It saves the ticks of the currently listed rows into
        /// _selectedItems. It then applies every active filter and the sort to the state manager's
        /// available items. Finally it wraps the results as new rows, ticked when the same object
        /// instance is in _selectedItems, so selection carries over only to rows backed by the same
        /// instances as before.
        /// </summary>
        private void RefreshAvailableInventory()
        {
            if (!_isPrepped) return;

            foreach (var item in InventoryItems)
            {
                if (item.Selected)
                {
                    if (!_selectedItems.Contains(item.Item)) _selectedItems.Add(item.Item);
                }
                else _selectedItems.Remove(i => ReferenceEquals(i, item.Item));
            }

            // The cast lets the Where and OrderBy results below be reassigned to one variable.
            var availInventory = (IEnumerable<InventoryItem>) _milkBankStateManager.GetAllAvailableInventoryItems();

            if (SelectedLocation != InventoryLocationEnum.All)
                availInventory = availInventory.Where(i => i.Location == SelectedLocation);

            // Both ends compare dates without the time and are inclusive. With DepositEndDate set
            // to now at 09:00, an item deposited at 21:00 the same day is still listed.
            availInventory = availInventory.Where(i => i.DepositedOn.Date >= DepositStartDate.Date && i.DepositedOn.Date <= DepositEndDate.Date);

            if (SelectedInventoryType != InventoryTypeEnum.All)
                availInventory = availInventory.Where(i => i.Type == SelectedInventoryType);

            // Blank or whitespace text applies no filter; otherwise the match is a
            // case-insensitive substring match in the current culture.
            if (!string.IsNullOrWhiteSpace(LabelFilter))
                availInventory = availInventory.Where(i => StringHelpers.CaseInsensitiveContains(i.Label, LabelFilter, StringComparison.CurrentCultureIgnoreCase));

            if (!string.IsNullOrWhiteSpace(NotesFilter))
                availInventory = availInventory.Where(i => StringHelpers.CaseInsensitiveContains(i.Notes, NotesFilter, StringComparison.CurrentCultureIgnoreCase));

            // Only narrows the list when true; false lists donation and non-donation items alike.
            if (IsForDonation)
                availInventory = availInventory.Where(i => i.IsForDonation);

            // A sort value outside these four keeps the order returned by the state manager.
            switch (SelectedSortOption)
            {
                case InventorySortOptionEnum.DepositDateOldestToNewest:
                    availInventory = availInventory.OrderBy(i => i.DepositedOn);
                    break;
                case InventorySortOptionEnum.DepositDateNewestToOldest:
                    availInventory = availInventory.OrderByDescending(i => i.DepositedOn);
                    break;
                case InventorySortOptionEnum.ExpirationDateOldestToNewest:
                    availInventory = availInventory.OrderBy(i => i.ExpiresOn);
                    break;
                case InventorySortOptionEnum.ExpirationDateNewestToOldest:
                    availInventory = availInventory.OrderByDescending(i => i.ExpiresOn);
                    break;
            }

            // Assigning through the property hooks the new rows and unhooks the old ones.
            InventoryItems = availInventory.Select(i => new SelectableItem<InventoryItem>(i) { Selected = _selectedItems.Any(s => ReferenceEquals(s, i)) }).ToList();

            // Rows built above are ticked in their initializer, before any handler is attached, so
            // SelectableItemChanged never ran for them. The status and totals are therefore
            // recomputed here.
            RefreshSelectedUnSelectedStatus();
            RaisePropertyChanged(() => AmountSelected);
            RaisePropertyChanged(() => AmountDisplayed);
            RaisePropertyChanged(() => AmountDisplayedAsString);
        }

        /// <summary>
        /// Derives the select-all tri-state from the listed rows: with 5 rows, 5 ticked gives true,
        /// 0 gives false and 3 gives null. An empty list hits the first check (0 equals 0) and
        /// yields true.
        /// </summary>
        private void RefreshSelectedUnSelectedStatus()
        {
            var inventoryItems = InventoryItems;
            var selectedItemsCount = inventoryItems.Count(i => i.Selected);
            if (selectedItemsCount == inventoryItems.Count)
            {
                SelectUnSelectAllStatus = true;
                return;
            }
            if (selectedItemsCount == 0)
            {
                SelectUnSelectAllStatus = false;
                return;
            }

            SelectUnSelectAllStatus = null;
        }
    }
}
