using FenraVel.Common.PCL.Contracts;
using FenraVel.Common.PCL.ViewModels.Events;
using DalbeTro.Common.CustomControls.Base;

using Syncfusion.ListView.XForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.Event
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageEventsPage : cBasePage
    {
        public ManageEventsPage()
        {
            InitializeComponent();
            // The event rows are built in code (ManageEventsPage.EventCellTemplate).
            EventsListView.ItemTemplate = new DataTemplate(new EventCellTemplate { root = this }.LoadDataTemplate);

            // Remove the back button text
            NavigationPage.SetBackButtonTitle(this, "");

            GlobalServices.Analytics.TrackPageNavigation("ManageEventsPage");
        }

        private sealed partial class EventCellTemplate
        {
            internal ManageEventsPage root;
        }

        // One day-and-time interval of an event's schedule (ManageEventsPage.ScheduleTemplate).
        private sealed class DayTimeIntervalTemplate
        {
            internal ManageEventsPage root;
            internal object LoadDataTemplate() => root.CreateScheduleTemplate().CreateContent();
        }

        private bool _firstAppearing = true;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The first appearance is skipped because the view model is expected to have loaded
            // its data already; only later returns to this page reload the list.
            if (_firstAppearing)
            {
                _firstAppearing = false;
                return;
            }
            RefreshData();
        }

        private void RefreshData()
        {
            // Without a ManageEventsViewModel bound there is nothing to refresh, so the call is
            // skipped.
            var viewModel = BindingContext as ManageEventsViewModel;
            if (viewModel == null)
                return;

            viewModel.RefreshData();
        }

        /// <summary>
        /// Holds the command to add a new event
        /// </summary>
        private Command _addNewEventCommand;

        /// <summary>
        /// Gets the command to add a new event
        /// </summary>
        public object AddNewEventCommand
        {
            get
            {
                return _addNewEventCommand ?? (_addNewEventCommand = new Command(AddNewEvent));
            }
        }

        /// <summary>
        /// Adds a new event
        /// </summary>
        private void AddNewEvent()
        {
            // Clearing the cached view model makes the add page start from an empty form instead
            // of the last event edited.
            App.Locator.AddEditEventViewModel = null;
            App.Locator.ManageEventsViewModel.NavigationService.NavigateToAsync(GlobalConstants.Pages.Events.AddEditEventPage);
        }

        /// <summary>
        /// Holds the selected event
        /// </summary>
        private EventForDisplay _selectedEvent = null;

        /// <summary>
        /// Gets the selected event
        /// </summary>
        public EventForDisplay SelectedEvent
        {
            get
            {
                return _selectedEvent;
            }
            set
            {
                // Picking the same event again is ignored, which also stops the reset to null
                // below from looping back into this setter.
                if (value == _selectedEvent)
                    return;

                if (value != null)
                    ((ManageEventsViewModel)BindingContext).ViewEventDetails(value);
                // The selection is always cleared after opening the details, so the list shows
                // nothing selected when the user returns and tapping the same event opens it
                // again.
                _selectedEvent = null;
                OnPropertyChanged("SelectedEvent");
            }
        }
    }
}
