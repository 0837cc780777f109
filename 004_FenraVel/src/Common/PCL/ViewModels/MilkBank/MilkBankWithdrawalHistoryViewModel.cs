/*
 * Shows a filtered, sorted list of past milk bank withdrawals together with the total amount they
 * removed. The constructor fills the option lists, sets a date range from the first recorded
 * withdrawal to now, and selects default filters. After that, each filter or sort setter calls
 * RefreshData. RefreshData pulls all withdrawals from the state manager, applies the filters and
 * the sort, and recomputes TotalAmountWithdrawn. The _isPrepped flag keeps RefreshData inert until
 * the constructor has set every default, so the list is built once at construction rather than
 * once per default.
 */
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.MilkBank;
using FenraVel.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
  public class MilkBankWithdrawalHistoryViewModel : BrimebexViewModelBase
  {
    #region Fields ########################################################
    /// <summary>
    /// Set as the last constructor step. Until then RefreshData returns at once, because the
    /// default selections go through setters that call it.
    /// </summary>
    private readonly bool _isPrepped;

    private readonly IMilkBankStateManager _milkBankStateManager;

    /// <summary>
    /// Result of the latest RefreshData. It is replaced by a new list on each refresh rather than
    /// edited in place.
    /// </summary>
    private List<Withdrawal> _withdrawals;

    private ObservableCollection<InventorySortOptionEnum> _availableSortOptions;
    private InventorySortOptionEnum _selectedSortOption;
    private DateTime _withdrawalStartDate;
    private DateTime _withdrawalEndDate;
    private ObservableCollection<InventoryLocationEnum> _availableLocations;
    private InventoryLocationEnum _selectedLocation;
    private ObservableCollection<WithdrawalReasonEnum> _availableReasons;
    private WithdrawalReasonEnum _selectedReason;
    private string _labelFilter;
    private string _notesFilter;
    private bool _showNotes;

    /// <summary>
    /// Sum over the current Withdrawals in the unit chosen by UseMetric, recomputed on every
    /// refresh.
    /// </summary>
    private decimal _totalAmountWithdrawn;
    #endregion

    #region Properties ###################################################
    /// <summary>
    /// Read once at construction, so later changes to the account setting don't alter this
    /// instance's totals.
    /// </summary>
    public bool UseMetric { get; }
    #endregion

    public MilkBankWithdrawalHistoryViewModel(INavigationService navigationService, IMilkBankStateManager milkBankStateManager) 
      : base(navigationService)
    {
      UseMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;
      _milkBankStateManager = milkBankStateManager;

      AvailableSortOptions = new ObservableCollection<InventorySortOptionEnum>()
      {
        InventorySortOptionEnum.WithdrawalDateNewestToOldest,
        InventorySortOptionEnum.WithdrawalDateOldestToNewest
      };

      AvailableLocations = new ObservableCollection<InventoryLocationEnum>()
      {
        InventoryLocationEnum.All,
        InventoryLocationEnum.Freezer,
        InventoryLocationEnum.DeepFreezer
      };

      AvailableReasons = new ObservableCollection<WithdrawalReasonEnum>()
      {
        WithdrawalReasonEnum.All,
        WithdrawalReasonEnum.Feeding,
        WithdrawalReasonEnum.Donated,
        WithdrawalReasonEnum.Discarded,
        WithdrawalReasonEnum.Other
      };

      // The default range runs from the first withdrawal the state manager reports up to now, so
      // every recorded withdrawal falls inside it.
      _withdrawalStartDate = _milkBankStateManager.GetFirstWithdrawalDate();
      _withdrawalEndDate = DateTime.Now;

      // Each of these setters calls RefreshData, which does nothing yet because _isPrepped is
      // still false.
      SelectedSortOption = InventorySortOptionEnum.WithdrawalDateNewestToOldest;
      SelectedLocation = InventoryLocationEnum.All;
      SelectedReason = WithdrawalReasonEnum.All;

      _isPrepped = true;

      // The single real load at construction, made after every filter holds its default.
      RefreshData();
    }
    #region Bindings #####################################################
    public List<Withdrawal> Withdrawals
    {
      get { return _withdrawals; }
      set
      {
        // This is a reference comparison, so each new list from RefreshData raises a notification,
        // while assigning the same instance does not.
        if (value == _withdrawals) return;
        _withdrawals = value;
        RaisePropertyChanged(() => Withdrawals);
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
        // Every filter setter follows this pattern: store the value, notify, then rebuild the list
        // and the total.
        RefreshData();
      }
    }

    public DateTime WithdrawalStartDate
    {
      get { return _withdrawalStartDate; }
      set
      {
        if (value == _withdrawalStartDate) return;

        _withdrawalStartDate = value;
        RaisePropertyChanged(() => WithdrawalStartDate);
        RefreshData();
      }
    }

    public DateTime WithdrawalEndDate
    {
      get { return _withdrawalEndDate; }
      set
      {
        if (value == _withdrawalEndDate) return;

        _withdrawalEndDate = value;
        RaisePropertyChanged(() => WithdrawalEndDate);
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

    public InventoryLocationEnum SelectedLocation
    {
      get { return _selectedLocation; }
      set
      {
        if (value == _selectedLocation) return;
        _selectedLocation = value;
        RaisePropertyChanged(() => SelectedLocation);
        RefreshData();
      }
    }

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

    public WithdrawalReasonEnum SelectedReason
    {
      get { return _selectedReason; }
      set
      {
        if (value == _selectedReason) return;
        _selectedReason = value;
        RaisePropertyChanged(() => SelectedReason);
        RefreshData();
      }
    }

    public string LabelFilter
    {
      get { return _labelFilter; }
      set
      {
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

        // A direct reassignment would be ignored by the Withdrawals setter, which skips an
        // identical reference. Going through null raises two notifications and leaves the same
        // list in place.
        var originalWithdrawals = Withdrawals;
        Withdrawals = null;
        Withdrawals = originalWithdrawals;
      }
    }

    public decimal TotalAmountWithdrawn
    {
      get { return _totalAmountWithdrawn; }
      set
      {
        if (value == _totalAmountWithdrawn)
           return;
        _totalAmountWithdrawn = value;
        RaisePropertyChanged(() => TotalAmountWithdrawn);
      }
    }
    #endregion

    #region Methods ######################################################

    private void RefreshData()
    {
      // Guards against the setter calls made while the constructor is still assigning defaults.
      if (!_isPrepped) return;

      // The query is deferred: the lambdas read the current filter properties only when ToList
      // runs below.
      var withdrawalsQuery = _milkBankStateManager.GetAllWithdrawals().AsEnumerable();

      // "All" means no location filter; any other value keeps only exact matches.
      if (SelectedLocation != InventoryLocationEnum.All)
        withdrawalsQuery = withdrawalsQuery.Where(i => i.Location == SelectedLocation);

      if (SelectedReason != WithdrawalReasonEnum.All)
        withdrawalsQuery = withdrawalsQuery.Where(i => i.Reason == SelectedReason);

      // Only calendar days are compared, so both ends are inclusive. A withdrawal at 18:00 on the
      // end day is kept even when WithdrawalEndDate holds 09:00 of that day.
      withdrawalsQuery = withdrawalsQuery.Where(i => i.WithdrawnOn.Date >= WithdrawalStartDate.Date && i.WithdrawnOn.Date <= WithdrawalEndDate.Date);
      
      
      // A withdrawal matches if any of its individual or bulk items has a display label containing
      // the text, ignoring case. Items with no display item are skipped.
      if (!string.IsNullOrWhiteSpace(LabelFilter))
        withdrawalsQuery = withdrawalsQuery.Where(w => w.InventoryIndividualItems.Any(i => i.InventoryItemForDisplay != null && i.InventoryItemForDisplay.Label.CaseInsensitiveContains(LabelFilter)) ||
                                                       w.InventoryBulkItems.Any(i => i.InventoryItemForDisplay != null && i.InventoryItemForDisplay.Label.CaseInsensitiveContains(LabelFilter)));
      // Blank or whitespace-only filter text applies no notes filter.
      if (!string.IsNullOrWhiteSpace(NotesFilter))
        withdrawalsQuery = withdrawalsQuery.Where(i => i.Notes.CaseInsensitiveContains(NotesFilter));

      // Any other sort value applies no ordering, leaving the order the state manager returned.
      switch (SelectedSortOption)
      {
        case InventorySortOptionEnum.WithdrawalDateOldestToNewest:
          withdrawalsQuery = withdrawalsQuery.OrderBy(i => i.WithdrawnOn);
          break;
        case InventorySortOptionEnum.WithdrawalDateNewestToOldest:
          withdrawalsQuery = withdrawalsQuery.OrderByDescending(i => i.WithdrawnOn);
          break;
      }

      // Materialized once, so the total below sums exactly the rows on screen.
      Withdrawals = withdrawalsQuery.ToList();

      // Since the withdrawals already took into account all of the filters on the screen
      // We can just add it up here to get the total for the given search criteria
      TotalAmountWithdrawn = Withdrawals.Sum(w => w.InventoryIndividualItems.Sum(i =>
      {
        // An individual item counts its full deposit amount, converted from the item's own unit to
        // the screen's unit. Items with no display item add 0.
        var inventoryItem = i.InventoryItemForDisplay;
        return inventoryItem == null
          ? 0
          : inventoryItem.DepositAmount.NormalizeAmount(inventoryItem.IsMetric, UseMetric);
      }) +
      w.InventoryBulkItems.Sum(i =>
      {
        // A bulk item counts only the Amount taken in this withdrawal, not the item's deposit.
        var inventoryItem = i.InventoryItemForDisplay;
        return inventoryItem == null
          ? 0
          : i.Amount.NormalizeAmount(inventoryItem.IsMetric, UseMetric);
      }));
    }

    #endregion
  }
}
