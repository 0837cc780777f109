/*
 * A reusable Xamarin.Forms panel for editing an event's reminder, fed by four bindable properties
 * (reminder, event type, new-event flag, event) from the page that hosts it. Its constructor reads
 * the platform and the device notification service before loading the XAML, so bindings inside the
 * panel can use those flags. A command opens the device's notification settings for the bound
 * event and records an analytics event.
 */
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Event.Parts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditReminderPanel : ContentView
    {
        /// <summary>
        /// Each bindable property is OneWay, so values flow from the parent's binding into the
        /// panel and edits inside never push back; the defaults are null, false or the enum
        /// default.
        /// </summary>
        public static readonly BindableProperty BP_ReminderProperty =
                            BindableProperty.Create("BP_Reminder", typeof(Reminder), typeof(EditReminderPanel), null, BindingMode.OneWay);

        public static readonly BindableProperty BP_EventTypeProperty =
                            BindableProperty.Create("BP_EventType", typeof(EventType), typeof(EditReminderPanel), default(EventType), BindingMode.OneWay);

        public static readonly BindableProperty BP_IsNewEventProperty =
                            BindableProperty.Create("BP_IsNewEvent", typeof(bool), typeof(EditReminderPanel), false, BindingMode.OneWay);

        public static readonly BindableProperty BP_EventProperty =
                            BindableProperty.Create("BP_Event", typeof(FenraVel.Models.Event.Event), typeof(EditReminderPanel), null, BindingMode.OneWay);

        public bool IsAndroid { get; set; } = false;

        public bool HasDetailedDeviceNotificationSettings { get; set; } = false;
        public EditReminderPanel()
        {
            // These plain properties raise no change notification, so they must be set here,
            // before InitializeComponent, for the XAML bindings to read them.
            IsAndroid = Device.RuntimePlatform == "Android";

            HasDetailedDeviceNotificationSettings = GlobalServices.DeviceNotificationService.HasDetailedDeviceNotificationSettings();

            InitializeComponent();
        }

        public Reminder BP_Reminder
        {
            get { return (Reminder)GetValue(BP_ReminderProperty); }
            set { SetValue(BP_ReminderProperty, value); }
        }

        public EventType BP_EventType
        {
            get { return (EventType)GetValue(BP_EventTypeProperty); }
            set { SetValue(BP_EventTypeProperty, value); }
        }

        public bool BP_IsNewEvent
        {
            get { return (bool)GetValue(BP_IsNewEventProperty); }
            set { SetValue(BP_IsNewEventProperty, value); }
        }

        public FenraVel.Models.Event.Event BP_Event
        {
            get { return (FenraVel.Models.Event.Event)GetValue(BP_EventProperty); }
            set { SetValue(BP_EventProperty, value); }
        }

        /// <summary>
        /// A new Command instance is built on every read of this property.
        /// </summary>
        public Command OpenDeviceNotificationSettingsCommand => new Command(OpenDeviceNotificationSettings);
        
        private void OpenDeviceNotificationSettings()
        {
            // BP_Event must be set before the command runs, since its menu item and three
            // identifiers are read here to target the settings page.
            GlobalServices.DeviceNotificationService
                .NavigateToNotificationSettingsForEventReminder(BP_Event.MenuItem, BP_Event.Id, BP_Event.FamilyId, BP_Event.ChildId);

            GlobalServices.Analytics.TrackEvent("EventReminders", "DeviceSettingsFromReminder", null);
        }
    }
}
