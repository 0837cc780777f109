/*
 * Loads and saves the report time-calculation settings of the family the current user owns. The
 * family id is fixed at construction; the settings are fetched asynchronously from the family
 * settings store and exposed as CalcSettings, next to fixed lists of allowed method choices.
 * Saving writes the settings back, navigates back and then runs a sync check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.Reporting;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.Settings.Main
{
    public class TimeCalculationSettingsViewModel : BrimebexViewModelBase
    {
        private readonly IFamilySettingsStore _familySettingsStore;
        private readonly Guid _familyId;
        private FamilyReportCalcSettings _calcSettings;

        public TimeCalculationSettingsViewModel(INavigationService navigationService, IFamilySettingsStore familySettingsStore) : base(navigationService)
        {
            _familySettingsStore = familySettingsStore;
            // Captured once, so later changes to the owned family do not affect this instance.
            _familyId = GlobalSettings.AppSettings.OwnerOfFamily.FamilyId;

            // Only these two interval methods are offered for selection.
            AvailableCalculateActivityIntervalMethods = new List<CalculateActivityIntervalMethodEnum>
            {
                CalculateActivityIntervalMethodEnum.PreviousStartToNextStart,
                CalculateActivityIntervalMethodEnum.PreviousEndToNextStart
            };

            AvailableCalculateOvernightSleepSessionMethods = new List<CalculateOvernightSleepSessionMethodEnum>
            {
                CalculateOvernightSleepSessionMethodEnum.EndDayTotal,
                CalculateOvernightSleepSessionMethodEnum.StartDayTotal
            };

            // The returned task is not awaited, so CalcSettings stays null until the store
            // replies; the property change then updates bindings.
            LoadSettings();
        }

        public List<CalculateActivityIntervalMethodEnum> AvailableCalculateActivityIntervalMethods { get; }
        public List<CalculateOvernightSleepSessionMethodEnum> AvailableCalculateOvernightSleepSessionMethods { get; }

        public FamilyReportCalcSettings CalcSettings
        {
            get { return _calcSettings; }
            set
            {
                if (ReferenceEquals(value, _calcSettings)) return;
                _calcSettings = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each read of SaveCommand creates a new command.
        /// </summary>
        public RelayCommand SaveCommand => new RelayCommand(
            async () =>
            {
                // The settings are stored first, then the page is left, then the sync check runs
                // with both flags false.
                await _familySettingsStore.SaveCalcSettings(_familyId, CalcSettings);
                await _navigationService.GoBack();
                await
                    ViewModelLocator.CheckAndPeformInitialSyncingAsync(false, false);
            });

        async Task LoadSettings()
        {
            CalcSettings = await _familySettingsStore.GetCalcSettings(_familyId);
        }
    }
}
