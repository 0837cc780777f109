/*
 * Runs the pumping screen: a left, right or both-sides timer, an in-process copy that can be
 * stored and reloaded, end-of-session reminder notifications, and optional milk bank deposits.
 * Every timer property change goes through PumpingTimerPropertyChanged, which corrects the timer
 * state, keeps previous-session lengths in step, updates reminders and then passes the event to
 * the base TimerPropertyChanged. SaveInProcessActivityAsync debounces writes with a swappable
 * cancellation source, so a request that is followed by another within its 500 ms delay is
 * dropped. When a new activity is saved, the timer lengths are copied into it, and once saving
 * completes the activity and timer are cleared so the next access builds fresh ones. Opening an
 * existing activity looks up its linked milk bank item in the background and publishes the
 * formatted amount on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.Contracts.Models.DeviceNotification;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.Controls;
using FenraVel.Models.Controls.Enums;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.DeviceNotification;
using FenraVel.Models.Enums;
using FenraVel.Models.InProcessActivity;
using FenraVel.Models.MilkBank;
using FenraVel.Resx.DailyActivity.Pumping;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.Resx.Shared;
using FenraVel.Resx.Shared.Activity;
using FenraVel.Resx.Shared.ActivityTimer;
using FenraVel.Resx.TipMessages;
using FenraVel.ViewModels.Base;

namespace FenraVel.ViewModels.DailyActivity
{
    public class PumpingViewModel : FamilyActivityWithInProcessViewModel<Pumping, InProcessPumping>
    {
        /// <summary>
        /// Notification keys. The same key is used to schedule and to cancel, so cancelling by key
        /// removes the reminder that ScheduleStopReminder set for that side.
        /// </summary>
        private const string LeftPumpingReminder = "LeftPumpingReminder";
        private const string RightPumpingReminder = "RightPumpingReminder";

        /// <summary>
        /// Set once AddNewActivity.OccurredDate changes. When the timer later starts running, it
        /// lets the timer's StartTime be moved to the edited date.
        /// </summary>
        private bool _activityStartTimeWasChanged;
        /// <summary>
        /// Set when the timer stops or an in-process activity is reloaded. After that the start
        /// time is no longer moved, and the in-process save is not skipped as an untouched
        /// activity.
        /// </summary>
        private bool _timerHasBeenStoppedOrReloaded;

        private readonly IDevicePermissionService _devicePermissionService;
        private readonly IMilkBankStateManager _milkBankStateManager;

        private PumpingTimer _timer;
        private List<PumpingTypeEnum> _pumpingTypesList;
        private InProcessPumping _inProcessActivity;
        private bool _addNewDepositIntoMilkBank;
        private bool _viewEditDepositIntoMilkBank;
        private InventoryItem _viewEditInventoryItem;
        private string _viewEditMilkBankDepositAmountFormatted;
        /// <summary>
        /// Cancellation source of the pending in-process save. Each new save swaps in its own
        /// source atomically, and the save that finishes clears it only if it still owns it.
        /// </summary>
        private CancellationTokenSource _saveIpaCts;
        /// <summary>
        /// Becomes true after the first in-process write. From then on, an activity that looks
        /// untouched is still saved, so clearing values also gets persisted.
        /// </summary>
        private bool _wasInProcessSaved;
        public const string IntroTip = "PumpingIntroTip";

        public PumpingViewModel(INavigationService navigationService,
            IFamilyActivityStore<Pumping> activityStore,
            IInProcessFamilyActivityStore<InProcessPumping, Pumping> inProcessActivityDataStore,
            IDevicePermissionService devicePermissionService,
            IMilkBankStateManager milkBankStateManager)
            :base(navigationService, activityStore, inProcessActivityDataStore, GlobalConstants.IconPaths.DailyActivities.Pumping)
        {
            _devicePermissionService = devicePermissionService;
            _milkBankStateManager = milkBankStateManager;

            // Computed once per instance, before any sync can happen.
            ConfigurePropertiesToSync();

            // Listens to its own changes to react when ViewEditActivity is replaced; Dispose
            // removes this handler.
            PropertyChanged += PumpingViewModel_PropertyChanged;
        }

        #region Methods
        

        internal override async Task PostInitTask()
        {
            await base.PostInitTask();

            // Loaded off the UI thread. When an earlier pumping exists, its unit is reused for the
            // new entry; otherwise IsMetric keeps the value it already has.
            var activity = await Task.Run(() => _activityStore.LoadMostRecentActivity());

            if (activity != null)
            {
                AddNewActivity.IsMetric = activity.IsMetric;
            }
        }

        private void ConfigurePropertiesToSync()
        {
            // Reflection takes every property of Pumping marked with DataMember, inherited
            // markings included, and keeps only the names. Comment is then removed, so it is never
            // part of the cloud sync list.
            var propertiesToSync = typeof(Pumping).GetRuntimeProperties()
                .Where(prop => prop.IsDefined(typeof(DataMemberAttribute), true))
                .Select(p => p.Name)
                .Where(p => p != "Comment")
                .ToList();

            PropertiesToSyncToCloud = propertiesToSync;
        }

        private void PumpingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only when a non-null activity is opened for view or edit. The deposit flag
            // and inventory item are cleared first so data from the previously viewed activity
            // does not stay on screen while the lookup runs.
            if (e.PropertyName == "ViewEditActivity" && ViewEditActivity != null)
            {
                //Reset. This will be set if needed below
                ViewEditDepositIntoMilkBank = false;
                ViewEditInventoryItem = null;
                
                if (ViewEditActivity.MilkBankInventoryItemId.HasValue)
                {
                    // The store refresh and lookup run on the thread pool. The bound properties
                    // are assigned through the dispatcher, and only when the item is found.
                    Task.Run(async () =>
                    {
                        await _milkBankStateManager.RefreshStateFromStores();
                        var inventoryItem = _milkBankStateManager.GetInventoryItem(ViewEditActivity.MilkBankInventoryItemId.Value);
                        if (inventoryItem != null)
                        {
                            // Builds the amount text, then a space, then the milliliter or
                            // fluid-ounce suffix chosen by the item's own IsMetric, not by the
                            // activity's.
                            var formattedAmount = (inventoryItem.DepositAmount.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + ((inventoryItem.IsMetric) ? Locale_Shared.FluidMillilitersSuffix : Locale_Shared.FluidOuncesSuffix));
                            GlobalServices.DispatcherService.BeginInvoke(() =>
                            {
                                ViewEditInventoryItem = inventoryItem;
                                ViewEditMilkBankDepositAmountFormatted = string.Format(Locale_Pumping.AmountDepositedInMilkBank_Label, formattedAmount);
                            });
                        }
                    });
                }
            }
        }
        #endregion

        #region Events
        private void PumpingTimerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any state change except a change to New updates the reminder. This covers starting,
            // stopping and resuming. The demo version never touches notifications.
            if (e.PropertyName == "StateEnum" && !GlobalSettings.IsDemoVersion && Timer.StateEnum != TimerStateEnum.New)
            {
                UpdateEndReminder();
            }
            if (e.PropertyName == "PumpingType")
            {
                // Keeps the timer state consistent with the chosen side. For example, Left has 90
                // s, Right has 0, and the state is Stopped: choosing Right goes back to New. From
                // New, choosing Left or Both with 90 s on the left goes to Stopped.
                switch (Timer.StateEnum)
                {
                    case TimerStateEnum.New:
                        if ((Timer.PumpingType == PumpingTypeEnum.Left || Timer.PumpingType == PumpingTypeEnum.Both) && (Timer.LeftCurrentSessionLength.TotalSeconds != 0))
                        {
                            Timer.StateEnum = TimerStateEnum.Stopped;
                        }
                        if ((Timer.PumpingType == PumpingTypeEnum.Right || Timer.PumpingType == PumpingTypeEnum.Both) && (Timer.RightCurrentSessionLength.TotalSeconds != 0))
                        {
                            Timer.StateEnum = TimerStateEnum.Stopped;
                        }
                        break;
                    case TimerStateEnum.Stopped:
                        if (Timer.PumpingType == PumpingTypeEnum.Left && Timer.LeftCurrentSessionLength.TotalSeconds == 0)
                        {
                            Timer.StateEnum = TimerStateEnum.New;
                        }
                        if (Timer.PumpingType == PumpingTypeEnum.Right && Timer.RightCurrentSessionLength.TotalSeconds == 0)
                        {
                            Timer.StateEnum = TimerStateEnum.New;
                        }
                        break;
                }
            }

            // A new interval while running forces the existing reminders to be cancelled before a
            // new one is scheduled with the new value.
            if (e.PropertyName == "SoundReminderAfterInMinutes" && !GlobalSettings.IsDemoVersion && Timer.StateEnum == TimerStateEnum.Running)
            {
                UpdateEndReminder(true);
            }

            // In New state with Both selected, an edited side is copied to a side that is still
            // zero. For example, left is set to 5 min while right is 0, so right becomes 5 min.
            // The change event that follows for right finds left non-zero, so it does not copy
            // back.
            var previousSessionLengthUpdated = e.PropertyName == "LeftPreviousSessionLength";
            var previousSessionRightSessionUpdated = e.PropertyName == "RightPreviousSessionLength";
            if (previousSessionLengthUpdated || previousSessionRightSessionUpdated)
            {
                if (Timer.StateEnum == TimerStateEnum.New //Can only add/subtract when timer is stopped because when the timer is in use these values need to map to the current session length and need to stay 0 if they were set that way.
                    && Timer.PumpingType == PumpingTypeEnum.Both)
                {
                    //Ensure that the previous session lengths are kept in sync if the user intended to start a session on a both.
                    if (previousSessionLengthUpdated && Timer.RightPreviousSessionLength == TimeSpan.Zero && Timer.LeftPreviousSessionLength != Timer.RightPreviousSessionLength)
                    {
                        Timer.RightPreviousSessionLength = Timer.LeftPreviousSessionLength;
                    }
                    else if (previousSessionRightSessionUpdated && Timer.LeftPreviousSessionLength == TimeSpan.Zero && Timer.LeftPreviousSessionLength != Timer.RightPreviousSessionLength)
                    {
                        Timer.LeftPreviousSessionLength = Timer.RightPreviousSessionLength;
                    }
                }
            }

            //Logic related to StartDate and time behavior
            if (e.PropertyName == "StateEnum")
            {
                if (Timer.StateEnum == TimerStateEnum.Running)
                {
                    //If the Activity.OccurredDate was updated and then the Timer 
                    //StartTime is in the same day, then update it to match the new Activity.OccurredDate
                    if (_activityStartTimeWasChanged && !_timerHasBeenStoppedOrReloaded)
                    {
                        // The difference can be negative. For example, OccurredDate is 08:00 and
                        // StartTime is 09:30, giving -1.5 hours, which is below 24, so StartTime
                        // becomes 08:00. This applies only if no previous-session time was entered
                        // by hand.
                        if ((AddNewActivity.OccurredDate - Timer.StartTime).TotalHours < 24 && Timer.LeftPreviousSessionLength == TimeSpan.Zero && Timer.RightPreviousSessionLength == TimeSpan.Zero)
                        {
                            Timer.StartTime = AddNewActivity.OccurredDate;
                        }
                    }
                }
                else if (Timer.StateEnum == TimerStateEnum.Stopped)
                {
                    _timerHasBeenStoppedOrReloaded = true;
                }
            }

            // Base timer handling always runs last, after the corrections above have been made to
            // the timer.
            TimerPropertyChanged(sender, e);
        }

        protected override void ActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ActivityPropertyChanged(sender, e);

            //Logic related to StartDate and time behavior
            if (e.PropertyName == "OccurredDate")
            {
                // Remembered so the next transition to Running can align the timer's start time
                // with the edited date.
                _activityStartTimeWasChanged = true;
            }
        }
        #endregion

        #region Properties

        public PumpingTimer Timer
        {
            get
            {
                // Built lazily. The reminder interval comes from the last saved setting, or 10
                // minutes if none is saved. After CleanUpActivityAndTimers sets the timer to null,
                // the next read builds a fresh timer here.
                if (_timer == null)
                {
                    var soundReminderAfterInMinutes = GlobalSettings.AppSettings.LastPumpingSoundReminderAfterInMinutes;
                    _timer = new PumpingTimer()
                    {
                        IsAlive = true,
                        SoundReminderAfterInMinutes = (soundReminderAfterInMinutes.GetValueOrDefault(10))
                    };
                    _timer.PropertyChanged += PumpingTimerPropertyChanged;
                }

                return _timer;
            }
            set
            {
                // Moves the handler from the old timer to the new one, so only the current timer
                // drives PumpingTimerPropertyChanged. Setting null leaves the field empty until
                // the getter rebuilds it.
                if (_timer == value) { return; }

                if (_timer != null)
                {
                    _timer.PropertyChanged -= PumpingTimerPropertyChanged;
                }

                _timer = value;

                if (_timer != null)
                {
                    _timer.IsAlive = true;
                    _timer.PropertyChanged += PumpingTimerPropertyChanged;
                }
                RaisePropertyChanged("Timer");
            }
        }

        public List<PumpingTypeEnum> PumpingTypesList
        {
            // Fixed choices in display order, created on first read.
            get { return _pumpingTypesList ?? (_pumpingTypesList = new List<PumpingTypeEnum> { PumpingTypeEnum.Left, PumpingTypeEnum.Right, PumpingTypeEnum.Both }); }
        }
        
        public InProcessPumping InProcessActivity
        {
            get
            {
                // Created on first read with a new Guid, wrapping the current AddNewActivity and
                // Timer objects themselves, so saving it captures their live state.
                return _inProcessActivity ??
                    (_inProcessActivity = new InProcessPumping() { Id = Guid.NewGuid(), Activity = AddNewActivity, Timer = Timer });
            }
            set
            {
                if (value == _inProcessActivity) { return; }
                _inProcessActivity = value;
                RaisePropertyChanged("InProcessActivity");
            }
        }

        public bool AddNewDepositIntoMilkBank
        {
            get { return _addNewDepositIntoMilkBank; }
            set
            {
                if (value == _addNewDepositIntoMilkBank) { return; }

                // With the add-on disabled, the value is not stored. Raising the change makes a
                // bound toggle read the old value back, and an upgrade offer is sent instead.
                if (!GlobalSettings.AddOnFeatures.IsMilkBankEnabled)
                {
                    Messenger.Default.Send(new DisplayUpgradeOfferForMenuItemMessage(ValidMenuItems.MilkBank, false));

                    //Resetting back to default value since this option is not available
                    RaisePropertyChanged("AddNewDepositIntoMilkBank");
                    return;
                }
                
                _addNewDepositIntoMilkBank = value;
                RaisePropertyChanged("AddNewDepositIntoMilkBank");
            }
        }

        public bool ViewEditDepositIntoMilkBank
        {
            get { return _viewEditDepositIntoMilkBank; }
            set
            {
                if (value == _viewEditDepositIntoMilkBank) { return; }

                // Same guard as the add-new flag: without the add-on, the toggle snaps back and
                // the upgrade offer is shown.
                if (!GlobalSettings.AddOnFeatures.IsMilkBankEnabled)
                {
                    Messenger.Default.Send(new DisplayUpgradeOfferForMenuItemMessage(ValidMenuItems.MilkBank, false));

                    //Resetting back to default value since this option is not available
                    RaisePropertyChanged("ViewEditDepositIntoMilkBank");
                    return;
                }

                _viewEditDepositIntoMilkBank = value;
                RaisePropertyChanged("ViewEditDepositIntoMilkBank");
            }
        }

        public InventoryItem ViewEditInventoryItem
        {
            get { return _viewEditInventoryItem; }
            set
            {
                if (value == _viewEditInventoryItem) { return; }
                _viewEditInventoryItem = value;
                RaisePropertyChanged("ViewEditInventoryItem");
            }
        }

        public string ViewEditMilkBankDepositAmountFormatted
        {
            get { return _viewEditMilkBankDepositAmountFormatted; }
            set
            {
                if (value == _viewEditMilkBankDepositAmountFormatted) { return; }
                _viewEditMilkBankDepositAmountFormatted = value;
                RaisePropertyChanged("ViewEditMilkBankDepositAmountFormatted");
            }
        }

        public RelayCommand ViewMilkBankDepositInventoryItemCommand
        {
            // A new command is built on each read of the property.
            get { return new RelayCommand(async () => { await ViewMilkBankDepositInventoryItem(); }); }
        }

        /// <summary>
        /// Needs ViewEditInventoryItem to be set. The item is re-read by id after a refresh, so the
        /// message carries the current stored state and not the copy loaded when the activity was
        /// opened.
        /// </summary>
        private async Task ViewMilkBankDepositInventoryItem()
        {
            await _milkBankStateManager.RefreshStateFromStores();
            ViewEditInventoryItem = _milkBankStateManager.GetInventoryItem(ViewEditInventoryItem.Id);
            Messenger.Default.Send(new DisplayMilkBankInventoryItemMessage(ViewEditInventoryItem));
        }
        #endregion

        #region Private Methods
        private async Task UpdateEndReminder(bool forceRemovalOfExisting = false)
        {
            // The interval is stored in minutes. For example, 10 becomes 600 seconds, and 0 means
            // no reminder.
            var soundReminderAfterSeconds = Timer.SoundReminderAfterInMinutes * 60;

            //Cancel scheduled notifications
            if ((soundReminderAfterSeconds == 0 || Timer.StateEnum == TimerStateEnum.Stopped || forceRemovalOfExisting) && await _devicePermissionService.IsSchedulingOfNotificationsEnabled(true))
            {
                await GlobalServices.DeviceNotificationService.CancelNotificationAsync(LeftPumpingReminder);
                await GlobalServices.DeviceNotificationService.CancelNotificationAsync(RightPumpingReminder);
            }

            // Only a running timer with a non-zero interval gets a new reminder.
            if (Timer.StateEnum != TimerStateEnum.Running)
            {
                return;
            }

            if (soundReminderAfterSeconds == 0)
            {
                return;
            }

            //GUARD - Schedule notification to hit on the interval. Must check for pemissions.
            if (!await _devicePermissionService.IsSchedulingOfNotificationsEnabled(true).ConfigureAwait(false))
            {
                // The one-shot listener is registered before the request is sent, so a reply that
                // arrives at once is not missed. It unregisters itself and completes the wait with
                // the user's answer; a denial ends without scheduling.
                var tcs = new TaskCompletionSource<bool>();
                Messenger.Default.Register<ShowEnablePermissionFinishedMessage>(this, async m =>
                {
                    Messenger.Default.Unregister<ShowEnablePermissionFinishedMessage>(this);
                    tcs.TrySetResult(m.IsEnabled);
                });
                Messenger.Default.Send(new ShowEnablePermissionMessage(PermissionRequestTypeEnum.ScheduleNotification, false));
                var result = await tcs.Task;
                if (!result)
                {
                    return;
                }
            }

            // Displaying notifications is checked and requested the same way, after the scheduling
            // permission has been granted.
            if (!await _devicePermissionService.IsDisplayNotificationsEnabled().ConfigureAwait(false))
            {
                var tcs = new TaskCompletionSource<bool>();
                Messenger.Default.Register<ShowEnablePermissionFinishedMessage>(this, async m =>
                {
                    Messenger.Default.Unregister<ShowEnablePermissionFinishedMessage>(this);
                    tcs.TrySetResult(m.IsEnabled);
                });
                Messenger.Default.Send(new ShowEnablePermissionMessage(PermissionRequestTypeEnum.DisplayNotification, false));
                var result = await tcs.Task;
                if (!result)
                {
                    return;
                }
            }

            // Because of ConfigureAwait(false) above, scheduling may continue off the UI thread.
            await ScheduleStopReminder(soundReminderAfterSeconds).ConfigureAwait(false);
        }

        private async Task ScheduleStopReminder(int soundReminderAfterSeconds)
        {
            // At most one reminder is scheduled. The left side is tried first, and the right side
            // only if nothing was scheduled for the left.
            var scheduled = false;

            var leftSession = Timer.LeftCurrentSessionLength;
            var rightSession = Timer.RightCurrentSessionLength;

            if (Timer.PumpingType == PumpingTypeEnum.Left || Timer.PumpingType == PumpingTypeEnum.Both)
            {
                // The reminder is due after the time remaining for that side. For example, with an
                // interval of 600 s and 120 s elapsed, 130 < 600, so it fires in 480 s. With 595 s
                // elapsed, 605 is not below 600, so the left is skipped and the right is tried if
                // Both is selected.
                if ((leftSession.TotalSeconds + 10) < soundReminderAfterSeconds) //There is a 10 second buffer to not schedule too close.
                {
                    var reminderDateTime = DateTime.Now.AddSeconds(soundReminderAfterSeconds - leftSession.TotalSeconds);
                    await GlobalServices.DeviceNotificationService.ScheduleNotificationAsync(reminderDateTime, Locale_Pumping.StopReminder_Caption, Locale_Pumping.StopReminder_Message, new DeviceNotificationData() { Key = LeftPumpingReminder });
                    scheduled = true;
                }
            }

            if (!scheduled && (Timer.PumpingType == PumpingTypeEnum.Right || Timer.PumpingType == PumpingTypeEnum.Both))
            {
                if ((rightSession.TotalSeconds + 10) < soundReminderAfterSeconds) //There is a 10 second buffer to not schedule too close.
                {
                    var reminderDateTime = DateTime.Now.AddSeconds(soundReminderAfterSeconds - rightSession.TotalSeconds);
                    await GlobalServices.DeviceNotificationService.ScheduleNotificationAsync(reminderDateTime, Locale_Pumping.StopReminder_Caption, Locale_Pumping.StopReminder_Message, new DeviceNotificationData() { Key = RightPumpingReminder });
                }
            }
        }
        #endregion

        #region Overrides

        public override Pumping CreateNewActivity()
        {
            var activity = base.CreateNewActivity();
            // New entries start with the account's unit, which PostInitTask can replace with the
            // unit of the most recent pumping.
            activity.IsMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;
            return activity;
        }
        
        public override void CancelNewActivity()
        {
            // Cancelling is refused while the timer runs; the user must stop it first.
            if (Timer.StateEnum == TimerStateEnum.Running)
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Message,
                   Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Caption);
                return;
            }
            
            // A discard prompt appears only when timed seconds or amounts exist. Base cancel and
            // cleanup then run only when the answer matches the Yes label.
            if ((Timer.LeftCurrentSessionLength + Timer.RightCurrentSessionLength).TotalSeconds != 0
                || (AddNewActivity.LeftAmount + AddNewActivity.RightAmount) != 0M)
            {
                GlobalServices.NotificationService.DisplayDestructivePrompt(Locale_Activity.Prompt_DiscardChanges_Caption, Locale_Activity.Prompt_DiscardChanges_Message,
                    Locale_Activity.Prompt_DiscardChanges_YesButtonLabel, Locale_Activity.Prompt_DiscardChanges_NoButtonLabel, response =>
                    {
                        if (response == Locale_Activity.Prompt_DiscardChanges_YesButtonLabel)
                        {
                            base.CancelNewActivity();
                            CleanUpActivityAndTimers();
                        }
                    });

                return;
            }

            // Nothing has been entered, so the activity is discarded without asking.
            base.CancelNewActivity();
            CleanUpActivityAndTimers();
        }

        public override async Task SaveNewActivityAsync()
        {
            if (Timer.StateEnum == TimerStateEnum.Running)
            {
                var response = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Caption,
                    Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Message,
                    Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel, Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_CancelButtonLabel);
                
                if (response != Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel)
                {
                    return;
                }

                // Stopping raises a StateEnum change, so the handler cancels pending reminders and
                // marks the timer as stopped before the values are copied.
                Timer.StateEnum = TimerStateEnum.Stopped;
            }

            // The cast truncates fractional seconds, for example 90.7 s becomes 90, and Math.Abs
            // stores a negative length as positive.
            AddNewActivity.LeftSessionLengthInSeconds = Math.Abs((int)Timer.LeftCurrentSessionLength.TotalSeconds);
            AddNewActivity.RightSessionLengthInSeconds = Math.Abs((int)Timer.RightCurrentSessionLength.TotalSeconds);

            // Raised before the base save; SaveInProcessActivityAsync returns early while
            // _isSavingNewActivity is set, so in-process writes are held back during the save.
            SetIsSavingNewFlag(true);
            await base.SaveNewActivityAsync().ConfigureAwait(false);
        }

        public override async Task SaveActivityCompleted(Pumping activity, Guid id, bool wasNew)
        {
            await base.SaveActivityCompleted(activity, id, wasNew);

            // Existing activities follow the view/edit deposit toggle; new ones follow the add-new
            // toggle.
            if (!wasNew) //Old activities do not get the option to add to Milk Bank
            {
                if (ViewEditDepositIntoMilkBank)
                {
                    Messenger.Default.Send(new MilkBankDepositFromNewPumpingMessage(activity));
                }
            }
            else
            {
                // The chosen interval becomes the default for the next timer created by the Timer
                // getter.
                GlobalSettings.AppSettings.LastPumpingSoundReminderAfterInMinutes = Timer.SoundReminderAfterInMinutes;

                CleanUpActivityAndTimers(); //Do not clean up for old activities because the activity state and associated timers are reused

                if (AddNewDepositIntoMilkBank)
                {
                    Messenger.Default.Send(new MilkBankDepositFromNewPumpingMessage(activity));
                }
            }
        }

        public override async Task LoadInProcessActivityAsync()
        {
            // Loaded off the UI thread for the selected family.
            var ipa = await Task.Run(() => InProcessActivityStore.LoadByFamilyId(GlobalSettings.AppSettings.SelectedFamily.FamilyId));
            if (ipa != null)
            {
                InProcessActivity = ipa;
                AddNewActivity = ipa.Activity;
                Timer = ipa.Timer;
                // A reloaded timer counts as already used, so its start time is not moved and
                // in-process saves are not skipped as untouched.
                _timerHasBeenStoppedOrReloaded = true;

                //Need to call before task is awaited so the Timer.Time is refreshed before the UI sees it
                ActiveInProcessActivityWasLoaded();
            }
            else
            {
                // Reading the property forces a fresh in-process record to be created around the
                // current activity and timer.
                var newInProcessActivity = InProcessActivity;
            }

            await base.LoadInProcessActivityAsync().ConfigureAwait(false);
        }

        public override async Task SaveInProcessActivityAsync()
        {
            // Skipped while a new activity is being saved or cancelled, so a late write cannot
            // restore an activity that is being removed.
            if (_isSavingNewActivity || _isCancellingNewActivity)
            {
                return;
            }

            //Assign new cancellation token to the saveIpa engine
            var newSource = new CancellationTokenSource();
            // The atomic swap makes this call the owner of _saveIpaCts and hands back the previous
            // pending source, if any.
            var source = Interlocked.Exchange(ref _saveIpaCts, newSource);

            //Cancel previous in process saves, if any
            if (source != null)
            {
                try
                {
                    source.Cancel();
                }
                catch (Exception ex)
                {
                    //Probably threw b/c the source has been disposed of, but we can safely move on
                    GlobalServices.Analytics.TrackKnownErrorEvent(TypeOfActivity + "-SaveInProcessActivityAsync.FirstCancel", ex);
                }
                // The previous source is disposed here; its pending task also disposes it through
                // Clear_saveIpaCtsIfNeeded when it exits.
                source.Dispose();
            }

            //Enqueue save, but should delay a small amount in case more cancels are on the way so it can be saved faster

            var token = newSource.Token;

            // Captured before the delay, so the record that is written is the one current when the
            // request was made.
            var ipa = InProcessActivity;
            await Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(500).ConfigureAwait(false);
                    // After the debounce, the write is dropped if a newer save cancelled this one,
                    // a save or cancel began, or the screen is still untouched and was never saved
                    // or reloaded.
                    if (token.IsCancellationRequested || _isSavingNewActivity || _isCancellingNewActivity || (IsNewActivity() && !_wasInProcessSaved && !_timerHasBeenStoppedOrReloaded))
                    {
                        Clear_saveIpaCtsIfNeeded(newSource, TypeOfActivity + "-SaveInProcessActivityAsync.CompareExchange-1");
                        return; 
                    }
                    
                    // Set before writing, so later untouched-looking states keep being saved.
                    _wasInProcessSaved = true;
                    InProcessActivityStore.Save(ipa);
                    await base.SaveInProcessActivityAsync().ConfigureAwait(false);
                    
                    Clear_saveIpaCtsIfNeeded(newSource, TypeOfActivity + "-SaveInProcessActivityAsync.CompareExchange-3");
                }
                catch (Exception ex)
                {
                    // Failures are logged and the token is released; no exception leaves this
                    // method.
                    Clear_saveIpaCtsIfNeeded(newSource, TypeOfActivity + "-SaveInProcessActivityAsync.CompareExchange-4");
                    GlobalServices.Analytics.TrackKnownErrorEvent(TypeOfActivity + "-SaveInProcessActivityAsync", ex);
                }

            }).ConfigureAwait(false);
        }

        private void Clear_saveIpaCtsIfNeeded(CancellationTokenSource sourceToClear, string callingSource)
        {
            // The field is cleared only if it still holds this source, so a newer save's source is
            // not lost. CompareExchange repeats the check atomically in case another save swapped
            // it in the meantime.
            if (_saveIpaCts == sourceToClear)
            {
                try
                {
                    Interlocked.CompareExchange(ref _saveIpaCts, null, sourceToClear);
                }
                catch (NullReferenceException ex)
                {
                    //Shouldn't happen given the guard above, but in case it does we won't crash over it
                    GlobalServices.Analytics.TrackKnownErrorEvent(callingSource + "-1", ex);
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackKnownErrorEvent(callingSource + "-2", ex);
                }
            }
            // The caller's source is disposed in every case, whether or not the field still
            // pointed to it.
            sourceToClear.Dispose();
        }

        /// <summary>
        /// Check to see if this is only a new activity with no user settings changed. This is to avoid an in process save for no reason for a new screen.
        /// This should only be checked when the task delay is complete but before the save operation begins.
        /// </summary>
        private bool IsNewActivity()
        {
            // All four conditions must hold. Any amount, any recorded seconds, a non-blank comment
            // or a timer state other than New makes the activity count as touched.
            return Timer.StateEnum == TimerStateEnum.New && AddNewActivity.TotalAmount == 0M && AddNewActivity.TotalSessionLengthInSeconds == 0 && string.IsNullOrWhiteSpace(AddNewActivity.Comment);
        }

        public override async Task DeleteInProcessActivityAsync()
        {
            if (_inProcessActivity != null)
            {
                // The stored record is deleted off the UI thread, and only if one was created.
                await Task.Run(() => InProcessActivityStore.Delete(_inProcessActivity)).ConfigureAwait(false);
            }

            await base.DeleteInProcessActivityAsync().ConfigureAwait(false);

            // The field is cleared on the dispatcher, so the next read builds a new record with a
            // new Guid.
            await GlobalServices.DispatcherService.BeginInvoke(() =>
            {
                InProcessActivity = null;
            }).ConfigureAwait(false);
        }

        private void CleanUpActivityAndTimers()
        {
            // Clearing the activity and the timer makes the next reads of both properties build
            // fresh instances.
            AddNewActivity = null;

            //Release timer event
            Timer.PropertyChanged -= PumpingTimerPropertyChanged;
            Timer = null;
        }

        public override void RegisterTipMessage()
        {
            // Registers the intro tip under its fixed key with the pumping menu title and text.
            RegisterTipMessage(IntroTip, Locale_MenuItems.DailyActivity_Pumping, Locale_TipMessages.DailyActivity_Pumping);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removes the self-subscription made in the constructor.
            PropertyChanged -= PumpingViewModel_PropertyChanged;
        }
        #endregion
    }
}
