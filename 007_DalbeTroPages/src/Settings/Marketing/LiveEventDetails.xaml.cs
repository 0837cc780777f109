/*
 * Shows the details of the live event passed to the constructor through a bindable LiveEvent
 * property, records the page view, and through RSVPCommand hands the event's registration URL to
 * the device service and logs the RSVP.
 */
using FenraVel.Common.Services;
using FenraVel.Models.Setting.Marketing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Marketing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveEventDetails : global::DalbeTro.Common.CustomControls.Base.cBasePage
    {
        LiveEvent _liveEvent;
        public LiveEvent LiveEvent
        {
            get => _liveEvent;
            set
            {
                // Reassigning the same instance raises no change notification.
                if (value == _liveEvent)
                    return;
                _liveEvent = value;
                OnPropertyChanged(nameof(LiveEvent));
            }
        }
        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public Command RSVPCommand { get => new Command(NavigateToRSVP); }
        public LiveEventDetails(LiveEvent liveEvent)
        {
            LiveEvent = liveEvent;
            InitializeComponent();
            GlobalServices.Analytics.TrackPageNavigation("ViewLiveEventDetails");
            
        }
        private void NavigateToRSVP()
        {
            GlobalServices.DeviceInfoService.NavigateToUrl(LiveEvent.RegistrationUrl);
            GlobalServices.Analytics.TrackEvent(nameof(LiveEvent),nameof(NavigateToRSVP));
        }
    }
}
