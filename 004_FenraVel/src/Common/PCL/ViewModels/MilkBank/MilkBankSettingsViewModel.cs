/*
 * Loads and edits one family's milk bank settings. The constructor starts loading the stored
 * settings into Settings without waiting for them. PrepSettingsForEdit then loads a separate copy
 * into SettingsForEdit. For each child it fills in the average breast milk consumption, and for
 * the family it fills in the daily pumping amount, both from the last eight days of report data.
 * SaveSettings stamps the dates and stores that copy. It then sends sync and state-changed
 * messages, makes the copy the current Settings, and can navigate back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.MilkBank;
using FenraVel.Models.Setting.Reporting;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
    public class MilkBankSettingsViewModel : BrimebexViewModelBase
    {
        #region Member Variables

        private readonly IMilkBankSettingsStore _milkBankSettingsStore;
        private readonly IReportDataService<ReportData> _reportDataService;
        private readonly IFamilySettingsStore _familySettingsStore;
        private readonly Guid _familyId;
        private MilkBankSettings _settings;
        private List<int> _availableExpirationAdjustmentAmounts;
        private List<int> _availableGoalMonths;
        private decimal _dailyPumpingAmount;
        private MilkBankSettings _settingsForEdit;

        #endregion Member Variables


        #region Init

        public bool IsMetric { get; }
        public MilkBankSettingsViewModel(INavigationService navigationService, IMilkBankSettingsStore milkBankSettingsStore,
            IReportDataService<ReportData> reportDataService, IFamilySettingsStore familySettingsStore, Guid familyId, bool isMetric) : base(navigationService)
        {
            _milkBankSettingsStore = milkBankSettingsStore;
            _reportDataService = reportDataService;
            _familySettingsStore = familySettingsStore;
            _familyId = familyId;
            IsMetric = isMetric;
            // Range(0, 24) yields the 24 values 0 through 23.
            AvailableExpirationAdjustmentAmounts = Enumerable.Range(0, 24).ToList();
            // Not awaited, so the constructor returns before Settings is set. Bindings see null
            // until the store answers and the setter raises its change notice. Any exception stays
            // on the discarded task.
            PrepData();
        }



        #endregion Init

        #region Public Properties

        public MilkBankSettings Settings
        {
            get { return _settings; }
            set
            {
                // This is a reference comparison, so assigning the same instance again raises no
                // notice.
                if (value == _settings) return;
                _settings = value;
                RaisePropertyChanged(() => Settings);
            }
        }

        public List<int> AvailableExpirationAdjustmentAmounts
        {
            get { return _availableExpirationAdjustmentAmounts; }
            set
            {
                if (value == _availableExpirationAdjustmentAmounts) return;
                _availableExpirationAdjustmentAmounts = value;
                RaisePropertyChanged(() => AvailableExpirationAdjustmentAmounts);
            }
        }

        /// <summary>
        /// Built once, on first read, as 0 through 47 and then cached. No change notice is needed
        /// because the list is never replaced.
        /// </summary>
        public List<int> AvailableGoalMonths => _availableGoalMonths ?? (_availableGoalMonths = Enumerable.Range(0, 48).ToList());

        public decimal DailyPumpingAmount
        {
            get { return _dailyPumpingAmount; }
            set
            {
                if (value == _dailyPumpingAmount) return;
                _dailyPumpingAmount = value;
                RaisePropertyChanged(() => DailyPumpingAmount);
            }
        }


        private async Task PrepData()
        {
            Settings = await _milkBankSettingsStore.GetMilkBankSettingsForFamily(_familyId);
        }

        public MilkBankSettings SettingsForEdit
        {
            get { return _settingsForEdit; }
            set
            {
                if (value == _settingsForEdit) return;
                _settingsForEdit = value;
                RaisePropertyChanged(() => SettingsForEdit);
            }
        }

        //NOTE: You have to call this after settings are loaded and loaded from user prefs ... specifically the calc settings needs to be set at user level
        public async Task PrepSettingsForEdit()
        {
            // The window runs from eight days before today up to today. For example, on the 10th
            // the bounds passed to LoadData are the 2nd and the 10th.
            var endDate = DateTime.Today;
            var startDate = DateTime.Today.AddDays(-8);

            // Fetched once and reused for every child's load and for the pumping load.
            FamilyReportCalcSettings calcSettings = await _familySettingsStore.GetCalcSettings(_familyId);

            // Loaded again from the store rather than taken from Settings.
            SettingsForEdit = await _milkBankSettingsStore.GetMilkBankSettingsForFamily(_familyId);

            foreach (var childSettings in SettingsForEdit.ChildSettings)
            {
                // The report service keeps the ids as shared state, so they must be set before
                // each LoadData call.
                _reportDataService.SetChildAndFamilyIds(_familyId, childSettings.ChildId);

                var feedingForBabyData =
                await _reportDataService.LoadData(new List<ValidMenuItems> {ValidMenuItems.BottleFeeding}, startDate, endDate, calcSettings);


                //NOTE: This is doing some calculation work, it is not 'pure' data
                //  We are only retrieving breastmilk ... so don't worry about a formula or bottle that could get NaN

                var feedingStatPart = new BottleFeedingStatViewModelPart(_navigationService, _familySettingsStore);
                // Uses the average, not the median, of the daily values.
                await feedingStatPart.RefreshData(feedingForBabyData, new ReportDailyAverageOrMedianData(CalculationMethodEnum.Average, calcSettings));

                // The part's per-day breast milk amount becomes this child's average consumption.
                childSettings.AverageMilkConsumption = feedingStatPart.BreastMilkAmountPerDay;
            }
            // Replaces the collection with a new one ordered by child name. This happens after the
            // loop has filled in the consumption values.
            SettingsForEdit.ChildSettings = SettingsForEdit.ChildSettings.OrderBy(c => c.Child.Name).ToObservableCollection();

            // Clears the child id left over from the last loop pass before loading family-level
            // pumping data.
            _reportDataService.SetChildAndFamilyIds(_familyId, null);
            var pumpingData =
                await _reportDataService.LoadData(new List<ValidMenuItems> {ValidMenuItems.Pumping}, startDate, endDate, calcSettings);

            var dailyAvgInventory = new ReportDataDailyAveragesOrMedians();
            var avgInventoryForReportPeriod = dailyAvgInventory.GetDailyAverageData(pumpingData, CalculationMethodEnum.Average, calcSettings);
            DailyPumpingAmount = avgInventoryForReportPeriod.PumpingAmountPerDay;
        }

        /// <summary>
        /// A new command is created on each read, and it always navigates back after saving.
        /// </summary>
        public RelayCommand SaveSettingsCommand => new RelayCommand(async () => { await SaveSettings(true); });
        public async Task SaveSettings(bool shouldNavigateBack)
        {
            // LastUpdatedOn changes on every save. CreatedOn is set only while it still holds
            // default(DateTime).
            SettingsForEdit.LastUpdatedOn = DateTime.Now;
            if (SettingsForEdit.CreatedOn == default(DateTime))
                SettingsForEdit.CreatedOn = DateTime.Now;
            await _milkBankSettingsStore.SaveAsync(SettingsForEdit);

            // The messages go out only after the store save has completed.
            Messenger.Default.Send(new SyncMilkBankMessage());
            Messenger.Default.Send(new MilkBankStateChangedMessage(default(Guid), false));
            // After this, Settings and SettingsForEdit refer to the same object until
            // PrepSettingsForEdit loads a new copy.
            Settings = SettingsForEdit;
            if (shouldNavigateBack)
                await _navigationService.GoBack();
        }

        #endregion Public Properties
    }
}
