/*
 * Base view model for recording, viewing and editing one activity type T. It lazily creates a
 * pending new activity and checks its add-on access and occurred date, with prompts, before saving
 * it through the activity store. It also edits, deletes and exports existing records, and keeps a
 * date-sorted history list in which each item knows the gap to the activity before it. A new save
 * runs SaveNewActivityCommand, then SaveNewActivityAsync, then SaveNewActivityPostValidation, then
 * SaveActivity, then SaveActivityCompleted. The shared _isSavingNewActivity flag mutes
 * AddNewActivity notifications, in-process syncs and property-change saves while a save runs.
 * Timer and activity change handlers keep the new activity's OccurredDate and the timer's start
 * time aligned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Controls;
using FenraVel.Models.Controls.Enums;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Resx;
using FenraVel.Resx.Shared.Activity;
using FenraVel.Resx.TipMessages;
using FenraVel.ViewModels.Base.Interfaces;
using FenraVel.ViewModels.Messages;
using FenraVel.ViewModels.Reporting;
using ResxShared = FenraVel.Resx.Shared;

namespace FenraVel.ViewModels.Base
{
    /// <summary>
    /// The new() constraint lets CreateNewActivity build an instance of T directly, and the
    /// IActivity constraint gives access to Id, OccurredDate, CreatedDate and IsBeingEdited.
    /// </summary>
    public abstract class ActivityViewModel<T> : BrimebexViewModelBase, IActivityViewModel where T : IActivity, new()
    {
        // 7 days has been selected as it is the currently the max duration displayed on some of the report chart pages
        public int NumberOfDaysToLoad = 7;
        /// <summary>
        /// The field initializer runs when the instance is constructed, so the default is the
        /// moment this view model was created, not the moment a load happens.
        /// </summary>
        public DateTime LoadFromDateTime = DateTime.Now;

        /// <summary>
        /// SaveNewActivityAsync asks for confirmation when the new activity is at least this many
        /// hours old. With 6, an activity dated 6h00m ago prompts and one dated 5h59m ago does not.
        /// It is protected, so derived types can change it.
        /// </summary>
        protected int PromptForPastTimeHourThreshold = 6;

        /// <summary>
        /// Written only through SetIsSavingNewFlag. While true, the AddNewActivity setter stays
        /// silent, the in-process save and delete skip their background sync, and
        /// ActivityPropertyChanged ignores changes.
        /// </summary>
        protected bool _isSavingNewActivity;

        /// <summary>
        /// Set by CancelNewActivity. Nothing in this class sets it back, so once a cancel starts,
        /// later AddNewActivity assignments also skip notifying, flagging and attaching.
        /// </summary>
        protected bool _isCancellingNewActivity;

        /// <summary>
        /// Backing field for SaveTempData. It starts true. It is cleared when a new activity is
        /// being saved, cancelled or its in-process copy is deleted. It is set back when a save
        /// fails or LoadInProcessActivityAsync runs.
        /// </summary>
        private bool _saveTempData = true;

        /// <summary>
        /// Every read and write of activities goes through this store. Most calls here are wrapped
        /// in Task.Run so store work stays off the calling thread.
        /// </summary>
        internal readonly IActivityStore<T> _activityStore;

        /// <summary>
        /// The pending new activity. It stays null until the AddNewActivity getter first runs, or
        /// after something assigns null or default.
        /// </summary>
        private T _addNewActivity;
        /// <summary>
        /// Guards only the lazy creation in the AddNewActivity getter, so that two threads making
        /// the first read both get the same instance.
        /// </summary>
        private readonly object _addNewActivityLock = new object();
        /// <summary>
        /// The activity opened for viewing or editing. Save, delete, history removal and history
        /// reload all look it up by this field's Id.
        /// </summary>
        private T _viewEditActivity;
        /// <summary>
        /// Set once by InitComplete. It decides whether a freshly created or assigned new activity
        /// gets its handlers attached at once.
        /// </summary>
        private bool _isInitComplete;

        /// <summary>
        /// These three commands are created on first read and reused, so bindings see the same
        /// instance. The delete and export commands below are built anew on every read.
        /// </summary>
        private RelayCommand _saveNewActivityCommand;
        private RelayCommand _cancelNewActivityCommand;
        private RelayCommand _saveExistingActivityCommand;

        /// <summary>
        /// Stays null until History is first read; that read creates the collection and starts the
        /// first load.
        /// </summary>
        private RangeObservableCollection<ActivityHistoryItem> _history;
        private bool _isBusyHistory;
        /// <summary>
        /// Set by ActivityPropertyChanged when OccurredDate changes and never cleared in this
        /// class. TimerPropertyChanged uses it to decide whether the timer or the activity date
        /// wins.
        /// </summary>
        private bool _newActivityStartTimeWasChanged;
        /// <summary>
        /// Once true, a timer switching to Running no longer rewrites the start time or occurred
        /// date, and the permission view refresh after a state change is skipped.
        /// </summary>
        protected bool TimerHasBeenStoppedOrReloaded = false;

        // use this to store which properties should be synced (after the desired property has been given some time to load)
        protected IList<string> PropertiesToSyncToCloud;

        /// <summary>
        /// Backing field for DisplayInProcessActivityPermissionDisabledView.
        /// RefreshDisplayInProcessActivityPermissionDisabledView writes it on the dispatcher.
        /// </summary>
        private bool _displayInProcessActivityPermissionDisabledView;

        /// <summary>
        /// Calls the virtual RegisterTipMessage from the constructor. An override therefore runs
        /// before the derived constructor body, and must not rely on fields that body sets.
        /// </summary>
        public ActivityViewModel(INavigationService navigationService, IActivityStore<T> activityStore, string iconPath)
            : base(navigationService)
        {
            _activityStore = activityStore;
            IconPath = iconPath;

            RegisterTipMessage();
        }

        /// <summary>
        /// Passed to every tip message DisplayTipMessage shows.
        /// </summary>
        public string IconPath { get; set; }

        /// <summary>
        /// Returns the closed generic argument, so callers holding only IActivityViewModel can tell
        /// which activity kind this instance handles.
        /// </summary>
        public Type TypeOfActivity
        {
            // DO NOT CHANGE THIS
            get { return typeof (T); }
        }

        // lazy loaded, could be a new instance or one that is pending a save/edit 
        public T AddNewActivity
        {
            // Any caller may trigger creation here, including DisplayUpgradeOfferPrompt,
            // InitComplete and the timer handler. Reading the property is therefore never
            // null-safe to skip.
            get
            {
                // A fresh activity only gets handlers once InitComplete has run. Before that,
                // InitComplete attaches them, so handlers are never attached twice. The page's
                // binding (main thread) and the start-up (off it) may both make the first read:
                // one instance is made under the lock.
                lock (_addNewActivityLock)
                {
                    if (_addNewActivity == null)
                    {
                        _addNewActivity = CreateNewActivity();
                        // Every instance handed out as the pending activity is flagged as being
                        // edited. The setter clears the flag on the instance it replaces.
                        _addNewActivity.IsBeingEdited = true;

                        if (_isInitComplete)
                        {
                            AttachAddNewActivityEventHandlers(_addNewActivity);
                        }
                    }
                }

                return _addNewActivity;
            }

            // The old instance is always detached and unflagged, even during a save or cancel. The
            // new one is announced, flagged and attached only when neither is in progress. A value
            // assigned during a save is then returned later without that setup, because the getter
            // only prepares null values. For example, DeleteActivity assigns default(T): the old
            // item is detached, null is stored, and the next read creates a fresh activity.
            protected set
            {
                if (_addNewActivity != null)
                {
                    DetachAddNewActivityEventHandlers(_addNewActivity);
                    _addNewActivity.IsBeingEdited = false;
                }

                _addNewActivity = value;

                if (!_isSavingNewActivity && !_isCancellingNewActivity)
                {
                    RaisePropertyChanged("AddNewActivity");

                    if (_addNewActivity != null)
                    {
                        _addNewActivity.IsBeingEdited = true;

                        if (_isInitComplete)
                        {
                            AttachAddNewActivityEventHandlers(_addNewActivity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empty here. Override to subscribe to the pending activity; the setter calls the detach
        /// hook before replacing an instance.
        /// </summary>
        protected virtual void AttachAddNewActivityEventHandlers(T activity)
        {
        }

        /// <summary>
        /// Empty here. Override to undo what the attach hook did. It is called by the setter on the
        /// outgoing instance.
        /// </summary>
        protected virtual void DetachAddNewActivityEventHandlers(T activity)
        {
        }

        /// <summary>
        /// Builds T through its parameterless constructor. It stamps the current local time and the
        /// signed-in user's Id. Virtual, so a derived type can preset more fields.
        /// </summary>
        public virtual T CreateNewActivity()
        {
            var newActivity = new T
                              {
                                  OccurredDate = DateTime.Now,
                                  CreatedBy = GlobalSettings.AppSettings.UserAccount.UserId
                              };

            return newActivity;
        }

        /// <summary>
        /// The setter raises its change notification on every assignment, even when the same
        /// instance is set again.
        /// </summary>
        public T ViewEditActivity
        {
            get { return _viewEditActivity; }

            set
            {
                _viewEditActivity = value;
                RaisePropertyChanged("ViewEditActivity");
            }
        }

        /// <summary>
        /// Together with IsBabyCare, this gates SaveNewActivityAsync and DisplayTipMessage. When
        /// the matching add-on is disabled, both return before doing any work.
        /// </summary>
        public bool IsHealth { get; protected set; }
        public bool IsBabyCare { get; protected set; }
        public bool DisplayHistoryOnLoad { get; set; }

        /// <summary>
        /// Idempotent. Reading AddNewActivity here may create the instance, but the getter does not
        /// attach handlers because the flag is still false. The explicit attach below is then the
        /// only one. Setting the flag first would let the getter attach, then this line attach a
        /// second time.
        /// </summary>
        public void InitComplete()
        {
            if (_isInitComplete)
            {
                return;
            }

            AttachAddNewActivityEventHandlers(AddNewActivity);
            _isInitComplete = true;
        }

        // assumes validation has already been performed
        private async Task SaveActivity(T activity, bool wasNew)
        {
            // Failures are logged twice, as a known-error event and as an error with type,
            // new/edit and Id context. They are then rethrown so each caller decides how to react.
            try
            {
                // ensure creation date isn't set using the last modified value (e.g. when editing a record), unless explicitly set by the caller
                if (activity.CreatedDate.Date == DateTime.MinValue.Date || wasNew)
                {
                    // A new save always gets a fresh creation time. An edit keeps its creation
                    // time unless its date part equals DateTime.MinValue's, meaning it was never
                    // set. For example, editing a record created yesterday keeps yesterday.
                    activity.CreatedDate = DateTime.Now;
                }

                GlobalServices.Analytics.TrackEvent("Activity", "StartingToSaveActivity", new Dictionary<string, string> { { "Type", activity.GetType().Name }, { "IsNew", wasNew.ToString() }, { "Id", activity.Id.ToString("D") } });

                // The store save runs on the thread pool. The Id it returns is passed on to
                // SaveActivityCompleted together with the new/edit flag.
                var id = await Task.Run(() => _activityStore.SaveActivity(activity));
                await SaveActivityCompleted(activity, id, wasNew).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                GlobalServices.Analytics.TrackKnownErrorEvent("SaveActivity", ex);
                GlobalServices.Analytics.TrackError(ex, new Dictionary<string, string> { { "Action", "SaveActivity" }, { "Type", activity.GetType().Name }, { "IsNew", wasNew.ToString() }, { "Id", activity.Id.ToString("D") } });
                throw;
            }
        }

        /// <summary>
        /// RemoveActivityFromHistory finds the item by _viewEditActivity's Id, not by this
        /// parameter. That matches because the only caller passes _viewEditActivity.
        /// </summary>
        private async Task DeleteActivity(T activity)
        {
            await Task.Run(() => _activityStore.DeleteActivityById(activity.Id));

            if (_history != null)
            {
                RemoveActivityFromHistory();
            }

            // Goes through the setter, so the pending new activity is detached and a fresh one is
            // created on the next read.
            AddNewActivity = default(T);

            // Started without awaiting, so DeleteActivity finishes before the sync does.
            ViewModelLocator.SyncActivities(false, false, false);
        }

        /// <summary>
        /// Checks run in order: add-on access, a future date prompt, then a long-past date prompt.
        /// Only after all three pass does SaveNewActivityPostValidation run. For example, at 14:00
        /// an activity dated 07:30 is 6.5 hours old, which meets the default threshold of 6, so the
        /// past prompt appears.
        /// </summary>
        public virtual async Task SaveNewActivityAsync()
        {
            // && binds tighter than ||, so this reads as: a health activity without the health
            // add-on, or a baby care activity without the baby care add-on.
            if (IsHealth && !GlobalSettings.AddOnFeatures.IsHealthEnabled ||
                IsBabyCare && !GlobalSettings.AddOnFeatures.IsBabyCareEnabled)
            {
                // Returns without touching the saving flag, so nothing needs undoing.
                DisplayUpgradeOfferPrompt(false);
                return;
            }

            // Captured once so the future check and the elapsed-time check compare against the
            // same instant.
            var now = DateTime.Now;

            if (AddNewActivity.OccurredDate > now)
            {
                var result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_Activity.Prompt_SaveActivityInFuture_Caption, Locale_Activity.Prompt_SaveActivityInFuture_Message, new[] { Locale_Activity.Prompt_SaveActivityInFuture_ContinueButtonLabel, ResxShared.Locale_Shared.AppBar_Cancel });

                // The answer is compared to the localized button text. Any other response,
                // including dismissing the prompt, cancels the save.
                if (result != Locale_Activity.Prompt_SaveActivityInFuture_ContinueButtonLabel)
                {
                    CancelledSaveNewActivity();
                    return;
                }
            }

            // For a future date the user has accepted, this span is negative, so the past-date
            // prompt below never fires for it.
            var timeSpan = now - AddNewActivity.OccurredDate;

            if (timeSpan.TotalHours >= PromptForPastTimeHourThreshold)
            {
                var localeDateTimeService = GlobalServices.LocaleDateTimeService;

                // The message shows the occurred date and time in device formats, plus the elapsed
                // span as long formatted text.
                var result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_Activity.Prompt_SaveActivityInPast_Caption, string.Format(Locale_Activity.Prompt_SaveActivityInPast_Message, localeDateTimeService.ConvertToDeviceShortDateFormat(AddNewActivity.OccurredDate) + " " + localeDateTimeService.ConvertToDeviceTimeFormat(AddNewActivity.OccurredDate), timeSpan.TimeSpanToLongFormattedString()), new[] { Locale_Activity.Prompt_SaveActivityInPast_YesSaveButtonLabel, Locale_Activity.Prompt_SaveActivityInPast_NoCancelButtonLabel });

                if (result != Locale_Activity.Prompt_SaveActivityInPast_YesSaveButtonLabel)
                {
                    CancelledSaveNewActivity();
                    return;
                }
            }

            await SaveNewActivityPostValidation().ConfigureAwait(false);
        }

        /// <summary>
        /// Reading AddNewActivity may create the pending instance lazily, so the message always
        /// carries a non-null activity.
        /// </summary>
        public void DisplayUpgradeOfferPrompt(bool hideCloseButton)
        {
            var messengerInstance = Messenger.Default;
            // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
            messengerInstance.Send(new DisplayUpgradeOfferForActivityMessage(AddNewActivity, hideCloseButton));
        }

        private void CancelledSaveNewActivity()
        {
            SetIsSavingNewFlag(false);
        }

        private async Task SaveNewActivityPostValidation()
        {
            // at time of going live, there was an issue with null ref
            if (_addNewActivity == null)
            {
                return;
            }

            // Cleared after the background work is awaited. Errors are caught inside that work, so
            // a failed save reaches this line too.
            IsBusy = true;

            // don't raise any property changed for AddNewActivity
            SetIsSavingNewFlag(true);
            // Turned off so the in-process copy is not stored again while the record is being
            // saved. The catch block below turns it back on.
            SaveTempData = false;

            await Task.Run(async () =>
                           {
                               try
                               {
                                   // The in-process copy is removed first. Because the saving flag
                                   // is already set, the base version here only clears
                                   // SaveTempData and skips its background sync. On success the
                                   // saving flag stays set for this instance.
                                   await DeleteInProcessActivityAsync().ConfigureAwait(false);
                                   await SaveActivity(_addNewActivity, true).ConfigureAwait(false);
                               }
                               catch (Exception ex)
                               {
                                   GlobalServices.Analytics.TrackError(ex, new Dictionary<string, string> { { "Action", "SaveActivity" }, { "Type", _addNewActivity.GetType().Name }, { "IsNew", "True" } });

                                   // revert these back
                                   _addNewActivity.Id = Guid.Empty;
                                   // The flag is cleared first, so the SaveInProcessActivityAsync
                                   // call below is not muted.
                                   SetIsSavingNewFlag(false);
                                   SaveTempData = true;

                                   // The unsaved entry is stored again as in-process data. A
                                   // failure here is only logged, so the error prompt below still
                                   // appears.
                                   try
                                   {
                                       await SaveInProcessActivityAsync().ConfigureAwait(false);
                                   }
                                   catch (Exception ex2)
                                   {
                                       GlobalServices.Analytics.TrackKnownErrorEvent("SaveNewActivityPostValidation-" + typeof(T).Name, ex2);
                                   }

                                   // The localized caption and message go to the user, and the
                                   // extra reason string carries the exception text.
                                   await ErrorNotificationService.DisplayErrorMessageWithPromptAsync(Locale_Main.GenericErrorOccurred_NotificationCaption, Locale_Activity.NotificationMessage_ErrorOccurredWhileSaving, "Error Saving Activity. Reason: " + ex.Message).ConfigureAwait(false);
                               }
                           });

            IsBusy = false;
        }

        /// <summary>
        /// The only writer of _isSavingNewActivity. Every flag transition goes through here.
        /// </summary>
        protected void SetIsSavingNewFlag(bool isSaveNewFlag)
        {
            _isSavingNewActivity = isSaveNewFlag;
        }

        public RelayCommand SaveNewActivityCommand
        {
            // The returned task is discarded, so the command returns as soon as
            // SaveNewActivityAsync reaches its first await.
            get { return _saveNewActivityCommand ?? (_saveNewActivityCommand = new RelayCommand(delegate { SaveNewActivityAsync(); })); }
        }

        /// <summary>
        /// A plain property with no change notification. Binding to it does not update when it
        /// flips.
        /// </summary>
        public bool SaveTempData
        {
            get { return _saveTempData; }

            set { _saveTempData = value; }
        }

        /// <summary>
        /// Clears temp data, starts the in-process delete without awaiting it, and navigates back
        /// straight away. The cancelling flag set first keeps the AddNewActivity setter silent from
        /// now on.
        /// </summary>
        public virtual void CancelNewActivity()
        {
            _isCancellingNewActivity = true;

            SaveTempData = false;

            DeleteInProcessActivityAsync();
            _navigationService.GoBack();
        }

        /// <summary>
        /// Adapter with an event-handler signature, so an app bar button can start the same cancel
        /// path.
        /// </summary>
        public virtual void AppBarCancelNewEventHandler(object sender, EventArgs e)
        {
            CancelNewActivity();
        }

        public RelayCommand CancelNewActivityCommand
        {
            get { return _cancelNewActivityCommand ?? (_cancelNewActivityCommand = new RelayCommand(CancelNewActivity)); }
        }

        public RelayCommand SaveExistingActivityCommand
        {
            get { return _saveExistingActivityCommand ?? (_saveExistingActivityCommand = new RelayCommand(SaveExistingActivity)); }
        }

        /// <summary>
        /// Declared async void to fit RelayCommand's Action. The close message is sent only after
        /// SaveActivity finishes without throwing.
        /// </summary>
        private async void SaveExistingActivity()
        {
            await SaveActivity(_viewEditActivity, false);

            var messengerInstance = Messenger.Default;
            // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
            messengerInstance.Send("CloseViewEditActivity");
        }

        public RelayCommand DeleteExistingActivityCommand
        {
            get { return new RelayCommand(DeleteExistingActivity); }
        }

        /// <summary>
        /// Deletion runs only when the destructive prompt returns the delete button's text. The
        /// close message follows the awaited delete.
        /// </summary>
        private void DeleteExistingActivity()
        {
            GlobalServices.NotificationService.DisplayDestructivePrompt(Locale_Activity.Notification_ConfirmDelete_Caption, Locale_Activity.Notification_ConfirmDelete, Locale_Activity.Notification_Delete_ButtonLabel, Locale_Activity.Notification_CancelDelete_ButtonLabel, async response =>
                                                                                                                                                                                                                                                               {
                                                                                                                                                                                                                                                                   if (response == Locale_Activity.Notification_Delete_ButtonLabel)
                                                                                                                                                                                                                                                                   {
                                                                                                                                                                                                                                                                       await DeleteActivity(_viewEditActivity);

                                                                                                                                                                                                                                                                       var messengerInstance = Messenger.Default;
                                                                                                                                                                                                                                                                       // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
                                                                                                                                                                                                                                                                       messengerInstance.Send("CloseViewEditActivity");
                                                                                                                                                                                                                                                                   }
                                                                                                                                                                                                                                                               });
        }

        public RelayCommand ExportActivityCommand
        {
            get { return new RelayCommand(ExportActivity); }
        }

        /// <summary>
        /// Without the export add-on, an upgrade message is sent and nothing else happens.
        /// Otherwise an export view model sharing this store is built and handed over through the
        /// messenger for the receiver to present.
        /// </summary>
        private void ExportActivity()
        {
            if (!GlobalSettings.AddOnFeatures.IsExportEnabled)
            {
                var messengerInstance = Messenger.Default;
                // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
                messengerInstance.Send(new DisplayUpgradeForExportPageMessage());

                return;
            }

            var exportActivitySelectTimespanViewModel = new ExportActivityViewModel<T>(_navigationService, _activityStore, GlobalServices.CommunicationService);

            var messengerInstanceEdit = Messenger.Default;
            // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
            messengerInstanceEdit.Send(new ExportActivityDataMessage(exportActivitySelectTimespanViewModel));
        }

        /// <summary>
        /// A new activity navigates away. An edited one re-sorts History, because its date may have
        /// moved. If _history is still null, reading History here creates it and starts a load, and
        /// the sort then works on the empty collection. A toast follows either way. Outside the
        /// demo version, analytics, retention, reminders and sync run in the background.
        /// </summary>
        public virtual async Task SaveActivityCompleted(T activity, Guid id, bool wasNew)
        {
            if (wasNew)
            {
                await NavigateToOnSave();
            }
            else
            {
                // update the sorting of the history list if they have changed dates for an existing activity
                var updatedHistoryList = SortHistoryListAndUpdatePreviousActivityTimeSpan(History);
                History.ClearWithAddRange(updatedHistoryList);
            }

            GlobalServices.DeviceNotificationService.DisplayToast(Locale_Activity.ActivitySaved_ToastMessage);

            // don't run this code if in demo mode - GA call will cause an error as they are not enabled in demo mode
            if (GlobalSettings.IsDemoVersion)
            {
                return;
            }

            // dev note - don't do this before as after the save/navigate, the viewmodel that initiated the save may be destroyed
            // not going to wait for the completion - let it do it's thing in the background
            Task.Run(async () =>
                     {
                         var appSettings = GlobalSettings.AppSettings;

                         if (wasNew)
                         {
                             // The count is incremented before the check below reads
                             // ActivitiesRecordedCount.
                             appSettings.IncreaseActivitiesRecordedCountByOne();

                             if (appSettings.MarketingAnalytics.ActivitiesRecordedCount == 0)
                             {
                                 GlobalServices.Analytics.TrackEvent("Activity", "FirstActivityRecorded", new Dictionary<string, string>
                                                                                                          {
                                                                                                              { "Type", activity.GetType().Name }
                                                                                                          });
                             }

                             // Awaited before the NewActivityRecorded event, so the marketing step
                             // finishes first.
                             await GlobalServices.MarketingNotificationService.ProcessNewActivitySaved(activity);

                             GlobalServices.Analytics.TrackEvent("Activity", "NewActivityRecorded", new Dictionary<string, string>
                                                                                                    {
                                                                                                        { "Type", activity.GetType().Name },
                                                                                                        { "Id", activity.Id.ToString("D") }
                                                                                                    });

                             #region Retention

                             var marketingAnalytics = appSettings.MarketingAnalytics;

                             DateTime now = DateTime.Now;

                             // record the retention days only for users who activated the app less than 14 days ago and signed up less than 80 days ago

                             if (marketingAnalytics.ActivatedOn != null && (now - marketingAnalytics.ActivatedOn.Value).Days < 14 && (now - appSettings.UserAccount.CreatedOn).Days < 80)
                             {
                                 // Whole days since activation, truncated. For example, activation
                                 // 3.7 days ago gives 3.
                                 var daysFromRecordedActivityToAppActivation = (int) (now - marketingAnalytics.ActivatedOn.GetValueOrDefault()).TotalDays;

                                 bool wasDailyUsageRecorded = false;

                                 var ownerOfFamily = appSettings.OwnerOfFamily;

                                 // Counts as owner when OwnerOfFamily has at least one non-null
                                 // child that is not inactive. Null owners or children count as
                                 // member.
                                 bool isOwnerOfFamily = ownerOfFamily?.Children?.FirstOrDefault(c => c != null && !c.IsInactive) != null;

                                 // Every day index from 0 through the current one that is missing
                                 // from DaysOfUsage is added, each with its own event. With
                                 // DaysOfUsage {0,1} and the value 3, days 2 and 3 are added and
                                 // two events fire. Only day 3 has OnActualDayOfUsage set to True.
                                 for (int i = 0; i <= daysFromRecordedActivityToAppActivation; i++)
                                 {
                                     if (!marketingAnalytics.DaysOfUsage.Contains(i))
                                     {
                                         marketingAnalytics.DaysOfUsage.Add(i);
                                         wasDailyUsageRecorded = true;

                                         GlobalServices.Analytics.TrackEvent("Retention", $"D_{i}_{(isOwnerOfFamily ? "owner" : "member")}", new Dictionary<string, string>
                                                                                                                                           {
                                                                                                                                               {"OnActualDayOfUsage", i == daysFromRecordedActivityToAppActivation ? "True" : "False"},
                                                                                                                                               {"ActivityCount", marketingAnalytics.ActivitiesRecordedCount.ToString()}
                                                                                                                                           });
                                     }
                                 }

                                 // Saved only when at least one day index was added, so repeat
                                 // saves on an already recorded day write nothing.
                                 if (wasDailyUsageRecorded)
                                 {
                                     await appSettings.SaveMarketingAnalytics();
                                 }
                             }

                             #endregion
                         }
                         else
                         {
                             GlobalServices.Analytics.TrackEvent("Activity", "ExistingActivityUpdated", new Dictionary<string, string>
                                                                                                        {
                                                                                                            { "Type", activity.GetType().Name },
                                                                                                            { "Id", activity.Id.ToString("D") }
                                                                                                        });
                         }

                         // Runs after both branches. Reminders are refreshed, then the full
                         // activity sync and the in-process sync run in sequence.
                         await GlobalServices.ReminderEngine.RefreshReminderNotificationsAsync().ConfigureAwait(false);

                         await ViewModelLocator.SyncActivities(false, false, false).ConfigureAwait(false);
                         await ViewModelLocator.SyncInProcessActivities(false).ConfigureAwait(false);
                     });
        }

        /// <summary>
        /// AddNewActivity is still the instance just saved, because nothing reassigns it on
        /// success. The message carries that record to receivers before the main page opens.
        /// Virtual, so a derived type can go elsewhere.
        /// </summary>
        protected virtual async Task NavigateToOnSave()
        {
            var messengerInstance = Messenger.Default;
            // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
            messengerInstance.Send(new NewActivityAddedMessage(AddNewActivity));

            await _navigationService.NavigateToAsync(GlobalConstants.Pages.MainPage).ConfigureAwait(false);
        }

        public RangeObservableCollection<ActivityHistoryItem> History
        {
            get
            {
                // The first read creates an empty collection and starts the asynchronous load.
                // Callers get the empty list right away, and it fills later.
                if (_history == null)
                {
                    _history = new RangeObservableCollection<ActivityHistoryItem>();

                    LoadNextBatchOfHistory();
                }

                return _history;
            }

            set
            {
                // A reference check skips notification when the same collection is assigned again.
                if (_history == value)
                {
                    return;
                }
                _history = value;
                RaisePropertyChanged("History");
            }
        }

        public bool IsBusyHistory
        {
            get { return _isBusyHistory; }

            set
            {
                if (value == _isBusyHistory)
                {
                    return;
                }
                _isBusyHistory = value;
                RaisePropertyChanged("IsBusyHistory");
            }
        }

        /// <summary>
        /// Each call streams every activity from LoadAllActivities on the default scheduler and
        /// collects the non-null ones. When the stream completes, it replaces the whole History
        /// contents with the sorted result. Stream errors are shown to the user as a message.
        /// </summary>
        public void LoadNextBatchOfHistory()
        {
            IsBusyHistory = true;

            // for first load
            RaisePropertyChangedForNoItemsFoundMessage();

            var newList = new List<IActivity>();

            _activityStore.LoadAllActivities().SubscribeOn(Scheduler.Default).Subscribe(Observer.Create<T>(activity =>
                                                                                                           {
                                                                                                               if (activity != null)
                                                                                                               {
                                                                                                                   newList.Add(activity);
                                                                                                               }
                                                                                                           },
                                                                                                           ex => GlobalServices.NotificationService.DisplayMessage(Locale_Activity.Notification_LoadHistory_Failed + Environment.NewLine + ResxShared.Locale_Shared.Notification_Error_Reason + ex.Message, Locale_Activity.Notification_LoadHistory_Failed_Caption),
                                                                                                           async () =>
                                                                                                           {
                                                                                                               // Calc settings are fetched once the stream
                                                                                                               // completes, and each ActivityHistoryItem is built
                                                                                                               // with them.
                                                                                                               FamilyReportCalcSettings calcSettings = await GlobalSettings.FamilySettingsStore.GetCalcSettingsForCurrentFamily().ConfigureAwait(false);

                                                                                                               List<ActivityHistoryItem> ordered = SortHistoryListAndUpdatePreviousActivityTimeSpan(newList.Select(a => new ActivityHistoryItem(a, calcSettings)));

                                                                                                               // The completion can run on a pool thread, so
                                                                                                               // collection and property updates go through the
                                                                                                               // dispatcher. Busy is cleared before the list is
                                                                                                               // filled, and the empty-list flag is recomputed
                                                                                                               // after.
                                                                                                               GlobalServices.DispatcherService.BeginInvoke(() =>
                                                                                                                                                            {
                                                                                                                                                                IsBusyHistory = false;

                                                                                                                                                                History.ClearWithAddRange(ordered);

                                                                                                                                                                RaisePropertyChangedForNoItemsFoundMessage();
                                                                                                                                                            });
                                                                                                           }));
        }

        /// <summary>
        /// Sorts newest first, then walks from the oldest item to the newest. Each item gets the
        /// gap to the next older item, and the oldest is reset. For 10:00, 08:00 and 05:00: 05:00
        /// is reset, 08:00 gets its gap to 05:00, and 10:00 gets its gap to 08:00. The items are
        /// changed in place, and the new ordered list is returned.
        /// </summary>
        private List<ActivityHistoryItem> SortHistoryListAndUpdatePreviousActivityTimeSpan(IEnumerable<ActivityHistoryItem> historyList)
        {
            var ordered = historyList.OrderByDescending(i => i.Activity.OccurredDate).ToList();

            ActivityHistoryItem previousActivity = null;

            for (int x = ordered.Count - 1; x >= 0; x--)
            {
                var item = ordered[x];

                if (previousActivity != null)
                {
                    item.UpdateTimeSpanForPreviousActivity(previousActivity.Activity);
                }
                else
                {
                    item.ResetTimeSpanForPreviousActivity();
                }

                previousActivity = item;
            }

            return ordered;
        }

        /// <summary>
        /// Accepts only instances of T and flags them as being edited. Any other type returns false
        /// and leaves the current activity unchanged.
        /// </summary>
        public bool SetViewEditActivity(IActivity activity)
        {
            if (activity is T)
            {
                ViewEditActivity = (T) activity;
                activity.IsBeingEdited = true;

                return true;
            }

            return false;
        }

        public IActivity GetViewEditActivity()
        {
            return ViewEditActivity;
        }

        /// <summary>
        /// Removes the stale item, reloads the saved copy by _viewEditActivity's Id, and puts it
        /// back in newest-first position. Neighbour gaps are fixed as it goes. Nothing happens when
        /// History was never loaded or the reload returns null.
        /// </summary>
        public async Task RemoveAndReloadActivityInHistory()
        {
            // DO NOT PUT THIS INSIDE THE HISTORY NULL CHECK
            // LOAD IT HERE AS THIS METHOD GETS CALLED AND THEN THE ACTIVITY IS SAVED
            FamilyReportCalcSettings calcSettings = await GlobalSettings.FamilySettingsStore.GetCalcSettingsForCurrentFamily();

            if (_history == null)
            {
                return;
            }

            RemoveActivityFromHistory();

            // get activity - will have the new occurred date
            var savedAddNewActivity = await Task.Run(() => _activityStore.LoadActivity(_viewEditActivity.Id));

            if (savedAddNewActivity == null)
            {
                return;
            }

            // With an empty list there are no neighbours, so no gaps need adjusting.
            if (_history.Count == 0)
            {
                _history.Add(new ActivityHistoryItem(savedAddNewActivity, calcSettings));
                return;
            }

            // post load - match current history + the saved data
            var addNewActivityInserted = false;

            // the data will be sorted in desc order, so insert the updated view edit activity in the right position
            for (int i = 0; i < _history.Count; i++)
            {
                // The first item strictly older than the saved one marks the insert point. For
                // [10:00, 08:00, 05:00] and a saved 07:00, it is inserted at index 2. 08:00 then
                // gets its gap to 07:00, and 07:00 gets its gap to 05:00. Items with an equal time
                // stay ahead of the inserted one.
                if (_history[i].Activity.OccurredDate < savedAddNewActivity.OccurredDate)
                {
                    var newHistoryItem = new ActivityHistoryItem(savedAddNewActivity, calcSettings);

                    _history.Insert(i, newHistoryItem);

                    if (i > 0)
                    {
                        _history[i - 1].UpdateTimeSpanForPreviousActivity(savedAddNewActivity);
                    }

                    if (i + 1 < _history.Count)
                    {
                        newHistoryItem.UpdateTimeSpanForPreviousActivity(_history[i + 1].Activity);
                    }

                    addNewActivityInserted = true;
                    break;
                }
            }

            // Nothing is older, so the item is appended as the oldest, and the item just before it
            // gets its gap to it.
            if (!addNewActivityInserted)
            {
                _history.Add(new ActivityHistoryItem(savedAddNewActivity, calcSettings));

                int count = _history.Count;
                if (count > 1)
                {
                    _history[count - 2].UpdateTimeSpanForPreviousActivity(_history[count - 1].Activity);
                }
            }
        }

        /// <summary>
        /// Finds the item by _viewEditActivity's Id and does nothing if History is unloaded or has
        /// no such item. When the item has neighbours on both sides, the newer one is re-linked to
        /// the older one. Removing 08:00 from [10:00, 08:00, 05:00] gives 10:00 its gap to 05:00.
        /// </summary>
        public void RemoveActivityFromHistory()
        {
            if (_history == null)
            {
                return;
            }

            var item = _history.FirstOrDefault(a => a.Activity.Id == _viewEditActivity.Id);

            if (item == null)
            {
                return;
            }

            var indexOfItemToRemove = _history.IndexOf(item);
            var count = _history.Count;

            if ((indexOfItemToRemove + 1 < count) && indexOfItemToRemove != 0)
            {
                _history[indexOfItemToRemove - 1].UpdateTimeSpanForPreviousActivity(_history[indexOfItemToRemove + 1].Activity);
            }

            _history.Remove(item);

            RaisePropertyChangedForNoItemsFoundMessage();
        }

        /// <summary>
        /// False before the first load and while loading, so the empty message shows only after a
        /// load finishes with no items. It is computed, so it is refreshed through explicit
        /// notifications.
        /// </summary>
        public bool DisplayNoItemsFoundMessage
        {
            get
            {
                if (_history == null)
                {
                    return false;
                }

                return !IsBusyHistory && _history.Count == 0;
            }
        }

        private void RaisePropertyChangedForNoItemsFoundMessage()
        {
            RaisePropertyChanged("DisplayNoItemsFoundMessage");
        }

        /// <summary>
        /// Runs the store's count on the thread pool.
        /// </summary>
        public Task<int> GetActivityCount()
        {
            return Task.Run(() => _activityStore.GetActivityCount());
        }

        /// <summary>
        /// The base version only re-enables temp data saving and returns an already completed task.
        /// </summary>
        public virtual Task LoadInProcessActivityAsync()
        {
            // explicitly allow it to save new activities in progress
            SaveTempData = true;

            return Task.FromResult(true);
        }

        /// <summary>
        /// The base version stores nothing itself. Unless a new activity is being saved, it starts
        /// a background refresh of reminders and the in-process sync, and only logs any errors. It
        /// returns a completed task at once, so awaiting callers do not wait for that work.
        /// </summary>
        public virtual Task SaveInProcessActivityAsync()
        {
            if (!_isSavingNewActivity)
            {
                Task.Run(async () =>
                         {
                             try
                             {
                                 await GlobalServices.ReminderEngine.RefreshReminderNotificationsAsync().ConfigureAwait(false);
                                 await ViewModelLocator.SyncInProcessActivities(false).ConfigureAwait(false);
                             }
                             catch (Exception ex)
                             {
                                 GlobalServices.Analytics.TrackKnownErrorEvent("ActivityVM-SaveInProcessActivityAsync", ex);
                             }
                         });
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Same background work as the save version. It clears SaveTempData first, even while a new
        /// activity is being saved.
        /// </summary>
        public virtual Task DeleteInProcessActivityAsync()
        {
            // prevent the view from trying to save the delete action again
            SaveTempData = false;

            if (!_isSavingNewActivity)
            {
                Task.Run(async () =>
                         {
                             try
                             {
                                 await GlobalServices.ReminderEngine.RefreshReminderNotificationsAsync().ConfigureAwait(false);
                                 await ViewModelLocator.SyncInProcessActivities(false).ConfigureAwait(false);
                             }
                             catch (Exception ex)
                             {
                                 GlobalServices.Analytics.TrackKnownErrorEvent("ActivityVM-DeleteInProcessActivityAsync", ex);
                             }
                         });
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Empty here and called from the constructor. Override to register tip messages.
        /// </summary>
        public virtual void RegisterTipMessage()
        {
        }

        /// <summary>
        /// Add-on gating returns an empty result. Otherwise the counter picks one of three generic
        /// tips in turn, then falls back to the base tip. The counter advances only when the result
        /// reports that the additional message was shown. For example, at 1 the history swipe tip
        /// is offered, and if it is shown the next call offers the export tip.
        /// </summary>
        public async Task<DisplayTipResult> DisplayTipMessage(string key)
        {
            if (IsHealth && !GlobalSettings.AddOnFeatures.IsHealthEnabled ||
                IsBabyCare && !GlobalSettings.AddOnFeatures.IsBabyCareEnabled)
            {
                return new DisplayTipResult();
            }

            DisplayTipResult result;

            switch (_numberOfTimesActivityDisplayedWithAdditionalMessage)
            {
                case 0:
                    result = await DisplayTipMessage(key, IconPath, Locale_TipMessages.Activity_Basic, true);
                    break;
                case 1:
                    result = await DisplayTipMessage(key, IconPath, Locale_TipMessages.Activity_SwipeToViewHistory, false);
                    break;
                case 2:
                    result = await DisplayTipMessage(key, IconPath, Locale_TipMessages.Activity_TapToExportAppBar, false);
                    break;
                default:
                    // see Activity base xaml for activity specific additional messages
                    result = await base.DisplayTipMessage(key, IconPath);
                    break;
            }

            if (result.AdditionalMessageDisplayed)
            {
                _numberOfTimesActivityDisplayedWithAdditionalMessage++;
            }

            return result;
        }

        public bool DisplayInProcessActivityPermissionDisabledView
        {
            get { return _displayInProcessActivityPermissionDisabledView; }

            set
            {
                if (value == _displayInProcessActivityPermissionDisabledView)
                {
                    return;
                }

                _displayInProcessActivityPermissionDisabledView = value;
                RaisePropertyChanged("DisplayInProcessActivityPermissionDisabledView");
            }
        }

        /// <summary>
        /// Defaults to false, so the linking block in TimerPropertyChanged is skipped unless a
        /// derived type opts in for a timer.
        /// </summary>
        protected virtual bool ShouldTimerBeLinkedToNewActivityOccurredDate(BaseTimer timer)
        {
            // override this in relevant activity
            return false;
        }

        /// <summary>
        /// Marks a reloaded timer, so its stored start time is not rewritten when it reports
        /// Running. It also rechecks the notification permission view.
        /// </summary>
        protected void ActiveInProcessActivityWasLoaded()
        {
            TimerHasBeenStoppedOrReloaded = true;

            RefreshDisplayInProcessActivityPermissionDisabledView();
        }

        /// <summary>
        /// The first block runs only for timers linked by
        /// ShouldTimerBeLinkedToNewActivityOccurredDate and aligns the timer with the new activity.
        /// The second block runs for any sender whose property is in the list, and saves in-process
        /// data in the background. The direct cast there requires sender to be a BaseTimer.
        /// </summary>
        protected void TimerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var timer = sender as BaseTimer;

            // we don't want to mark a timer as manipulated just because it was loaded/reloaded back from an inprocess activity
            if (timer != null && ShouldTimerBeLinkedToNewActivityOccurredDate(timer))
            {
                // link the new activity occurred to the start/end time of the timer, this will keep the new activity occurred date updated
                if (e.PropertyName == "StateEnum")
                {
                    // Three cases apply. First, a user-edited date within 6 hours of the timer
                    // start, with no earlier sessions, becomes the timer start: a 09:00 date and a
                    // 10:30 start become 09:00. Second, an unedited date with earlier sessions
                    // becomes now minus their length: 12 minutes at 10:00 gives 09:48. Third, an
                    // unedited date with no earlier sessions sets both to now. An edited date 6 or
                    // more hours away, or one with earlier sessions, changes nothing.
                    if (timer.StateEnum == TimerStateEnum.Running && !TimerHasBeenStoppedOrReloaded)
                    {
                        // try to make sure the new occurred date only syncs back to a new activity - only allow a 6 hour variance
                        T addNewActivity = AddNewActivity;

                        // until the occurred date is manipulated, the start/end time are the same
                        if ((_newActivityStartTimeWasChanged && (Math.Abs((addNewActivity.OccurredDate - timer.StartTime).TotalHours) < 6) && timer.PreviousSessionLength == TimeSpan.Zero))
                        {
                            // start time will initially be set by VM
                            timer.StartTime = AddNewActivity.OccurredDate;
                        }
                        else if (!_newActivityStartTimeWasChanged && timer.PreviousSessionLength != TimeSpan.Zero)
                        {
                            // the timer needs recalculate and take into account that it has been paused before
                            addNewActivity.OccurredDate = DateTime.Now - timer.PreviousSessionLength;
                        }
                        else if (!_newActivityStartTimeWasChanged && timer.PreviousSessionLength == TimeSpan.Zero)
                        {
                            // this happens if the user has started the timer, but hasn't manual modified the OccurredDate
                            // we need to ensure that the timer and the OccurredDate shares the same start time, during a Reset timer action
                            // AND that both are synced to current time

                            var now = DateTime.Now;
                            // Both sides get the same captured instant, so the timer and the
                            // occurred date start exactly together.
                            timer.StartTime = now;
                            addNewActivity.OccurredDate = now;
                        }
                    }
                }
                else if (timer.StateEnum == TimerStateEnum.Stopped)
                {
                    // Reached only for property names other than StateEnum. Any such change seen
                    // while the timer is stopped ends the linking for later Running transitions.
                    TimerHasBeenStoppedOrReloaded = true;
                }
            }

            // EVEN AFTER ABOVE ACTION, CHECK NEXT IF IT'S ONE OF THESE PROPERTY NAMES
            if (e.PropertyName == "StateEnum" || e.PropertyName == "StartTime" || e.PropertyName == "EndTime" || e.PropertyName == "PreviousSessionLength" || e.PropertyName == "LeftPreviousSessionLength" || e.PropertyName == "RightPreviousSessionLength" || e.PropertyName == "PumpingType" || e.PropertyName == "SoundReminderAfterInMinutes")
            {
                var indexStopWatch = (BaseTimer) sender;

                // A stopped timer with no earlier session has nothing in progress, so no
                // in-process save is started for it.
                if (indexStopWatch.StateEnum != TimerStateEnum.Stopped || indexStopWatch.PreviousSessionLength != TimeSpan.Zero)
                {
                    Task.Run(async () =>
                             {
                                 try
                                 {
                                     await SaveInProcessActivityAsync().ConfigureAwait(false);
                                 }
                                 catch (Exception ex)
                                 {
                                     GlobalServices.Analytics.TrackKnownErrorEvent("ActivityVM-TimerPropertyChanged-" + typeof(T).Name, ex);
                                 }

                                 // The permission view is refreshed only for state changes to
                                 // Running or Stopped before any stop or reload. The flag is read
                                 // when the background task runs.
                                 if (e.PropertyName == "StateEnum")
                                 {
                                     if (!TimerHasBeenStoppedOrReloaded)
                                     {
                                         if (indexStopWatch.StateEnum == TimerStateEnum.Running || indexStopWatch.StateEnum == TimerStateEnum.Stopped)
                                         {
                                             RefreshDisplayInProcessActivityPermissionDisabledView();
                                         }
                                     }
                                 }
                             });
                }
            }
        }

        /// <summary>
        /// Does nothing unless the platform offers in-process notifications and the user's setting
        /// shows them. The permission is queried off the UI thread. The property is updated on the
        /// dispatcher only when the value changes; disabled notifications give true.
        /// </summary>
        private void RefreshDisplayInProcessActivityPermissionDisabledView()
        {
            if (GlobalServices.DevicePermissionService.IsInProcessNotificationAvailable && GlobalSettings.AppSettings.DisplayInProcessActivityNotification)
            {
                Task.Run(async () =>
                         {
                             var result = await GlobalServices.DevicePermissionService.IsDisplayNotificationsEnabled();
                             var displayDisabledView = !result;

                             if (displayDisabledView != DisplayInProcessActivityPermissionDisabledView)
                             {
                                 GlobalServices.DispatcherService.BeginInvoke(() =>
                                                                              {
                                                                                  DisplayInProcessActivityPermissionDisabledView = displayDisabledView;
                                                                              });
                             }
                         });
            }
        }

        /// <summary>
        /// Ignores changes until PostInitTaskCompleted is true, and while a new activity is being
        /// saved. An OccurredDate change is recorded for TimerPropertyChanged. Only names listed in
        /// PropertiesToSyncToCloud start a background in-process save, and with a null list none
        /// do.
        /// </summary>
        protected virtual void ActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!PostInitTaskCompleted)
            {
                return;
            }

            // ignore changes if Add New Activity is being saved
            // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
            if (_isSavingNewActivity)
            {
                return;
            }

            if (e.PropertyName == "OccurredDate")
            {
                // track if the occurred date is changed, it will land on a Date property of the Activity
                _newActivityStartTimeWasChanged = true;
            }

            // save anything - in case the device gets reset during the activity
            // after the original record is initiated, the app will always be calling a save update (at the time of writing this)
            if ((PropertiesToSyncToCloud != null) && PropertiesToSyncToCloud.Any(p => p.Equals(e.PropertyName)))
            {
                Task.Run(async () =>
                         {
                             try
                             {
                                 await SaveInProcessActivityAsync().ConfigureAwait(false);
                             }
                             catch (Exception ex)
                             {
                                 GlobalServices.Analytics.TrackKnownErrorEvent("ActivityVM-ActivityPropertyChanged-" + typeof(T).Name, ex);
                             }
                         });
            }
        }
    }
}
