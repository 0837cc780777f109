/*
 * Exposes the app-wide night mode settings for editing and saves them when the command runs.
 */
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.NightMode;
using FenraVel.Models.Setting;
using FenraVel.ViewModels.Base;
using GalaSoft.MvvmLight.Command;


namespace FenraVel.Common.PCL.ViewModels.Settings.Main
{
    public class NightModeSettingsViewModel : BrimebexViewModelBase
    {
        public NightModeSettingsViewModel(INavigationService navigationService) : base(navigationService)
        {
            Settings = GlobalSettings.AppSettings.NightModeSettings;
            // On an OS without a phone night mode setting, any other mode type is switched to
            // CustomSettings and saved at once, so CustomSettings is the only mode kept there.
            if (!SupportsPhoneNightModeSetting && Settings.ModeType != NightModeTypeEnum.CustomSettings)
            {
                Settings.ModeType = NightModeTypeEnum.CustomSettings;
                GlobalSettings.AppSettings.SaveNightModeSettings();
            }
        }

        public NightModeSettings Settings
        {
            get { return _settings; }
            set
            {
                // Reference check, so only assigning the same settings object is skipped.
                if (ReferenceEquals(value, _settings)) return;
                _settings = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Created on first read and cached for later reads.
        /// </summary>
        public RelayCommand SaveSettingsCommand => _saveSettingsCommand ?? (_saveSettingsCommand = new RelayCommand(SaveSettings));
        /// <summary>
        /// Property initializers run before the constructor body, so the check in the constructor
        /// already sees the device value.
        /// </summary>
        public bool SupportsPhoneNightModeSetting { get; } = GlobalServices.DeviceInfoService.OsSupportsNightModeSetting;

        void SaveSettings()
        {
            GlobalSettings.AppSettings.SaveNightModeSettings();
        }

        NightModeSettings _settings;
        RelayCommand _saveSettingsCommand;
    }
}
