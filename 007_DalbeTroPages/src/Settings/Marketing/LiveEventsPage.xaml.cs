/*
 * Shows the live events that are visible to this device and lets the user open one or turn off
 * live-event prompts. On construction the page reads the stored prompt setting, builds its XAML
 * and loads the events. Picking an item pushes a details page and then clears the selection.
 * Toggling the prompt option saves it to app settings and logs an analytics event.
 */
using FenraVel.ViewModels;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Models.Setting.Marketing;

namespace DalbeTro.Pages.Settings.Marketing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LiveEventsPage : cBasePage
	{
        #region Variables
        /// <summary>
        /// Set while a details page is being pushed, so repeated selections during that navigation
        /// do not push a second page.
        /// </summary>
        bool _displayingDetails;
        ObservableCollection<LiveEvent> _liveEvents;
        object _selectedItem;
        bool _doNotPromptForLiveEvents;
        #endregion
         
        #region Constructors
        public LiveEventsPage()
		{
            // Read before the XAML is built, so the backing field already holds the stored value
            // when bindings first read it.
            _doNotPromptForLiveEvents = GlobalSettings.AppSettings.DoNotPromptForLiveEvents;
			InitializeComponent();
            RefreshEvents();
            NavigationPage.SetBackButtonTitle(this, ""); 
            GlobalServices.Analytics.TrackPageNavigation("ViewLiveEvents");
        }
        #endregion

        #region Methods
        async Task RefreshEvents()
        {
            var now = DateTime.Now;

            var currentTimeZone = GlobalServices.DeviceInfoService.TimeZoneRegion;

            // Keeps events that have not ended their 30-minute window: an event at 14:00 stays at
            // 14:20 (14:30 > 14:20) but drops at 14:31. The zone check is a substring match on the
            // zones string, or the literal "ALL".
            var events =  (await ViewModelLocator.ContainerLocator.Container.Resolve<IEntityStore<LiveEvent>>().LoadAllAsync()).ToEnumerable().Where(e => now < e.DateTime.AddMinutes(30) && e.IsDeleted == false && (e.ViewableTimeZones == "ALL" || e.ViewableTimeZones.Contains(currentTimeZone))).ToList();
            // With no matches the existing collection is kept; on first load the getter supplies
            // an empty one.
            if (events.Count > 0)
            {
                LiveEvents = new System.Collections.ObjectModel.ObservableCollection<LiveEvent>(events);
            }
        }

        #endregion

        #region Properties
        public ObservableCollection<LiveEvent> LiveEvents
        {
            // Lazily creates an empty collection so bindings never receive null.
            get { return _liveEvents ?? (_liveEvents = new ObservableCollection<LiveEvent>()); }
            set
            {
                if (value == _liveEvents) return;
                _liveEvents = value;
                OnPropertyChanged();
            }
        }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (value == _selectedItem) return;
                DisplayDetails(value as LiveEvent);
                // Resetting to null lets the same row be picked again; the change notification
                // tells the list to drop its selection.
                _selectedItem = null;
                OnPropertyChanged();
            }
        }

        async Task DisplayDetails(LiveEvent liveEvent)
        {
            if (_displayingDetails) return;
            if (liveEvent == null) return;

            _displayingDetails = true;
            var page = new LiveEventDetails(liveEvent);
            await Navigation.PushAsync(page);
            _displayingDetails = false;
        }

        public bool DoNotPromptForLiveEvents
        {
            get { return _doNotPromptForLiveEvents; }
            set {
                if (value == _doNotPromptForLiveEvents) return;
                _doNotPromptForLiveEvents = value;
                OnPropertyChanged();
                // Persists the choice; the analytics event records the new value as "True" or
                // "False".
                GlobalSettings.AppSettings.DoNotPromptForLiveEvents = value;
                GlobalServices.Analytics.TrackEvent("LiveEvent", "StopPrompting", new Dictionary<string, string>() { { "DoNotPromptForLiveEvents", value.ToString() } });
            }
        }

        #endregion
    }
}
