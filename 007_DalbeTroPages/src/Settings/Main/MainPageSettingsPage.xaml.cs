/*
 * Backs a settings page whose bindings read the command and time properties below. The constructor
 * hides the app open ad time row unless the prompt was accepted and the app runs on Android. The
 * list of times is built once and cached. The selected time is worked out lazily from the stored
 * hour of day, and each new choice is written back to GlobalSettings and saved.
 */
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Settings.Ads;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageSettingsPage : cBasePage
    {
        private List<AvailableTime> _availableTimes;
        private AvailableTime _selectedTime;

        public MainPageSettingsPage()
        {
            InitializeComponent();

            // These items will be displayed only it the user is using the android app,
            // and has accepted the app open ad notification prompt.
            if (!GlobalSettings.AppSettings.AppOpenAdSettings.AcceptedPrompt
                || Xamarin.Forms.Device.RuntimePlatform != Xamarin.Forms.Device.Android)
            {
                AppOpenAdTimeOfDaySettingsRow.IsVisible = false;
                ActivitiesToIncludeLabel.ShowBottomSeparator = false;
            }
        }

        public Command ActivitiesToDisplayItemTapActionCommand
        {
            get
            {
                // A new Command is created on every read of this property, and each run pushes a
                // fresh activities page.
                return new Command(() =>
                {
                    MainPageActivitiesToIncludePage page = new MainPageActivitiesToIncludePage();
                    Navigation.PushAsync(page);
                });
            }
        }

        public List<AvailableTime> AvailableTimes
        {
            get
            {
                // Filled on the first read only, so later reads return the same list instance.
                return _availableTimes ?? (_availableTimes = AppOpenAdNotificationPage.GetAvailableTimes());
            }
        }

        public AvailableTime SelectedTime
        {
            get
            {
                if (_selectedTime == null)
                {
                    var appSettings = GlobalSettings.AppSettings;
                    // Matches the stored hour against the list. For example, a stored 9 with no
                    // entry for hour 9 gives null, and the first entry is used instead.
                    var found = AvailableTimes.FirstOrDefault(t => t.HourOfDay == appSettings.AppOpenAdSettings.DisplayAdAfterHourOfDay);

                    if (found == null)
                    {
                        // First throws if the list of times is empty.
                        found = AvailableTimes.First();

                        // The fallback is saved only once the prompt has been accepted; otherwise
                        // it stays in memory only.
                        if (appSettings.AppOpenAdSettings.AcceptedPrompt)
                        {
                            appSettings.AppOpenAdSettings.DisplayAdAfterHourOfDay = found.HourOfDay;
                            appSettings.SaveAppOpenAdSettings();
                        }
                    }

                    _selectedTime = found;
                }

                return _selectedTime;
            }

            set
            {
                // A repeated or null value leaves the state alone and raises no notification and
                // no save.
                if (value == _selectedTime)
                {
                    return;
                }

                if (value == null)
                {
                    return;
                }

                _selectedTime = value;
                OnPropertyChanged(nameof(SelectedTime));

                GlobalSettings.AppSettings.AppOpenAdSettings.DisplayAdAfterHourOfDay = value.HourOfDay;
                GlobalSettings.AppSettings.SaveAppOpenAdSettings();
            }
        }
    }
}
