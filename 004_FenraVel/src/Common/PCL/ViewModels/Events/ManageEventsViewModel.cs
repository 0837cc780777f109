/*
 * Builds the list of scheduled events shown for the selected child, and lets the user switch
 * children and open an event's details. Construction reads the settings, picks the active children
 * and sets SelectedChild, whose setter starts the first RefreshData. RefreshData reads every event
 * from the event store and keeps those that apply to the user, the child's family or the child. It
 * then attaches each event's reminder and extended-data label and swaps the results into
 * EventsForDisplay. Event and reminder change messages start further refreshes until Dispose
 * unregisters them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Event;
using FenraVel.Models.Setting;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;
using FenraVel.Resx;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Reactive.Linq;
using ValidMenuItems = FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems;

namespace FenraVel.Common.PCL.ViewModels.Events
{
    public class ManageEventsViewModel : BrimebexViewModelBase
    {
        private readonly ViewModelLocator _locator;
        private readonly IEventStore _eventStore;
        private readonly IReminderStore _reminderStore;
        private readonly IActivityEventHelperFactory _activityEventHelperFactory;
        private readonly IAppDependencyHelper _appDependencyHelper;

        private ApplicationSettings _appSettings;
        private int _childCount;

        /// <summary>
        /// This is true while a RefreshData run is in progress, and later calls wait for it to
        /// clear so that two runs never interleave their updates to EventsForDisplay.
        /// </summary>
        bool _isRefreshing;

        private RangeObservableCollection<EventForDisplay> _eventsForDisplay;

        private List<Child> _availableChildren;
        private Child _selectedChild;
        private bool _hasMultipleChildren;
        private RelayCommand<EventForDisplay> _viewEventDetailsCommand;


        public ManageEventsViewModel(INavigationService navigationService, 
            ViewModelLocator locator,
            IEventStore eventStore,
            IReminderStore reminderStore,
            IActivityEventHelperFactory activityEventHelperFactory,
            IAppDependencyHelper appDependencyHelper) : base(navigationService)
        {
            _locator = locator;
            _eventStore = eventStore;
            _reminderStore = reminderStore;
            _activityEventHelperFactory = activityEventHelperFactory;
            _appDependencyHelper = appDependencyHelper;
            // The settings must be captured before ConfigureAvailableChildren, which reads the
            // selected family and child from them.
            _appSettings = GlobalSettings.AppSettings;

            // This runs after every store and helper is assigned, because setting SelectedChild
            // inside it starts RefreshData, which uses them.
            ConfigureAvailableChildren();
            RegisterMessages();
        }

        private void RegisterMessages()
        {
            // Both event and reminder changes refresh the list, because each displayed item
            // combines an event with its reminder.
            Messenger.Default.Register<EventChangedMessage>(this, async (message) =>
            {
                await RefreshData();
            });

            Messenger.Default.Register<ReminderChangedMessage>(this, async (message) =>
            {
                await RefreshData();
            });
        }

        public async Task RefreshData()
        {
            // Polls every 200 ms until a running refresh finishes, so a refresh requested mid-run
            // happens after it instead of being dropped.
            while (_isRefreshing)
            {
                await Task.Delay(200);
            }

            

            _isRefreshing = true;
            IsBusy = true;

            // IsBusy is now true, so this notification hides the no-items message while loading.
            RaisePropertyChanged(nameof(DisplayNoItemsFoundMessage));

            var allEvents = await _eventStore.GetAllEventsAsync();

            // Keeps user-level events always, family events only for the selected child's family,
            // and child events only for that child, and drops an event whose menu item gives no
            // activity type. Active events then sort first because false orders before true,
            // followed by the menu item's string form: an inactive event labelled A and active
            // events labelled C and B come out as B, C, A.
            var nonDeleted = allEvents.Where(e =>
            {
                var activityType = _appDependencyHelper.GetMenuItemForValidMenuItem(e.MenuItem)?.ActivityType;

                if (activityType == ActivityType.User)
                {
                    return true;
                }

                if (activityType == ActivityType.Family && e.FamilyId == SelectedChild.FamilyId)
                {
                    return true;
                }

                return activityType == ActivityType.Child && e.ChildId == SelectedChild.ChildId;
            }).OrderBy(r => !r.IsActive).ThenBy(e => e.MenuItem.ValidMenuItemsToString()).ToList();


            var formattedList = new List<EventForDisplay>();

            foreach (var eventToFormat in nonDeleted)
            {
                // Reminders are awaited one event at a time, so lookups run one after another in
                // the sorted order.
                var reminder = await  _reminderStore.GetReminderByEventIdAsync(eventToFormat.Id);

                // The label stays null unless the event's helper supports an extended-data label.
                string extendedActivityLabel = null;
                var helper = _activityEventHelperFactory.GetHelperForEvent(eventToFormat);
                if (helper.HasExtendedActivityDataDetailsLabel)
                {
                    extendedActivityLabel = helper.GetExtendedDataDetailsLabel(eventToFormat.ExtendedActivityData);
                }

                formattedList.Add(new EventForDisplay(eventToFormat, reminder, extendedActivityLabel));
            }
                
            // Refills the existing collection instead of assigning the property, so views bound to
            // EventsForDisplay keep the same instance.
            EventsForDisplay.ClearWithAddRange(formattedList);

            IsBusy = false;
            RaisePropertyChanged(nameof(DisplayNoItemsFoundMessage));
            // Cleared last, so a waiting refresh starts only after the list and the busy state are
            // final.
            _isRefreshing = false;
        }

        /// <summary>
        /// Only to be used by the designer
        /// </summary>
        public ManageEventsViewModel() : base(null)
        {
            _appSettings = GlobalSettings.AppSettings;

            ConfigureAvailableChildren();

            // Sample rows for the designer: three events with no reminder and a fixed label. This
            // needs GlobalSettings to already hold a selected child and family.
            List<Event> testEvents = new List<Event>()
            {
                new Event(){MenuItem = ValidMenuItems.DoctorVisit, CustomLabel = "CheckUp", ChildId = GlobalSettings.AppSettings.SelectedChild.ChildId, Type = global::FenraVel.Models.Enums.Event.EventType.OneTime, StartDate = DateTime.Today.AddDays(10).AddHours(12.5), EventVisibility = global::FenraVel.Models.Enums.Event.EventVisibility.JustMe },
                new Event(){MenuItem = ValidMenuItems.Pumping, FamilyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId, Type = global::FenraVel.Models.Enums.Event.EventType.Recurring, DailyOccurAtTimeOfDay = new TimeSpan(13,0,0), DailyDaysOfWeek = global::FenraVel.Models.Enums.Event.DaysOfWeek.Weekdays, EventVisibility = global::FenraVel.Models.Enums.Event.EventVisibility.Everyone, IsActive = true},
                new Event(){MenuItem = ValidMenuItems.Supplement, ChildId = GlobalSettings.AppSettings.SelectedChild.ChildId, Type = global::FenraVel.Models.Enums.Event.EventType.Daily, FrequencyHours = 3, ActiveDayTimeIntervals = new RangeObservableCollection<DayTimeInterval>() { new DayTimeInterval(){DaysOfWeek = global::FenraVel.Models.Enums.Event.DaysOfWeek.Weekdays, TimeRanges = new RangeObservableCollection<TimeRange>(){new TimeRange(7,30,9,0) }  }  }  , EventVisibility = global::FenraVel.Models.Enums.Event.EventVisibility.JustMe, IsActive = true}
            };

            EventsForDisplay.ClearWithAddRange(testEvents.Select(e => new EventForDisplay(e, null, "Activity Details")));
        }

        public RangeObservableCollection<EventForDisplay> EventsForDisplay
        {
            get
            {
                // Created on first read, so RefreshData and DisplayNoItemsFoundMessage never see
                // null.
                return _eventsForDisplay ?? (_eventsForDisplay = new RangeObservableCollection<EventForDisplay>());
            }
            set
            {
                if (value == _eventsForDisplay)
                    return;

                _eventsForDisplay = value;
                RaisePropertyChanged(nameof(EventsForDisplay));
            }
        }

        public List<Child> AvailableChildren
        {
            get { return _availableChildren; }
            set
            {
                if (value == _availableChildren)
                    return;

                _availableChildren = value;
                RaisePropertyChanged(nameof(AvailableChildren));
            }
        }

        public Child SelectedChild
        {
            get { return _selectedChild; }
            set
            {
                if (value == _selectedChild)
                    return;

                // Captured before the assignment, because a null previous value marks the first
                // selection, which construction makes from the saved settings. The RefreshData
                // started below is not awaited, so the setter returns while events load.
                var hasInitialized = _selectedChild != null;
                _selectedChild = value;
                RaisePropertyChanged(nameof(SelectedChild));

                //trigger a reload of the events!
                RefreshData();

                //early termination if we need to trigger stuff on the selectedChild prior to initialization
                if (!hasInitialized)
                    return;

                // After the first selection, a non-null child also becomes the app-wide selection
                // together with its family. First throws InvalidOperationException when no family
                // in the user account has that FamilyId, and a null child changes only the local
                // selection.
                if (value != null)
                {
                    //we have a new child to switch to!
                    var family = _appSettings.UserAccount.Families.First(f => f?.FamilyId == value.FamilyId);
                    _appSettings.SwitchSelectedChildAndFamily(value, family);
                }
            }
        }

        public bool HasMultipleChildren
        {
            get { return _hasMultipleChildren; }
            set
            {
                if (value == _hasMultipleChildren)
                    return;

                _hasMultipleChildren = value;
                RaisePropertyChanged(nameof(HasMultipleChildren));
            }
        }


        /// <summary>
        /// This stays false while a refresh runs even if the list is empty, so the message shows
        /// only once loading ends with zero events.
        /// </summary>
        public bool DisplayNoItemsFoundMessage => (!IsBusy && EventsForDisplay.Count == 0);

        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public RelayCommand<EventForDisplay> ViewEventDetailsCommand => _viewEventDetailsCommand ?? (_viewEventDetailsCommand=new RelayCommand<EventForDisplay>(ViewEventDetails));


        public void ViewEventDetails(EventForDisplay eventForDisplay)
        {
            // The locator's details view model is reset, and the instance read back on the next
            // line gets this event and its reminder before navigation starts. The navigation call
            // is not awaited.
            _locator.EventDetailsViewModel = null;
            _locator.EventDetailsViewModel.PrepForDisplay(eventForDisplay.Event, eventForDisplay.Reminder);
            _navigationService.NavigateToAsync(GlobalConstants.Pages.Events.EventDetailsPage);
        }

        /// <summary>
        /// Rebuilds the child choices from the selected family and skips inactive children, so two
        /// active children and one inactive child give two choices and HasMultipleChildren is true.
        /// It writes the field directly, so no AvailableChildren change is raised, and it sets
        /// SelectedChild last so its refresh runs after the rest is configured.
        /// </summary>
        private void ConfigureAvailableChildren()
        {
            //only display active users that are not retired
            _availableChildren = _appSettings.SelectedFamily.Children.Where(c => c.IsInactive == false).ToList();

            //if more than 1 child we provide access to the panel that allows for selection of a child!
            HasMultipleChildren = _availableChildren.Count > 1;

            SelectedChild = _appSettings.SelectedChild;
        }

        public override void Dispose()
        {
            base.Dispose();

            // Removes every message registration of this instance, so a disposed view model stops
            // refreshing on event or reminder changes.
            Messenger.Default.Unregister(this);
        }
    }
}
