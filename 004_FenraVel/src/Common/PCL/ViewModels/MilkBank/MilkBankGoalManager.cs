/*
 * Computes a family's milk-bank goal figures from frozen stock, each child's daily intake and
 * daily pumping, and exposes them as change-notifying properties for binding. RefreshCalculations
 * is the single entry point. It reads freezer and deep-freezer balances from the state manager and
 * loads milk-bank and report calculation settings. For each goal-enabled child it either uses an
 * entered override or averages bottle-feeding data over a fixed report window. It then derives the
 * pumping rate, a progress ratio, the remaining need and two projected dates. The report data
 * service holds child and family ids, so those ids are set again before every load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.ViewModels.Reporting;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.MilkBank;
using FenraVel.Models.Setting.Reporting;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
    public class MilkBankGoalManager : CustomModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IMilkBankStateManager _milkBankStateManager;
        private readonly IMilkBankSettingsStore _settingsStore;
        /// <summary>
        /// Shared by every load in RefreshCalculations, so each LoadData call is preceded by its
        /// own SetChildAndFamilyIds.
        /// </summary>
        private readonly IReportDataService<FenraVel.Common.PCL.ViewModels.Reporting.Data.ReportData> _reportDataService;
        private readonly IFamilySettingsStore _familySettingsStore;
        /// <summary>
        /// Used for every settings lookup and every report load.
        /// </summary>
        private readonly Guid _familyId;
        private MilkBankSettings _settings;
        private bool _isGoalConfigured;
        private decimal _totalDailyAmountConsumed;
        private decimal _dailyAmountPumped;
        private decimal _overallPercentComplete;
        private bool _isGoalComplete;
        private DateTime _estimatedLastPumpOn;
        private DateTime _supplyAdequateUntil;
        private decimal _milkAmountNeeded;
        private decimal _milkAmountOnHand;

        /// <summary>
        /// Target unit flag passed to NormalizeAmount when a child's override consumption is used.
        /// It is fixed at construction.
        /// </summary>
        public bool IsMetric { get; }

        /// <summary>
        /// Only stores the dependencies. Every calculated value stays at its default until
        /// RefreshCalculations is awaited.
        /// </summary>
        public MilkBankGoalManager(INavigationService navigationService, IMilkBankStateManager milkBankStateManager, IMilkBankSettingsStore settingsStore, IReportDataService<FenraVel.Common.PCL.ViewModels.Reporting.Data.ReportData> reportDataService, IFamilySettingsStore familySettingsStore, Guid familyId, bool isMetric)
        {
            this.IsMetric = isMetric;
            this._navigationService = navigationService;
            this._milkBankStateManager = milkBankStateManager;
            this._settingsStore = settingsStore;
            this._reportDataService = reportDataService;
            this._familySettingsStore = familySettingsStore;
            this._familyId = familyId;
        }

        /// <summary>
        /// MilkAmountOnHand is set first and unconditionally, so it updates even when no goal is
        /// configured. The other outputs change only when at least one child has a goal enabled;
        /// otherwise they keep their previous values.
        /// </summary>
        public async Task RefreshCalculations()
        {
            DateTime today = DateTime.Today;
            // Bottle-feeding and pumping averages both use this same window, from eight days
            // before today to today.
            DateTime reportStartDate = DateTime.Today.AddDays(-8);
            DateTime reportEndDate = DateTime.Today;
            this.MilkAmountOnHand = this._milkBankStateManager.GetBalance(InventoryLocationEnum.Freezer) + this._milkBankStateManager.GetBalance(InventoryLocationEnum.DeepFreezer);
            MilkBankSettings settingsResult = await this._settingsStore.GetMilkBankSettingsForFamily(this._familyId);
            FamilyReportCalcSettings settings = await this._familySettingsStore.GetCalcSettings(this._familyId);
            if (settingsResult.ChildSettings.Any(s => s.IsGoalEnabled))
            {
                this.IsGoalConfigured = true;
                decimal totalAmountToConsume = 0;
                decimal totalDailyAmountConsumed = 0;
                // Iterates a materialized list of only the goal-enabled children. The loop writes
                // results onto these child objects, which later become visible through Settings.
                foreach (MilkBankSettingsChild child in settingsResult.ChildSettings.Where(c => c.IsGoalEnabled).ToList())
                {
                    decimal breastMilkAmountPerDayToUseInCalculations;
                    // An entered override takes precedence over measured data. It is passed
                    // through NormalizeAmount with the override's own metric flag and this
                    // manager's IsMetric.
                    if (child.IsOverrideMilkConsumption)
                    {
                        breastMilkAmountPerDayToUseInCalculations = child.OverrideDailyMilkConsumptionAmount.NormalizeAmount(child.IsMetricOverrideMilkConsumption, this.IsMetric);
                    }
                    else
                    {
                        // Sets this child's ids on the shared report service before the load that
                        // depends on them.
                        this._reportDataService.SetChildAndFamilyIds(this._familyId, child.ChildId);
                        FenraVel.Common.PCL.ViewModels.Reporting.Data.ReportData childReportData = await this._reportDataService.LoadData(
                            new List<ValidMenuItems> { ValidMenuItems.BottleFeeding },
                            reportStartDate,
                            reportEndDate,
                            settings
                        );
                        var bottleStat = new Reporting.ActivityStatsParts.BottleFeedingStatViewModelPart(this._navigationService, this._familySettingsStore);
                        await bottleStat.RefreshData(childReportData, new ReportDailyAverageOrMedianData(CalculationMethodEnum.Average, settings));
                        // The measured average is written back onto the child entry and also used
                        // as this child's daily rate.
                        child.AverageMilkConsumption = bottleStat.BreastMilkAmountPerDay;
                        breastMilkAmountPerDayToUseInCalculations = bottleStat.BreastMilkAmountPerDay;
                        bottleStat = null;
                    }
                    totalDailyAmountConsumed += breastMilkAmountPerDayToUseInCalculations;

                    // A child without a birth date still adds to the daily total but adds nothing
                    // to the amount still to consume.
                    if (child.Child?.BirthDate != null)
                    {
                        DateTime? goalDateOfBirthForChild = child.Child.BirthDate.Value.Date.AddMonths(child.GoalFeedWithBreastMilkUntilAgeInMonths);
                        // Only a goal age still in the future adds remaining need. Both dates are
                        // at midnight, so Days is a whole count. For example, a goal 100 days away
                        // at 25 per day adds 2500.
                        if (goalDateOfBirthForChild > today)
                        {
                            child.EstimatedTotalAmountToConsumeBeforeGoalAge = (goalDateOfBirthForChild.Value - today).Days * breastMilkAmountPerDayToUseInCalculations;
                            totalAmountToConsume += child.EstimatedTotalAmountToConsumeBeforeGoalAge;
                        }
                    }
                }
                this.TotalDailyAmountConsumed = totalDailyAmountConsumed;
                // A family-wide pumping override replaces measured data. Otherwise the pumping
                // report is loaded with no child id set.
                if (settingsResult.IsOverridePumpingAmount)
                {
                    this.DailyAmountPumped = settingsResult.OverrideDailyPumpingAmount;
                }
                else
                {
                    this._reportDataService.SetChildAndFamilyIds(this._familyId, null);
                    FenraVel.Common.PCL.ViewModels.Reporting.Data.ReportData reportData = await this._reportDataService.LoadData(
                        new List<ValidMenuItems> { ValidMenuItems.Pumping },
                        reportStartDate,
                        reportEndDate,
                        settings
                    );
                    ReportDailyAverageOrMedianData averagesReportData = new ReportDataDailyAveragesOrMedians().GetDailyAverageData(reportData, CalculationMethodEnum.Average, settings);
                    this.DailyAmountPumped = averagesReportData.PumpingAmountPerDay;
                }

                // With nothing left to consume, progress counts as complete (1), which also avoids
                // dividing by zero. Otherwise 1500 on hand against 2500 needed gives 0.6.
                if (totalAmountToConsume == 0)
                {
                    this.OverallPercentComplete = 1;
                }
                else
                {
                    this.OverallPercentComplete = this.MilkAmountOnHand / totalAmountToConsume;
                }
                this.IsGoalComplete = this.OverallPercentComplete >= 1;
                // Negative when stock exceeds the remaining need: 3000 on hand against 2500 needed
                // gives -500.
                this.MilkAmountNeeded = totalAmountToConsume - this.MilkAmountOnHand;
                // Assigned after the loop, so it carries the child entries updated above.
                this.Settings = settingsResult;
                // Counts the days of pumping needed to cover the shortfall: (2500 - 1500) / 40 per
                // day gives 25, so the result is today plus 25 days. A surplus gives a negative
                // count and a past date. With no pumping, today is used and no division happens.
                if (this.DailyAmountPumped != 0)
                {
                    this.EstimatedLastPumpOn = DateTime.Today.AddDays((double)((totalAmountToConsume - this.MilkAmountOnHand) / this.DailyAmountPumped));
                }
                else
                {
                    this.EstimatedLastPumpOn = DateTime.Today;
                }
                // Set only when stock exceeds the total remaining need; otherwise
                // SupplyAdequateUntil keeps its previous value. For example, 3000 on hand at 25
                // per day lasts 120 days from today.
                if (this.MilkAmountOnHand > totalAmountToConsume)
                {
                    if (this.TotalDailyAmountConsumed != 0)
                    {
                        var x = this.MilkAmountOnHand / this.TotalDailyAmountConsumed;
                        this.SupplyAdequateUntil = DateTime.Today.AddDays((double)x);
                    }
                    else
                    {
                        this.SupplyAdequateUntil = DateTime.Today;
                    }
                }
            }
            else
            {
                // Only this flag changes here; figures from any earlier run remain as they were.
                this.IsGoalConfigured = false;
            }
        }

        /// <summary>
        /// Like every settable property below, the setter returns early on an equal value, so no
        /// change notification fires for a repeated assignment.
        /// </summary>
        public MilkBankSettings Settings
        {
            get => this._settings;
            set
            {
                if (value == this._settings) return;
                this._settings = value;
                this.RaisePropertyChanged();
            }
        }
        public bool IsGoalConfigured
        {
            get => this._isGoalConfigured;
            set
            {
                if (value == this._isGoalConfigured) return;
                this._isGoalConfigured = value;
                this.RaisePropertyChanged();
            }
        }

        public decimal TotalDailyAmountConsumed
        {
            get => this._totalDailyAmountConsumed;
            set
            {
                if (value == this._totalDailyAmountConsumed) return;
                this._totalDailyAmountConsumed = value;
                this.RaisePropertyChanged();
            }
        }

        public decimal DailyAmountPumped
        {
            get => this._dailyAmountPumped;
            set
            {
                if (value == this._dailyAmountPumped) return;
                this._dailyAmountPumped = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Stored as a ratio where 1 means complete. The setter also notifies
        /// OverallPercentCompleteAsWholeNumber, because that value is derived from this field and
        /// has no setter.
        /// </summary>
        public decimal OverallPercentComplete
        {
            get => this._overallPercentComplete;
            set
            {
                if (value == this._overallPercentComplete) return;
                this._overallPercentComplete = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(OverallPercentCompleteAsWholeNumber));
            }
        }
        /// <summary>
        /// Truncates rather than rounds, so 0.666 becomes 66. A ratio above 1 gives a value above
        /// 100.
        /// </summary>
        public int OverallPercentCompleteAsWholeNumber => (int)(this._overallPercentComplete * 100);

        public bool IsGoalComplete
        {
            get => this._isGoalComplete;
            set
            {
                if (value == this._isGoalComplete) return;
                this._isGoalComplete = value;
                this.RaisePropertyChanged();
            }
        }

        public DateTime EstimatedLastPumpOn
        {
            get => this._estimatedLastPumpOn;
            set
            {
                if (value == this._estimatedLastPumpOn) return;
                this._estimatedLastPumpOn = value;
                this.RaisePropertyChanged();
            }
        }

        public DateTime SupplyAdequateUntil
        {
            get => this._supplyAdequateUntil;
            set
            {
                if (value == this._supplyAdequateUntil) return;
                this._supplyAdequateUntil = value;
                this.RaisePropertyChanged();
            }
        }

        public decimal MilkAmountNeeded
        {
            get => this._milkAmountNeeded;
            set
            {
                if (value == this._milkAmountNeeded) return;
                this._milkAmountNeeded = value;
                this.RaisePropertyChanged();
            }
        }

        public decimal MilkAmountOnHand
        {
            get => this._milkAmountOnHand;
            set
            {
                if (value == this._milkAmountOnHand) return;
                this._milkAmountOnHand = value;
                this.RaisePropertyChanged();
            }
        }
    }
}
