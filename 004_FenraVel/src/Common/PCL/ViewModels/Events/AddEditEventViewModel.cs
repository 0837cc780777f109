/*
 * Drives a screen that creates or edits an event tied to a menu item and, where it applies, a
 * child, along with the reminder stored for that event. The main constructor filters the menu
 * items and active children taken from the global app settings, then builds a default event and
 * reminder; PrepForEdit replaces both with copies of an existing pair. Changing SelectedMenuItem
 * writes through to Event and refreshes the event types, the pickers and the default interval
 * start method. Save first waits on permission prompts sent through the messenger when the
 * reminder is active. SaveInternal then validates, serializes extended data, stores the event and
 * the reminder, broadcasts change messages and may navigate back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.ViewModels.Events.Parts;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Models.Event.ExtendedData;
using FenraVel.Models.Setting;
using FenraVel.ViewModels.Base;
using ApplicationSettings = FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Common.PCL.ViewModels.Events
{
    /// <summary>
    /// Holds the event and reminder being edited, plus option lists for the pickers that are built
    /// lazily. Most setters return early on an equal value and raise change notifications by string
    /// name, so renaming a property means updating those strings too.
    /// </summary>
    public class AddEditEventViewModel : BrimebexViewModelBase
    {
        #region  Fields

        private readonly IEventStore _eventStore;
        private readonly IReminderStore _reminderStore;
        private readonly IDevicePermissionService _devicePermissionService;
        private readonly ISerializer _serializer;

        /// <summary>
        /// Read once from the user account at construction. It is stamped on new events as their
        /// creator and compared in IsEventCreator.
        /// </summary>
        private Guid _currentUserId;
        private readonly FenraVel.Models.Setting.ApplicationSettings _appSettings;
        /// <summary>
        /// Number of active children, set by ConfigureAvailableChildren. The child picker is shown
        /// only when this is above one.
        /// </summary>
        private int _childCount;

        private Event _event;
        private Reminder _reminder;
        /// <summary>
        /// Filtered and sorted by ConfigureMenuItems. CreateNewEventAndReminder takes its first
        /// entry as the default, so the list must not be empty.
        /// </summary>
        private List<MenuItem> _availableMenuItems;
        /// <summary>
        /// Cached lazily by the SelectedMenuItem getter from Event.MenuItem.
        /// </summary>
        private MenuItem _selectedMenuItem;
        private ExtendedActivitySettingsForViewModel _extendedActivitySettings;
        private List<Child> _availableChildren;
        private Child _selectedChild;
        private ObservableCollection<EventType> _availableEventTypes;
        private ObservableCollection<IntervalStartMethod> _availableIntervalStartMethods;
        private ObservableCollection<IntervalStartMethod> _availableIntervalStartMethodsForSleeping;
        private ObservableCollection<RecurringPumpingLastActivityMethod> _availableRecurringPumpingLastActivityMethods;
        private List<EventVisibility> _availableEventVisibilities;

        #endregion Fields

        #region Public Properties

        /// <summary>
        ///     Flag to determine if this view model instance was accessed from the "Add Event" pop up. This allows us to suppress
        ///     analytics messages created by the main save method and place the event into another analytics section. Set to true
        ///     to suppress usage analytics.
        /// </summary>
        public bool AccessFromAddEventPopUp { get; set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// The order matters here: ConfigureMenuItems and ConfigureAvailableChildren must run
        /// before CreateNewEventAndReminder, which reads _availableMenuItems.First() and
        /// _selectedChild.ChildId.
        /// </summary>
        public AddEditEventViewModel(INavigationService navigationService, List<MenuItem> availableMenuItems,
            IEventStore eventStore, IReminderStore reminderStore, IDevicePermissionService devicePermissionService, ISerializer serializer)
            : base(navigationService)
        {
            // Assigned through the property, so a change notification is raised even during
            // construction.
            ExtendedActivitySettings = new ExtendedActivitySettingsForViewModel(navigationService, serializer);

            _eventStore = eventStore;
            _reminderStore = reminderStore;
            _devicePermissionService = devicePermissionService;
            _serializer = serializer;
            _appSettings = GlobalSettings.AppSettings;
            _currentUserId = _appSettings.UserAccount.UserId;

            ConfigureMenuItems(availableMenuItems);
            ConfigureAvailableChildren();

            CreateNewEventAndReminder();
        }

        /// <summary>
        ///     Note - this constructor below is used for design time only.
        /// </summary>
        public AddEditEventViewModel()
            : base(null)
        {
            // This list is not passed through ConfigureMenuItems, so its order is kept and Bottle
            // Feeding, the first entry, becomes the default menu item. _currentUserId is never set
            // in this constructor, so new events get Guid.Empty as their creator.
            _availableMenuItems = new List<MenuItem>()
            {
                new MenuItem() { DisplayName = "Bottle Feeding", ActivityType = ActivityType.Child, MenuItemId = ApplicationSettings.ValidMenuItems.BottleFeeding },
                new MenuItem() { DisplayName = "Breast Feeding", ActivityType = ActivityType.Child, MenuItemId = ApplicationSettings.ValidMenuItems.BreastFeeding  },
                new MenuItem() { DisplayName = "Diaper Change", ActivityType = ActivityType.Child, MenuItemId = ApplicationSettings.ValidMenuItems.Diaper },
                new MenuItem() { DisplayName = "Pumping", ActivityType = ActivityType.Family, MenuItemId = ApplicationSettings.ValidMenuItems.Pumping },
                new MenuItem() { DisplayName = "Sleeping", ActivityType = ActivityType.Child, MenuItemId = ApplicationSettings.ValidMenuItems.Sleeping },
                new MenuItem() { DisplayName = "Custom" },
            };

            // The design-time list and the app settings are set before this, because
            // ConfigureAvailableChildren and CreateNewEventAndReminder read them.
            _appSettings = GlobalSettings.AppSettings;
            ConfigureAvailableChildren();

            CreateNewEventAndReminder();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Only Event and IsEventCreator are announced. Dependent values such as
        /// CanSelectIntervalStartMethod, IsSleeping and the cached SelectedMenuItem are not
        /// refreshed here.
        /// </summary>
        public Event Event
        {
            get { return _event; }
            set
            {
                if (value == _event) return;
                _event = value;
                RaisePropertyChanged("Event");
                RaisePropertyChanged("IsEventCreator");
            }
        }

        public Reminder Reminder
        {
            get { return _reminder; }
            set
            {
                if (value == _reminder) return;
                _reminder = value;
                RaisePropertyChanged("Reminder");
            }
        }

        /// <summary>
        /// Read-only; the list is fixed once a constructor has filled it.
        /// </summary>
        public List<MenuItem> AvailableMenuItems
        {
            get { return _availableMenuItems; }
        }

        public MenuItem SelectedMenuItem
        {
            get
            {
                // The first read finds the menu item whose id matches Event.MenuItem and caches
                // it. For example, Event.MenuItem = Sleeping picks the Sleeping entry. A null
                // result is not cached, so later reads try again, and a null Event also yields
                // null.
                return _selectedMenuItem ?? (_selectedMenuItem =
                    _availableMenuItems.FirstOrDefault(m => Event != null && m.MenuItemId == Event.MenuItem));
            }
            set
            {
                // Setting null stores null and raises the change but skips the block below.
                // Event.MenuItem keeps its value, so the next read re-derives the item from it.
                if (value == _selectedMenuItem) return;
                _selectedMenuItem = value;
                RaisePropertyChanged("SelectedMenuItem");
                if (value != null)
                {
                    Event.MenuItem = value.MenuItemId; // Update assicoated event as well.
                    // Event.MenuItem is updated first because the picker flags, the event type
                    // refresh and the interval start default all read it.
                    RaisePropertyChanged("DisplayChildPicker");
                    RaisePropertyChanged("DisplayEventVisibilityPicker");
                    // This can remove Daily and switch the event to Recurring when the menu item is
                    // None.
                    RefreshAvailableEventTypes();
                    RaisePropertyChanged("CanSelectIntervalStartMethod");
                    RaisePropertyChanged("IsSleeping");
                    // Runs after the type refresh and only changes new events; an event with an Id
                    // keeps its stored method.
                    RefreshDefaultIntervalStartMethod();
                }
            }
        }

        /// <summary>
        /// Holds the supplement, medication and pumping inputs that SaveInternal turns into
        /// extended data. PrepForEdit fills it from an existing event.
        /// </summary>
        public ExtendedActivitySettingsForViewModel ExtendedActivitySettings
        {
            get { return _extendedActivitySettings; }
            set
            {
                if (value == _extendedActivitySettings) return;
                _extendedActivitySettings = value;
                RaisePropertyChanged("ExtendedActivitySettings");
            }
        }

        /// <summary>
        /// The constructors write the backing field directly, so this setter only notifies when
        /// callers replace the list.
        /// </summary>
        public List<Child> AvailableChildren
        {
            get { return _availableChildren; }
            set
            {
                if (value == _availableChildren) return;
                _availableChildren = value;
                RaisePropertyChanged("AvailableChildren");
            }
        }

        /// <summary>
        /// Setting null clears the selection but leaves Event.ChildId unchanged.
        /// </summary>
        public Child SelectedChild
        {
            get { return _selectedChild; }
            set
            {
                if (value == _selectedChild) return;
                _selectedChild = value;
                RaisePropertyChanged("SelectedChild");
                if (value != null)
                {
                    Event.ChildId = value.ChildId; // Update assicoated event as well.
                }
            }
        }

        public ObservableCollection<EventType> AvailableEventTypes
        {
            get
            {
                if (_availableEventTypes == null)
                {
                    // The field is assigned before RefreshAvailableEventTypes is called, and that
                    // method reads this property. Because the field is already set at that point,
                    // the nested read returns the new collection instead of building another one.
                    _availableEventTypes = new ObservableCollection<EventType>
                    {
                        EventType.Recurring,
                        EventType.Daily
                    };

                    // This runs once the collection exists, so Daily is dropped straight away
                    // when the current menu item is Unknown.
                    RefreshAvailableEventTypes();
                }
                return _availableEventTypes;
            }
        }

        public bool CanSelectIntervalStartMethod
        {
            // Reads Event.MenuItem on each call, so Event must be set.
            get { return SharedMethod_CanSelectIntervalStartMethod(Event.MenuItem); }
        }

        public bool IsSleeping
        {
            get { return Event.MenuItem == ApplicationSettings.ValidMenuItems.Sleeping; }
        }

        /// <summary>
        /// Static so the same rule can be applied without an instance. It returns true only for
        /// BreastFeeding; every other menu item, Sleeping included, returns false.
        /// </summary>
        internal static bool SharedMethod_CanSelectIntervalStartMethod(ApplicationSettings.ValidMenuItems menuItem)
        {
            if (menuItem == ApplicationSettings.ValidMenuItems.BreastFeeding)
                return true;
            return false; // default
        }

        public ObservableCollection<IntervalStartMethod> AvailableIntervalStartMethods
        {
            get
            {
                // Interval start options for non-sleeping events, built on first read.
                return _availableIntervalStartMethods ?? (_availableIntervalStartMethods = new ObservableCollection<IntervalStartMethod>
                {
                IntervalStartMethod.ActivityStartedAt,
                IntervalStartMethod.ActivityEndedAt
                });
            }
        }

        public ObservableCollection<IntervalStartMethod> AvailableIntervalStartMethodsForSleeping
        {
            get
            {
                // Sleeping offers InProcessStartedAt in place of ActivityStartedAt. PrepForEdit
                // appends ActivityStartedAt when an edited sleeping event is stored with it, so
                // the picker can still show the stored value.
                return _availableIntervalStartMethodsForSleeping ?? (_availableIntervalStartMethodsForSleeping = new ObservableCollection<IntervalStartMethod>
                {
                    IntervalStartMethod.InProcessStartedAt,
                    IntervalStartMethod.ActivityEndedAt
                });
            }
        }

        public ObservableCollection<RecurringPumpingLastActivityMethod> AvailableRecurringPumpingLastActivityMethods
        {
            get
            {
                // The chosen value reaches storage through ExtendedActivitySettings, which
                // SaveInternal wraps in PumpingExtendedEventData.
                return _availableRecurringPumpingLastActivityMethods ?? (_availableRecurringPumpingLastActivityMethods = new ObservableCollection<RecurringPumpingLastActivityMethod>
                {
                    RecurringPumpingLastActivityMethod.Pumping,
                    RecurringPumpingLastActivityMethod.PumpingOrBreastFeeding
                });
            }
        }

        public List<EventVisibility> AvailableEventVisibilities
        {
            get
            {
                return _availableEventVisibilities ?? (_availableEventVisibilities = new List<EventVisibility>()
                {
                    EventVisibility.Everyone,
                    EventVisibility.Custom   
                });
            }
        }

        public bool DisplayChildPicker
        {
            get
            {
                // Shown only for child activities when more than one active child exists. With a
                // single child, the one chosen by ConfigureAvailableChildren is used without a
                // picker.
                return SelectedMenuItem.ActivityType == ActivityType.Child && _childCount > 1;
            }
        }

        public bool DisplayEventVisibilityPicker
        {
            get
            {
                var selMenuItem = SelectedMenuItem;
                // Shown for child and family activities and for the Unknown menu item. It is
                // hidden for any other activity type, such as User.
                return selMenuItem.ActivityType == ActivityType.Child || selMenuItem.ActivityType == ActivityType.Family || selMenuItem.MenuItemId == ApplicationSettings.ValidMenuItems.Unknown;
            }
        }

        public bool IsNewEvent
        {
            // An empty Id means the event has not been stored yet; SaveInternal makes the same
            // test to decide isNew.
            get { return Event == null || Event.Id == Guid.Empty; }
        }

        public bool IsEventCreator
        {
            // With Event null, the lifted comparison of a null Guid? against a Guid gives false.
            get { return Event?.CreatedByUserId == _currentUserId; }
        }

        #endregion Public Properties

        #region Event Handlers

        /// <summary>
        ///     This filters the list of menu items that can have events associated with them. Besides normal menu items, it
        ///     also keeps the supplements and illness menu items, whose events carry extended data.
        /// </summary>
        /// <param name="availableMenuItems"></param>
        private void ConfigureMenuItems(List<MenuItem> availableMenuItems)
        {
            // Keeps items that can have events and are either daily activities or one of the two
            // extended-data items, then sorts them by display name. The first item after sorting
            // becomes the default menu item, so "Bottle Feeding" comes before "Sleeping".
            _availableMenuItems = availableMenuItems.Where(m => m.CanHaveEvent)
                .Where(m => m.MenuItemType== MenuItemTypes.DailyActivity || m.MenuItemId == ApplicationSettings.ValidMenuItems.Supplement || m.MenuItemId == ApplicationSettings.ValidMenuItems.Illness)
                .OrderBy(m => m.DisplayName).ToList();
        }

        /// <summary>
        ///     This filters the list of children to only include children who are not inactive.
        /// </summary>
        private void ConfigureAvailableChildren()
        {
            // Writes the backing fields directly, so no change notifications are raised during
            // construction.
            _availableChildren = _appSettings.SelectedFamily.Children.Where(c => c.IsInactive == false).ToList();
            _childCount = _availableChildren.Count;
            // The app's currently selected child becomes the default. If that child is inactive or
            // absent, _selectedChild ends up null, and CreateNewEventAndReminder, which reads its
            // ChildId, needs it to be set.
            var selChild = _appSettings.SelectedChild.ChildId;
            _selectedChild = _availableChildren.FirstOrDefault(c => c.ChildId == selChild);
        }

        /// <summary>
        ///     Recurring events can occur at any time of day for any duration. All day events are fixed to when people are awake.
        /// </summary>
        private void RefreshAvailableEventTypes()
        {
            // For the Unknown menu item, Daily is removed from the choices and an event of type
            // Daily or Unknown is moved to Recurring. A new event starts as Daily, so picking
            // Unknown switches it to Recurring.
            if (SelectedMenuItem.MenuItemId == ApplicationSettings.ValidMenuItems.Unknown)
            {
                AvailableEventTypes.Remove(r => r == EventType.Daily);
                // Unknown is also moved to Recurring, because Daily is no longer offered for the None
                // menu item.
                if (Event.Type == EventType.Daily ||
                    Event.Type == EventType.Unknown)
                {
                    // Default to Recurring event if switching from menu item "none" to some other menu item.
                    Event.Type = EventType.Recurring;
                }
            }
            else
            {
                // Daily is re-added at the end. Since Daily is the only entry ever removed, the
                // order stays Recurring then Daily. Event.Type is not changed when leaving
                // Unknown.
                if (!AvailableEventTypes.Contains(EventType.Daily))
                {
                    AvailableEventTypes.Add(EventType.Daily);
                }
            }
        }

        /// <summary>
        ///     Update the default interval start method if the user has not started editing yet.
        /// </summary>
        private void RefreshDefaultIntervalStartMethod()
        {
            // A non-empty Id means an existing event whose stored method must be kept.
            if (Event.Id != default(Guid))
            {
                // Editing existing event.
                return;
            }

            // Sleeping defaults to ActivityEndedAt and everything else to ActivityStartedAt. For
            // example, switching a new event from Sleeping to Pumping resets it to
            // ActivityStartedAt.
            if (Event.MenuItem == ApplicationSettings.ValidMenuItems.Sleeping)
            {
                Event.RecurringEventIntervalStartMethod = IntervalStartMethod.ActivityEndedAt;
            }
            else
            {
                Event.RecurringEventIntervalStartMethod = IntervalStartMethod.ActivityStartedAt;
            }
        }

        /// <summary>
        ///     This function is known as the start of the universe. It will create the new event and its associated reminder.
        /// </summary>
        private void CreateNewEventAndReminder()
        {
            // First throws on an empty list, so at least one menu item must remain after
            // filtering.
            var defaultMenuItem = _availableMenuItems.First();
            // Assigned through the Event property, so bindings are notified. The default is a
            // Daily event at 12:00 on every day. StartDate is today's midnight plus 12 hours, so
            // if today starts at 00:00 it becomes 12:00. There is one all-days interval holding a
            // single default TimeRange. If the default menu item is Unknown, the first read of
            // AvailableEventTypes later turns this Daily into Recurring.
            Event = new Event()
            {
                IsActive = true, // Default to enabled.
                MenuItem = defaultMenuItem.MenuItemId,
                ChildId = _selectedChild.ChildId,
                EventVisibility = EventVisibility.Everyone,
                Type = EventType.Daily, // Default to all day event.
                StartDate = DateTime.Today.AddHours(12),
                DailyOccurAtTimeOfDay = new TimeSpan(12, 0, 0),
                DailyDaysOfWeek = FenraVel.Models.Enums.Event.DaysOfWeek.Daily,
                ActiveDayTimeIntervals = new ObservableCollection<DayTimeInterval>()
                {
                    new DayTimeInterval()
                    {
                        DaysOfWeek = FenraVel.Models.Enums.Event.DaysOfWeek.Daily,
                        TimeRanges = new RangeObservableCollection<TimeRange>() { new TimeRange() }
                    }
                },
                CreatedByUserId = _currentUserId,
                CreatedOn = DateTime.Now,
                FamilyId = _appSettings.SelectedFamily.FamilyId,
            };

            // Replaces any earlier reminder with the shared defaults.
            Reminder = CreateDefaultReminder();
        }

        #endregion Event Handlers

        #region Commands

        private RelayCommand<bool> _saveCommand;
        public RelayCommand<bool> SaveCommand
        {
            get
            {
                // The command parameter only decides whether to navigate back. settingUpDemo is
                // always false from here, so saving a new event through this command tracks the
                // new-event analytics.
                return _saveCommand ?? (_saveCommand = new RelayCommand<bool>(async navigateBackOnSuccess => await Save(navigateBackOnSuccess, false)));
            }
        }

        public async Task Save(bool navigateBackOnSuccess, bool settingUpDemo)
        {
            // Permission prompts run only outside the demo and only when the reminder is on; an
            // inactive reminder goes straight to SaveInternal.
            if (!GlobalSettings.IsDemoVersion && Reminder.IsActive)
            {
                // Because of ConfigureAwait(false), the rest of Save and SaveInternal may continue
                // without the captured synchronization context.
                if (!await _devicePermissionService.IsSchedulingOfNotificationsEnabled(true).ConfigureAwait(false))
                {
                    // Can't schedule notifications, due to permission setting, but reminder for event enabled. 
                    // Prompt user to take action and we'll wait for it to finish before moving on.

                    var awaitableTask = new TaskCompletionSource<bool>();
                    // The handler is registered before the request is sent, so a finished message
                    // raised during Send is not missed. It unregisters itself so that later
                    // finished messages do not reach it.
                    Messenger.Default.Register<ShowEnablePermissionFinishedMessage>(this, async m =>
                    {
                        Messenger.Default.Unregister<ShowEnablePermissionFinishedMessage>(this);
                        awaitableTask.TrySetResult(true);
                    });

                    Messenger.Default.Send(new ShowEnablePermissionMessage(PermissionRequestTypeEnum.ScheduleNotification, false));
                    // Waits only until the prompt reports it is done; the outcome is not checked,
                    // so saving goes on whether or not permission was granted.
                    await awaitableTask.Task;
                }

                // Checked only after the first prompt, if any, has finished, so the two prompts
                // never overlap.
                if (!await _devicePermissionService.IsDisplayNotificationsEnabled().ConfigureAwait(false))
                {
                    // Can't display notifications, due to permission setting, but reminder for event enabled. 
                    // Prompt user to take action and we'll wait for it to finish before moving on.

                    var awaitableTask = new TaskCompletionSource<bool>();
                    Messenger.Default.Register<ShowEnablePermissionFinishedMessage>(this, async m =>
                    {
                        Messenger.Default.Unregister<ShowEnablePermissionFinishedMessage>(this);
                        awaitableTask.TrySetResult(true);
                    });

                    Messenger.Default.Send(new ShowEnablePermissionMessage(PermissionRequestTypeEnum.DisplayNotification, false));
                    await awaitableTask.Task;
                }
            }

            // Reached in every case; the permission checks above only delay it.
            await SaveInternal(navigateBackOnSuccess, settingUpDemo);
        }

        private async Task SaveInternal(bool navigateBackOnSuccess, bool settingUpDemo)
        {
            // Extended data is chosen by menu item. A failed validation shows a message and
            // returns before anything is stored. Menu items other than these three leave
            // ExtendedActivityData as it is, which for an edit is the value copied from the source
            // event.
            if (Event.MenuItem == ApplicationSettings.ValidMenuItems.Supplement)
            {
                var supplementUsages = ExtendedActivitySettings.SupplementUsages;
                // At least one supplement must have a non-blank name. A null list, an empty list,
                // or a list with only blank names is rejected.
                if (supplementUsages == null || supplementUsages.Count == 0 || supplementUsages.All(u => string.IsNullOrWhiteSpace(u.SupplementName)))
                {
                    GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Health.Supplement.Locale_Supplement.Notification_SupplementRequired_Message, FenraVel.Resx.Health.Supplement.Locale_Supplement.Notification_SupplementRequired_Caption);
                    return;
                }

                // Keeps rows where any field is filled in. For example, rows {name "A"}, {blank,
                // blank, 0} and {blank, "mg", 0} keep the first and the third.
                var supplementExtendedEventData = new SupplementExtendedEventData()
                {
                    SupplementUsages = supplementUsages.Where(u => !string.IsNullOrWhiteSpace(u.SupplementName) || !string.IsNullOrWhiteSpace(u.DosageType) || u.DosageAmount != 0).ToList()
                };

                // The extended data is stored on the event as the serializer's output.
                Event.ExtendedActivityData = _serializer.Serialize(supplementExtendedEventData);
            }
            else if (Event.MenuItem == ApplicationSettings.ValidMenuItems.Illness)
            {
                var medicationUsages = ExtendedActivitySettings.MedicationUsages;
                // Same rule as for supplements, with the medication name as the required field.
                if (medicationUsages == null || medicationUsages.Count == 0 || medicationUsages.All(u => string.IsNullOrWhiteSpace(u.Medication)))
                {
                    // No medications specified - nothing to save so fail!
                    GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Health.Illness.Locale_Illness.Notify_MedicationListValidationFailed_Message, FenraVel.Resx.Health.Illness.Locale_Illness.Notify_MedicationListValidationFailed_Caption);
                    return;
                }

                // Same row filter as for supplements: a row is kept if its name, dosage type or
                // nonzero amount is set.
                var illnessExtendedEventData = new IllnessExtendedEventData()
                {
                    MedicationUsages = medicationUsages.Where(u => !string.IsNullOrWhiteSpace(u.Medication) || !string.IsNullOrWhiteSpace(u.DosageType) || u.DosageAmount != 0).ToList()
                };

                Event.ExtendedActivityData = _serializer.Serialize(illnessExtendedEventData);
            }
            else if (Event.MenuItem == ApplicationSettings.ValidMenuItems.Pumping)
            {
                // Pumping has no validation; only the chosen last-activity method is stored.
                var pumpingExtendedEventData = new PumpingExtendedEventData()
                {
                    RecurringPumpingLastActivityMethod = ExtendedActivitySettings.RecurringPumpingLastActivityMethod
                };

                Event.ExtendedActivityData = _serializer.Serialize(pumpingExtendedEventData);
            }

            // Outside BreastFeeding and Sleeping, the method is forced to ActivityStartedAt,
            // whatever the picker last held.
            if (!CanSelectIntervalStartMethod && !IsSleeping)
            {
                // fail-safe to from start if something changed showing and this wasn't updated.
                Event.RecurringEventIntervalStartMethod = IntervalStartMethod.ActivityStartedAt;
            }

            // Validate event.
            Event.ValidateEntity();
            // Each ". " in the combined error text becomes a period followed by a blank line. For
            // example, "A is required. B is invalid." is shown as two paragraphs.
            if (Event.HasErrors)
            {
                var errMsg = Event.GetAllErrorsAsString();

                GlobalServices.NotificationService.DisplayMessage(errMsg.Replace(". ", "." + Environment.NewLine + Environment.NewLine), FenraVel.Resx.Event.Locale_AddEdit_Event.Notify_ValidationFailed_Caption);
                return;
            }

            // Save event.
            Event eventToSave = Event;
            // Captured before the store call, so the later reminder prompt and analytics branch on
            // whether the event was new before saving, whatever SaveAsync does to Id.
            bool isNew = eventToSave.Id == Guid.Empty;

            if (isNew)
            {
                // In an effort to maintain historical value and correct state, we always destroy this information.

                // Get menu item.
                var menuItem = AvailableMenuItems.FirstOrDefault(m => m.MenuItemId == eventToSave.MenuItem);
                // Only for new events, and only when the menu item is found, is the child id
                // cleared for family and user activities. An edited event keeps its ChildId.
                if (menuItem != null)
                {
                    if (menuItem.ActivityType == ActivityType.Family || menuItem.ActivityType == ActivityType.User)
                    {
                        eventToSave.ChildId = default(Guid);
                    }
                }
            }

            await _eventStore.SaveAsync(eventToSave).ConfigureAwait(false);

            // Now save related reminder.
            if (Reminder != null)
            {
                // The event's Id is read after SaveAsync, so the reminder is linked to the id the
                // stored event holds.
                Reminder.EventId = eventToSave.Id;
                await _reminderStore.SaveAsync(Reminder);
                // Listeners are told about the reminder before the event message is sent.
                Messenger.Default.Send(new ReminderChangedMessage(Reminder));
            }

            Messenger.Default.Send(new EventChangedMessage(eventToSave));

            if (navigateBackOnSuccess)
            {
                // Navigation happens before the device-notification prompt and the analytics, so
                // the prompt appears after leaving this screen.
                await _navigationService.GoBack();
            }

            // Offered only for a new event with an active reminder, on a platform that reports
            // detailed device notification settings.
            if (Reminder != null && isNew && Reminder.IsActive && // Setup notification.
                GlobalServices.DeviceNotificationService.HasDetailedDeviceNotificationSettings())
            {
                // The prompt returns the pressed button's label, and only an exact match with the
                // Yes label opens the settings.
                if (await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(FenraVel.Resx.Event.Locale_AddEdit_Event.DisplayDeviceNotifiationSettings_Caption, FenraVel.Resx.Event.Locale_AddEdit_Event.DisplayDeviceNotifiationSettings_Message, FenraVel.Resx.Shared.Locale_Shared.Notification_Yes_ButtonLabel, FenraVel.Resx.Shared.Locale_Shared.Notification_No_ButtonLabel)
                    == FenraVel.Resx.Shared.Locale_Shared.Notification_Yes_ButtonLabel)
                {
                    GlobalServices.DeviceNotificationService.NavigateToNotificationSettingsForEventReminder(eventToSave.MenuItem, eventToSave.Id, eventToSave.FamilyId, eventToSave.ChildId);
                    GlobalServices.Analytics.TrackEvent("EventReminders", "DeviceSettingsFromAddNew");
                }
            }

            if (isNew && !settingUpDemo)
            {
                // Tracked only for new events outside demo setup. It records the menu item, the
                // event id and whether the pop-up was used.
                GlobalServices.Analytics.TrackEvent("EventReminders", "NewEventSaved", new Dictionary<string, string> { { "Activity", eventToSave.MenuItem.ToString() }, { "EventId", eventToSave.Id.ToString() }, { "AccessedFromPopUp", AccessFromAddEventPopUp.ToString() } });
            }
        }

        private RelayCommand _deleteEventCommand;
        public RelayCommand DeleteEventCommand
        {
            get
            {
                // Created once and reused on later reads.
                return _deleteEventCommand ?? (_deleteEventCommand = new RelayCommand(DeleteEvent));
            }
        }
        private void DeleteEvent()
        {
            // The callback compares the response with the delete label without regard to case. Any
            // other response, such as Cancel, does nothing.
            GlobalServices.NotificationService.DisplayDestructivePrompt(FenraVel.Resx.Event.Locale_AddEdit_Event.Prompt_DeleteEvent_Caption, FenraVel.Resx.Event.Locale_AddEdit_Event.Prompt_DeleteEvent_Message, FenraVel.Resx.Event.Locale_AddEdit_Event.Delete_Event_ButtonLabel, FenraVel.Resx.Shared.Locale_Shared.AppBar_Cancel, async resp =>
            {
                if (resp.ToLowerInvariant() == FenraVel.Resx.Event.Locale_AddEdit_Event.Delete_Event_ButtonLabel.ToLowerInvariant())
                {
                    await _eventStore.DeleteEventAndRelatedItemsAsync(Event.Id);

                    // Runs after the store delete so that device reminders for this event id are
                    // dropped as well.
                    GlobalServices.DeviceNotificationService.EventReminderDeleted(Event.Id);

                    // A null payload tells listeners that an event changed without passing the
                    // deleted one.
                    Messenger.Default.Send(new EventChangedMessage(null));

                    NavigationService.GoBack(); // Edit Event -> Event List
                    NavigationService.GoBack(); // Event List -> Event Detail
                }
            });
        }

        public RelayCommand UnableToEditEventVisibilityCommand
        {
            get
            {
                // Each read creates a new command instance; executing it only shows a fixed
                // localized message.
                return new RelayCommand(UnableToEditEventVisibility);
            }
        }
        private void UnableToEditEventVisibility()
        {
            GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Event.Locale_AddEdit_Event.UnableToEditVisbility_Message, FenraVel.Resx.Event.Locale_AddEdit_Event.UnableToEditVisbility_Caption);
        }

        public RelayCommand UnableToEditActivtyCommand
        {
            get
            {
                // Each read creates a new command; it only shows a message and changes no state.
                return new RelayCommand(UnableToEditActivty);
            }
        }
        private void UnableToEditActivty()
        {
            GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Event.Locale_AddEdit_Event.UnableToEditActivity_Message, FenraVel.Resx.Event.Locale_AddEdit_Event.UnableToEditActivity_Caption);
        }

        public RelayCommand UnableToEditChildCommand
        {
            get
            {
                // Each read creates a new command; it only shows a message and changes no state.
                return new RelayCommand(UnableToEditChild);
            }
        }
        private void UnableToEditChild()
        {
            GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Event.Locale_AddEdit_Event.UnableToEditChild_Message, FenraVel.Resx.Event.Locale_AddEdit_Event.UnableToEditChild_Caption);
        }

        #endregion Commands

        #region Helper Methods

        /// <summary>
        /// The edit works on copies of the event and its reminder, so the sources stay unchanged
        /// until Save stores the copies.
        /// </summary>
        public void PrepForEdit(Event sourceEvent, Reminder sourceReminder)
        {
            // The edit works on new instances filled by CopyFrom, so Event and Reminder no longer
            // point at the source objects.
            var eventCopy = new Event();
            eventCopy.CopyFrom(sourceEvent);
            Event = eventCopy;

            var reminderCopy = new Reminder();
            reminderCopy.CopyFrom(sourceReminder);
            Reminder = reminderCopy;

            // Extended settings are read from the source event, not from the copy.
            ExtendedActivitySettings.PrepFromEvent(sourceEvent);

            // Writes the backing field, so no change notification is raised. It is null when the
            // event's child is inactive or not in the family.
            _selectedChild = _availableChildren.FirstOrDefault(c => c.ChildId == eventCopy.ChildId);

            // Appends ActivityStartedAt to the sleeping options only when the stored event uses
            // it. The list is lazily created and never trimmed, so repeated calls could add it
            // more than once.
            if (Event.MenuItem == ApplicationSettings.ValidMenuItems.Sleeping && Event.RecurringEventIntervalStartMethod == IntervalStartMethod.ActivityStartedAt)
            {
                AvailableIntervalStartMethodsForSleeping.Add(IntervalStartMethod.ActivityStartedAt);
            }
        }

        /// <summary>
        ///     This method represents the standard default settings for an event reminder. It should be used in the add/edit and in the setup wizard.
        /// </summary>
        /// <returns></returns>
        protected internal static Reminder CreateDefaultReminder()
        {
            // Active by default, with the MinPrior10 and MinPrior5 intervals, on every day,
            // through one interval holding a single default TimeRange. A fresh instance is
            // returned on each call, so callers never share collections.
            return new Reminder()
            {
                IsActive = true, // default to enabled
                FirstReminderInterval = ReminderInterval.MinPrior10,
                SecondReminderInterval = ReminderInterval.MinPrior5,
                ActiveDaysOfWeek = FenraVel.Models.Enums.Event.DaysOfWeek.Daily,
                ActiveDayTimeIntervals = new ObservableCollection<DayTimeInterval>()
                {
                    new DayTimeInterval()
                    {
                        DaysOfWeek = FenraVel.Models.Enums.Event.DaysOfWeek.Daily,
                        TimeRanges = new ObservableCollection<TimeRange>() { new TimeRange() }
                    }
                }
            };
        }

        #endregion Helper Methods
    }
}
