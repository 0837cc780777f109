namespace DalbeTro.Pages.Settings.Main
{
    #region #using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using FenraVel.Models.Enums.NightMode;
    using FenraVel.Common.PCL.ViewModels.Settings.Main;
    using FenraVel.Common.Services;

    using DalbeTro.Common;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using Syncfusion.XForms.Buttons;

    using FenraVel.Models.Setting;

    using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
    using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

    using CustomModelBase = FenraVel.Models.Base.CustomModelBase;
    #endregion

    #region #class NightModeSettingsPage Declaration
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NightModeSettingsPage
    {
        #region #Member Variables

        private readonly NightModeSettingsViewModel _vm;

        private bool _firstLoad = true;

        private bool _settingsSavedAtLeastOnce;
        #endregion

        #region #Constructor(s)
        public NightModeSettingsPage()
        {
            // The view model comes from the BindingContext set in XAML, so it is only available
            // once InitializeComponent has run.
            InitializeComponent();

            _vm = BindingContext as NightModeSettingsViewModel;
            // Setting IsChecked here raises StateChanged, and _firstLoad still being true stops
            // that from saving the settings again.
            RefreshRadioButtons();
        }
        #endregion

        #region #function RefreshRadioButtons
        /// <summary>
        /// Puts the stored settings onto the radio buttons. A value not listed in a switch leaves
        /// that group unchecked.
        /// </summary>
        private void RefreshRadioButtons()
        {
            var settings = _vm.Settings;

            switch (settings.ModeType)
            {
                case NightModeTypeEnum.UsePhoneSettings:
                    UsePhoneSettings.IsChecked = true;
                    break;

                case NightModeTypeEnum.CustomSettings:
                    CustomSettings.IsChecked = true;
                    break;
            }
            switch (settings.CustomSettingsType)
            {
                
                case NightModeCustomSettingsTypeEnum.AlwaysOff:
                    AlwaysOff.IsChecked = true;
                    break;

                case NightModeCustomSettingsTypeEnum.AlwaysOn:
                    AlwaysOn.IsChecked = true;
                    break;
                
                case NightModeCustomSettingsTypeEnum.CustomSchedule:
                    CustomSchedule.IsChecked = true;
                    break;
            }
        }
        #endregion
        
        #region #function RadioButton_StateChanged
        /// <summary>
        /// Shared by all five radio buttons. Checking one button also raises an event for the
        /// button it unchecks, so only the checked state is acted on, which gives one save per
        /// selection.
        /// </summary>
        private void RadioButton_StateChanged(object sender, StateChangedEventArgs e)
        {
            // Ignores events raised by RefreshRadioButtons before the page first appears.
            if (_firstLoad)
                return;

            if (e.IsChecked.HasValue && e.IsChecked.Value)
            {
                var settings = _vm.Settings;

                if (sender.Equals(UsePhoneSettings))
                    settings.ModeType = NightModeTypeEnum.UsePhoneSettings;
                
                else if (sender.Equals(CustomSettings))
                    settings.ModeType = NightModeTypeEnum.CustomSettings;
                
                else if (sender.Equals(AlwaysOff))
                    settings.CustomSettingsType = NightModeCustomSettingsTypeEnum.AlwaysOff;
                
                else if (sender.Equals(AlwaysOn))
                    settings.CustomSettingsType = NightModeCustomSettingsTypeEnum.AlwaysOn;
                
                else if (sender.Equals(CustomSchedule))
                    settings.CustomSettingsType = NightModeCustomSettingsTypeEnum.CustomSchedule;
                
                SaveSettings();
            }
        }
        #endregion
        #region #function SaveSettings

        /// <summary>
        /// Saves the settings and applies the theme at once. The flag makes OnDisappearing record a
        /// single analytics event, however many saves happened.
        /// </summary>
        private void SaveSettings()
        {

            _settingsSavedAtLeastOnce = true;

            GlobalSettings.AppSettings.SaveNightModeSettings();
            ThemeManager.RefreshTheme(false);
        }
        #endregion
        #region #function OnAppearing
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // From here on, radio changes come from the user and are saved.
            _firstLoad = false;

            // Handlers are attached only while the page is visible, so time edits made elsewhere
            // do not save through this page.
            RegisterHandlers();
        }
        #endregion
        #region #function OnDisappearing
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            UnRegisterHandlers();

            // An event is recorded only if something was saved during this visit.
            if (_settingsSavedAtLeastOnce)
                TrackAnalytics("SettingsSaved");
        }

      
        #endregion
        #region #function RegisterHandlers
        private void RegisterHandlers()
        {
            if (_vm?.Settings != null)
                _vm.Settings.PropertyChanged += Settings_PropertyChanged;
        }
        #endregion
        #region #function UnRegisterHandlers
        private void UnRegisterHandlers()
        {
            if (_vm?.Settings != null)
                _vm.Settings.PropertyChanged -= Settings_PropertyChanged;
        }
        #endregion
        #region #function Settings_PropertyChanged
        /// <summary>
        /// Only the times are saved here. ModeType and CustomSettingsType changes are already saved
        /// by RadioButton_StateChanged, so reacting to them here would save twice.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(NightModeSettings.StartTime) ||
               e.PropertyName == nameof(NightModeSettings.EndTime))
                SaveSettings();
        }
        #endregion

        #region #function TrackAnalytics
        /// <summary>
        /// Extra properties are added with Dictionary.Add, so a key that repeats one already set,
        /// such as "Type", throws ArgumentException.
        /// </summary>
        private void TrackAnalytics(string action, Dictionary<string, string> properties = null)
        {
            var appSettings = GlobalSettings.AppSettings;
            var settings = _vm.Settings;

            // DaysOfUsage counts whole days only, so 3 days and 20 hours gives "3".
            var modeDict = new Dictionary<string, string>
            {
                {"ActivityCount", appSettings.MarketingAnalytics.ActivitiesRecordedCount.ToString()},
                {
                    "DaysOfUsage",
                    (DateTime.Now - appSettings.UserAccount.CreatedOn).Days.ToString(CultureInfo
                        .InvariantCulture)
                },
                {"Type", settings.ModeType.ToString()}
            };

            // CustomSettings and the times are sent only when they are in effect. The times are
            // sent only for a custom schedule.
            if (settings.ModeType == NightModeTypeEnum.CustomSettings)
            {
                modeDict.Add("CustomSettings", settings.CustomSettingsType.ToString());
                if (settings.CustomSettingsType == NightModeCustomSettingsTypeEnum.CustomSchedule)
                {
                    // The "g" format with the invariant culture gives the same text on every
                    // device, so 22:30 becomes "22:30:00".
                    modeDict.Add("StartTime",
                        settings.StartTime.ToString("g",
                            CultureInfo.InvariantCulture));
                    modeDict.Add("EndTime",
                        settings.EndTime.ToString("g",
                            CultureInfo.InvariantCulture));
                }
            }

            if (properties != null)
                foreach (var pair in properties)
                    modeDict.Add(pair.Key, pair.Value);

            GlobalServices.Analytics.TrackEvent("NightModeSettings", action, modeDict);
        }
        #endregion
    }
    #endregion
}
