/*
 * Holds a copy of one event's reminder for editing and saves it when SaveCommand runs. PrepForEdit
 * must be called first: it sets the event, the copied Reminder and the callback that Save later
 * invokes. For an active reminder, Save checks two notification permissions in turn. For each one
 * that is off, it sends a ShowEnablePermissionMessage and waits for a
 * ShowEnablePermissionFinishedMessage reply. SaveInternal then writes to the store, broadcasts
 * ReminderChangedMessage, calls the callback and records analytics.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Base;
using Resx = FenraVel.Resx;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.ViewModels.Events
{
    public class EditReminderViewModel : BrimebexViewModelBase
    {
        #region Variables

        /// <summary>
        /// Set by PrepForEdit and invoked once per save with the saved copy; Dispose clears it, so
        /// a save after disposal has no callback to call.
        /// </summary>
        private System.Action<Reminder> _saveAction;
        private readonly IReminderStore _reminderStore;
        private readonly IDevicePermissionService _devicePermissionService;
        private Reminder _reminder;
        private EventType _eventType;
        private Event _eventForReminder;

        #endregion

        #region Constructors

        public EditReminderViewModel(INavigationService navigationService, IReminderStore reminderStore, IDevicePermissionService devicePermissionService) : base(navigationService)
        {
            _reminderStore = reminderStore;
            _devicePermissionService = devicePermissionService;
        }

        #endregion

        #region Properties

        public Reminder Reminder
        {
            get { return _reminder; }
            set
            {
                if (_reminder == value) return;
                _reminder = value;
                RaisePropertyChanged();
            }
        }

        public EventType EventType
        {
            get { return _eventType; }
            set
            {
                if (value == _eventType) return;
                _eventType = value;
                RaisePropertyChanged();
            }
        }

        public Event EventForReminder
        {
            get { return _eventForReminder; }
            set
            {
                if (_eventForReminder == value) return;
                _eventForReminder = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Precondition for SaveCommand: without this call, Reminder and _saveAction are null when
        /// Save reads them.
        /// </summary>
        public void PrepForEdit(Event eventToQuery, Reminder reminder, System.Action<Reminder> saveAction)
        {
            _saveAction = saveAction;

            EventType = eventToQuery.Type;
            EventForReminder = eventToQuery;

            // Edits go to a new Reminder filled by CopyFrom, not to the caller's object, which
            // only receives the result through the save callback.
            var reminderCopy = new Reminder();
            reminderCopy.CopyFrom(reminder);
            Reminder = reminderCopy;
        }
        #endregion

        #region Commands

        private RelayCommand _saveCommand;
        /// <summary>
        /// Created on first access and cached, so bindings always get the same command instance.
        /// </summary>
        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(async () =>
        {
            await Save().ConfigureAwait(false);
        }));

        private async Task Save()
        {
            // Permission checks run only for an active reminder; an inactive one goes straight to
            // SaveInternal.
            if (Reminder.IsActive)
            {
                var canScheduleNotifications = await _devicePermissionService.IsSchedulingOfNotificationsEnabled(true).ConfigureAwait(false);

                if (!canScheduleNotifications)
                {
                    // The completion source turns the request/reply message pair into something
                    // Save can await.
                    var tcs = new TaskCompletionSource<bool>();
                    // Registration happens before Send so that a reply sent synchronously during
                    // Send is not missed; the handler unregisters itself so the display check
                    // below can register again cleanly.
                    Messenger.Default.Register<ShowEnablePermissionFinishedMessage>(this, async m =>
                    {
                        Messenger.Default.Unregister<ShowEnablePermissionFinishedMessage>(this);
                        tcs.TrySetResult(true);
                    });
                    Messenger.Default.Send(new ShowEnablePermissionMessage(PermissionRequestTypeEnum.ScheduleNotification));

                    // Resumes as soon as the finished message arrives; the permission is not
                    // queried again before continuing.
                    await tcs.Task;
                }

                var canDisplayNotifications = await _devicePermissionService.IsDisplayNotificationsEnabled().ConfigureAwait(false);

                if (!canDisplayNotifications)
                {
                    var tcs = new TaskCompletionSource<bool>();
                    Messenger.Default.Register<ShowEnablePermissionFinishedMessage>(this, async m =>
                    {
                        Messenger.Default.Unregister<ShowEnablePermissionFinishedMessage>(this);
                        tcs.TrySetResult(true);
                    });
                    Messenger.Default.Send(new ShowEnablePermissionMessage(PermissionRequestTypeEnum.DisplayNotification));

                    await tcs.Task;
                }
            }
            // Because of the earlier ConfigureAwait(false) calls, this and the callback may run
            // off the calling thread.
            await SaveInternal();
        }

        private async Task SaveInternal()
        {
            // Captured before SaveAsync, so the analytics flag reflects the reminder's Id as it
            // was before the store was called; an empty Guid counts as new.
            var isNew = Reminder.Id == System.Guid.Empty;

            await _reminderStore.SaveAsync(Reminder).ConfigureAwait(false);
            // Broadcast after the store write completes, so subscribers see the saved state.
            Messenger.Default.Send(new ReminderChangedMessage(Reminder));

            _saveAction(Reminder);

            GlobalServices.Analytics.TrackEvent("EventReminders", "ReminderSaved", new Dictionary<string, string>
            {
                { "IsNew", isNew.ToString() },
                { "EventId", Reminder.EventId.ToString() },
                { "FirstReminder", Reminder.FirstReminderInterval.ToString() },
                { "SecondReminder", Reminder.SecondReminderInterval.ToString() }
            });
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Drops the callback so the view model no longer references the caller's code after
        /// disposal.
        /// </summary>
        public override void Dispose()
        {
            _saveAction = null;
            base.Dispose();
        }

        #endregion
    }
}
