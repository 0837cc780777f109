/*
 * Backs an event details screen: it holds one Event and its Reminder, exposes flags and a label
 * derived from them, and offers commands that open the event or reminder editors. PrepForDisplay
 * is the entry point; it loads the event, substitutes a placeholder reminder when none exists and
 * sets the child or family flag. Setting Event clears the cached edit permission and recomputes
 * the extended label through the activity helper factory. Messenger broadcasts keep Event and
 * Reminder in step with edits made elsewhere, and Dispose unregisters them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Models.Setting;
using ObservableViewModelBase = GalaSoft.MvvmLight.ViewModelBase;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.Events
{
	public class EventDetailsViewModel : BrimebexViewModelBase
	{
		private ViewModelLocator _locator = null;
		private readonly IActivityEventHelperFactory _activityEventHelperFactory;
		private readonly IAppDependencyHelper _appDependencyHelper;

		/// <summary>
		/// Shared by both edit commands, so a second tap while a navigation is being awaited is
		/// ignored.
		/// </summary>
		private bool _currentlyNavigating;
		private Event _event;
		private Reminder _reminder;

		private bool _hasExtendedActivityDetailsLabel;
		private string _extendedActivityDetailsLabel;
		private bool _isChildEvent;
		private bool _isFamilyEvent;

		public EventDetailsViewModel(INavigationService navigationService, ViewModelLocator locator,
			IActivityEventHelperFactory activityEventHelperFactory, IAppDependencyHelper appDependencyHelper) :
			base(navigationService)
		{
			_locator = locator;
			_activityEventHelperFactory = activityEventHelperFactory;
			_appDependencyHelper = appDependencyHelper;

			// register for broadcast messages
			Messenger.Default.Register<EventChangedMessage>(this, (message) =>
			{
				// Only an update for the event already shown replaces it; for example, a message
				// for event Id 7 is ignored while Id 9 is displayed, and nothing is taken before
				// an Event is set.
				if ((message.Event != null) && (Event != null))
				{
					if (message.Event.Id == Event.Id)
					{
						Event = message.Event;
					}
				}
			});

			Messenger.Default.Register<ReminderChangedMessage>(this, (message) =>
			{
				if (message.Reminder != null)
				{
					// A reminder is accepted when none is held yet or when its EventId matches the
					// held one, so reminders for other events are dropped.
					if ((Reminder == null) || (Reminder.EventId == message.Reminder.EventId))
					{
						Reminder = message.Reminder;
					}
				}
			});
		}

		/// <summary>
		/// Fills a fixed sample: a one-time noon event today for the selected child, and an active
		/// reminder 15 minutes prior with a custom 22-minute second interval on Monday, Wednesday
		/// and Friday. Null is passed as the navigation service.
		/// </summary>
		public EventDetailsViewModel()
			: base(null)
		{
			Event = new Event
			{
				IsActive = true,
				MenuItem = ValidMenuItems.ManageEvents,
				ChildId = GlobalSettings.AppSettings.SelectedChild.ChildId,
				EventVisibility = EventVisibility.Unknown,
				// General event
				Type = EventType.OneTime,
				StartDate = DateTime.Today.AddHours(12),
				DailyOccurAtTimeOfDay = new TimeSpan(12, 0, 0),
				DailyDaysOfWeek = DaysOfWeek.Daily,
				ActiveDayTimeIntervals = new ObservableCollection<DayTimeInterval>
				{
					new DayTimeInterval
					{
						DaysOfWeek = DaysOfWeek.Daily,
						TimeRanges = new RangeObservableCollection<TimeRange>
						{
							new TimeRange()
						}
					}
				}
			};

			Reminder = new Reminder
			{
				IsActive = true,
				FirstReminderInterval = ReminderInterval.MinPrior15,
				SecondReminderInterval = ReminderInterval.Custom,
				SecondReminderCustomInterval = new ReminderCustomInterval
				{
					Minutes = 22
				},
				ActiveDaysOfWeek = DaysOfWeek.Friday | DaysOfWeek.Monday | DaysOfWeek.Wednesday,
				// Set the default general-event-active-times to the same as the event
				ActiveDayTimeIntervals = new ObservableCollection<DayTimeInterval>
				{
					new DayTimeInterval
					{
						DaysOfWeek = DaysOfWeek.Daily,
						TimeRanges = new RangeObservableCollection<TimeRange>
						{
							new TimeRange()
						}
					}
				}
			};
		}

		public Event Event
		{
			get { return _event; }
			set
			{
				// Assigning the value already held returns early, so no notifications fire.
				if (value == _event)
					return;

				_event = value;
				// Clearing the cache makes CanEditEvent recompute for the new event on its next
				// read, which is why its change is raised alongside Event.
				_canEditEvent = null;
				RaisePropertyChanged(nameof(Event));
				RaisePropertyChanged(nameof(CanEditEvent));

				// A null Event, as set by Dispose, skips the label refresh because the refresh
				// reads the event.
				if (Event != null)
				{
					RefreshActivityExtendedData();
				}
			}
		}

		public Reminder Reminder
		{
			get { return _reminder; }
			set
			{
				if (value == _reminder)
					return;

				_reminder = value;
				RaisePropertyChanged(nameof(Reminder));
			}
		}

		public bool HasExtendedActivityDetailsLabel
		{
			get { return _hasExtendedActivityDetailsLabel; }
			set
			{
				if (value == _hasExtendedActivityDetailsLabel)
					return;

				_hasExtendedActivityDetailsLabel = value;
				RaisePropertyChanged(nameof(HasExtendedActivityDetailsLabel));
			}
		}

		public string ExtendedActivityDetailsLabel
		{
			get { return _extendedActivityDetailsLabel; }
			set
			{
				if (value == _extendedActivityDetailsLabel)
					return;

				_extendedActivityDetailsLabel = value;
				RaisePropertyChanged(nameof(ExtendedActivityDetailsLabel));
			}
		}

		public bool IsChildEvent
		{
			get { return _isChildEvent; }
			set
			{
				if (value == _isChildEvent)
					return;

				_isChildEvent = value;
				RaisePropertyChanged(nameof(IsChildEvent));
			}
		}

		public bool IsFamilyEvent
		{
			get { return _isFamilyEvent; }
			set
			{
				if (value == _isFamilyEvent)
					return;

				_isFamilyEvent = value;
				RaisePropertyChanged(nameof(IsFamilyEvent));
			}
		}

		/// <summary>
		/// This and IsSleeping read Event.MenuItem directly, so they need a non-null Event whenever
		/// they are bound.
		/// </summary>
		public bool CanSelectIntervalStartMethod
		{
			get
			{
				return AddEditEventViewModel.SharedMethod_CanSelectIntervalStartMethod(Event.MenuItem);
			}
		}
		public bool IsSleeping
		{
			get
			{
				return Event.MenuItem == ValidMenuItems.Sleeping;
			}
		}

		public void PrepForDisplay(Event eventToUse, Reminder reminder)
		{
			Event = eventToUse;

			// With no stored reminder, an inactive placeholder tied to the event is shown, so the
			// reminder editor always receives a non-null reminder. It starts from a new event's
			// reminder defaults (intervals, active days and times), so switching it on later sets
			// its alarms.
			if (reminder == null)
			{
				reminder = AddEditEventViewModel.CreateDefaultReminder();
				reminder.EventId = eventToUse.Id;
				reminder.IsActive = false;
			}
			Reminder = reminder;

			var menuItem = _appDependencyHelper.GetMenuItemForValidMenuItem(eventToUse.MenuItem);

			// When no menu item is found, both comparisons are false and neither flag changes.
			// Family and Child activities mark a child event, and User marks a family event; the
			// flags are only ever set to true here.
			if ((menuItem?.ActivityType == ActivityType.Family) || (menuItem?.ActivityType == ActivityType.Child))
			{
				IsChildEvent = true;
			}
			else if (menuItem?.ActivityType == ActivityType.User)
			{
				IsFamilyEvent = true;
			}
		}

		private void RefreshActivityExtendedData()
		{
			// The helper is chosen per event; when it reports no extended label, the label becomes
			// null.
			var helper = _activityEventHelperFactory.GetHelperForEvent(Event);

			ExtendedActivityDetailsLabel = helper.HasExtendedActivityDataDetailsLabel
				? helper.GetExtendedDataDetailsLabel(Event.ExtendedActivityData)
				: null;

			// Null, empty or whitespace-only text such as "  " counts as no label.
			HasExtendedActivityDetailsLabel = !string.IsNullOrWhiteSpace(ExtendedActivityDetailsLabel);
		}

		private bool? _canEditEvent;

		public bool CanEditEvent
		{
			get
			{
				if (Event == null)
					return false;

				//-------------------------------
				// We cache the result here
				if (_canEditEvent == null)
				{
					var appSettings = GlobalSettings.AppSettings;

					Guid currentUserID = appSettings.UserAccount.UserId;
					// Example: an event created by user A in a family owned by user B is editable
					// by A and B only. The result stays cached until Event is replaced.
					_canEditEvent = (Event.CreatedByUserId == currentUserID) ||
									(appSettings.SelectedFamily.OwnerId == currentUserID);
				}

				return _canEditEvent.Value;
			}
		}



		private RelayCommand _editEventCommand;
		public RelayCommand EditEventCommand
		{
			get
			{
				return _editEventCommand ?? (_editEventCommand = new RelayCommand(async () =>
				{
					await EditEvent();
				}));
			}
		}

		private async Task EditEvent()
		{
			// The permission check runs before the navigation guard, so a denied user sees the
			// message on every tap.
			if (CanEditEvent == false)
			{
				GlobalServices.NotificationService.DisplayMessage(Resx.Event.Locale_EventDetails.UnableToEditEvent_Message, Resx.Event.Locale_EventDetails.UnableToEditEvent_Caption);
				return;
			}

			if (_currentlyNavigating)
				return;

			_currentlyNavigating = true;
			// init the new and edit data model
			_locator.AddEditEventViewModel = null;
			// PrepForEdit receives the current Event and Reminder before navigation, so the editor
			// page opens with this event's data.
			_locator.AddEditEventViewModel.PrepForEdit(Event, Reminder);
			// navigate
			await _navigationService.NavigateToAsync(GlobalConstants.Pages.Events.AddEditEventPage).ConfigureAwait(false);
			// The flag is cleared only after the navigation await completes.
			_currentlyNavigating = false;
		}

		private RelayCommand _editReminderCommand;
		public RelayCommand EditReminderCommand
		{
			get
			{
				return _editReminderCommand ?? (_editReminderCommand = new RelayCommand(async () =>
				{
					await EditReminder();
				}));
			}
		}

		/// <summary>
		/// Unlike EditEvent, this path does no CanEditEvent check.
		/// </summary>
		private async Task EditReminder()
		{
			if (_currentlyNavigating)
				return;

			_currentlyNavigating = true;
			// init the edit data model
			_locator.EditReminderViewModel = null;
			// The callback passed to the reminder editor returns to this page through GoBack.
			_locator.EditReminderViewModel.PrepForEdit(Event, Reminder, r =>
			{
				// return from where we came
				_navigationService.GoBack();
			});

			await _navigationService.NavigateToAsync(GlobalConstants.Pages.Events.EditReminderPage).ConfigureAwait(false);
			_currentlyNavigating = false;
		}

		public override void Dispose()
		{
			// Setting Event to null goes through its setter, which clears the cached permission
			// and raises change notifications.
			_locator = null;
			Event = null;

			// Unregister for broadcast messages
			Messenger.Default.Unregister(this);

			// Unregistering above comes before base disposal, so no later broadcast reaches either
			// handler.
			base.Dispose();
		}
	}
}
