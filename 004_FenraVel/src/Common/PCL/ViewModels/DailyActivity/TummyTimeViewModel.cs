/*
 * Drives recording of a tummy-time session with two stopwatches, one for the whole session and one
 * for head-up time. It keeps an in-progress record saved so an unfinished session can be restored.
 * Both timers are created lazily, hooked to TimerPropertyChanged, and bundled with the new
 * activity into InProcessActivity. LoadInProcessActivityAsync restores a stored record for the
 * selected child, SaveInProcessActivityAsync writes one after a half-second debounce, and
 * DeleteInProcessActivityAsync removes it. Cancelling, or saving a new activity, ends in
 * CleanUpActivityAndTimers, after which the next read of each timer builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.Controls;
using FenraVel.Models.Controls.Enums;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity;
using FenraVel.Resx.DailyActivity;
using FenraVel.Resx.Shared.ActivityTimer;
using FenraVel.ViewModels.Base;
using static FenraVel.Common.Services.GlobalConstants.IconPaths.DailyActivities;
using static FenraVel.Common.Services.GlobalServices;
using static FenraVel.Common.Services.GlobalSettings;
using Locale_Activity = FenraVel.Resx.Shared.Activity.Locale_Activity;
using Locale_TipMessages = FenraVel.Resx.TipMessages.Locale_TipMessages;
using Settings_MenuItems = FenraVel.Resx.Settings.MenuItems.Locale_MenuItems;

namespace FenraVel.Common.PCL.ViewModels.DailyActivity
{
    public class TummyTimeViewModel : ChildActivityWithInProcessViewModel<TummyTime, InProcessTummyTime>
    {
        /// <summary>
        /// Key under which the intro tip is registered in RegisterTipMessage.
        /// </summary>
        public const string IntroTip = "TummyTimeIntroTip";
     
        private ActivityTimer _sessionTimer;
        private ActivityTimer _headUpSessionTimer;
        private InProcessTummyTime _inProcessActivity;
        /// <summary>
        /// Source for the pending debounced in-process save. Each call replaces it, so a newer call
        /// cancels one that is still waiting.
        /// </summary>
        private CancellationTokenSource _saveIpaCts;
        /// <summary>
        /// Set after the first in-process write; once true, even an untouched new activity keeps
        /// being saved.
        /// </summary>
        private bool _wasInProcessSaved;
    
        public TummyTimeViewModel(INavigationService navigationService, IChildActivityStore<TummyTime> activityStore,
            IInProcessChildActivityStore<InProcessTummyTime, TummyTime> inProcessActivityStore)
            : base(navigationService, activityStore, inProcessActivityStore, GlobalConstants.IconPaths.DailyActivities.TummyTime)
        {
            ConfigurePropertiesToSync();
        }
        
        public ActivityTimer SessionTimer
        {
            get
            {
                // Built on first read with IsAlive set and the change handler attached, so a timer
                // read after cleanup is fresh and already wired.
                if (_sessionTimer == null)
                {
                    _sessionTimer = new ActivityTimer { IsAlive = true, TypeEnum = TimerTypeEnum.TummyTime };
                    _sessionTimer.PropertyChanged += TimerPropertyChanged;
                }
                return _sessionTimer;
            }

            set
            {
                if (_sessionTimer == value) return;

                // The old timer is detached first so it stops raising into this view model. A new
                // one, such as a timer restored from storage, is forced alive and attached.
                if (_sessionTimer != null)
                    _sessionTimer.PropertyChanged -= TimerPropertyChanged;

                _sessionTimer = value;
                if (_sessionTimer != null)
                {
                    _sessionTimer.IsAlive = true;
                    _sessionTimer.PropertyChanged += TimerPropertyChanged;
                }

                RaisePropertyChanged();
            }
        }

        public ActivityTimer HeadUpSessionTimer
        {
            get
            {
                if (_headUpSessionTimer == null)
                {
                    _headUpSessionTimer = new ActivityTimer { IsAlive = true, TypeEnum = TimerTypeEnum.TummyTimeHeadUp };
                    _headUpSessionTimer.PropertyChanged += TimerPropertyChanged;
                }
                return _headUpSessionTimer;
            }

            set
            {
                if (_headUpSessionTimer == value) return;

                if (_headUpSessionTimer != null)
                    _headUpSessionTimer.PropertyChanged -= TimerPropertyChanged;

                _headUpSessionTimer = value;
                if (_headUpSessionTimer != null)
                {
                    _headUpSessionTimer.IsAlive = true;
                    _headUpSessionTimer.PropertyChanged += TimerPropertyChanged;
                }

                RaisePropertyChanged();
            }
        }

        public InProcessTummyTime InProcessActivity
        {
            get
            {
                // The lazily built record holds the activity and timer objects that were current
                // when it was created.
                return _inProcessActivity ?? (_inProcessActivity = new InProcessTummyTime
                {
                    Id = Guid.NewGuid(),
                    Activity = AddNewActivity,
                    SessionTimer = SessionTimer,
                    HeadUpSessionTimer = HeadUpSessionTimer
                });
            }
            set
            {
                if (value == _inProcessActivity)
                    return;

                _inProcessActivity = value;
                RaisePropertyChanged();
            }
        }
        
        protected override bool ShouldTimerBeLinkedToNewActivityOccurredDate(BaseTimer timer)
        {
            // Only the session timer ties its times to the new activity's occurred date; the
            // head-up timer does not.
            return timer == SessionTimer;
        }

        public override void CancelNewActivity()
        {
            // Cancelling is refused while either timer runs; the user has to stop it first.
            if (SessionTimer.StateEnum == TimerStateEnum.Running || HeadUpSessionTimer.StateEnum == TimerStateEnum.Running)
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Message, Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Caption);
                return;
            }

            // Recorded time on either timer requires a confirmed discard. With both timers at
            // zero, cancelling goes ahead without a prompt.
            if (SessionTimer.CurrentSessionLength.TotalSeconds != 0 || HeadUpSessionTimer.CurrentSessionLength.TotalSeconds != 0)
            {

                GlobalServices.NotificationService.DisplayDestructivePrompt(Locale_Activity.Prompt_DiscardChanges_Caption,
                    Locale_Activity.Prompt_DiscardChanges_Message,
                    Locale_Activity.Prompt_DiscardChanges_YesButtonLabel,
                    Locale_Activity.Prompt_DiscardChanges_NoButtonLabel,
                    response =>
                    {
                        // Only the yes label discards; any other answer keeps the activity and
                        // timers.
                        if (response == Locale_Activity.Prompt_DiscardChanges_YesButtonLabel)
                        {
                            base.CancelNewActivity();
                            CleanUpActivityAndTimers();
                        }
                    });
            }
            else
            {
                base.CancelNewActivity();
                CleanUpActivityAndTimers();
            }
        }
        
        public override async Task SaveNewActivityAsync()
        {
            if (SessionTimer.StateEnum == TimerStateEnum.Running || HeadUpSessionTimer.StateEnum == TimerStateEnum.Running)
            {
                var save = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Caption, Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Message, new[] { Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel, Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_CancelButtonLabel });
                if (save != Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel) return;
                // Once the user chooses to save, one chained assignment stops both timers.
                SessionTimer.StateEnum = HeadUpSessionTimer.StateEnum = TimerStateEnum.Stopped;
            }
            // TotalSeconds is truncated to whole seconds and made non-negative; for example, 95.7
            // seconds is stored as 95.
            AddNewActivity.SessionLengthInSeconds = Math.Abs((int)SessionTimer.CurrentSessionLength.TotalSeconds);
            AddNewActivity.HeadUpSessionLengthInSeconds = Math.Abs((int)HeadUpSessionTimer.CurrentSessionLength.TotalSeconds);
            SetIsSavingNewFlag(true);
            await base.SaveNewActivityAsync().ConfigureAwait(false);
        }

        public override async Task SaveActivityCompleted(TummyTime activity, Guid id, bool wasNew)
        {
            await base.SaveActivityCompleted(activity, id, wasNew);
            // Only a newly created activity clears the form; saving an edit of an existing one
            // leaves the timers alone.
            if (!wasNew) return;
            CleanUpActivityAndTimers();
        }


        public override async Task LoadInProcessActivityAsync()
        {
            // The record for the currently selected child is loaded on a background task.
            var ipa = await Task.Run(() => InProcessActivityStore.LoadByChildId(AppSettings.SelectedChild.ChildId));
            if (ipa != null)
            {
                InProcessActivity = ipa; // Make Sure the IPA is Loaded
                AddNewActivity = ipa.Activity;
                // Assigned through the setters, which attach TimerPropertyChanged and mark the
                // restored timers alive.
                SessionTimer = ipa.SessionTimer;
                HeadUpSessionTimer = ipa.HeadUpSessionTimer;
                ActiveInProcessActivityWasLoaded();
            }
            else
            {
                // Reading the property runs its lazy getter, which creates a fresh record when
                // none was stored.
                var x = InProcessActivity; //Force a new ipa to be created
            }
            await base.LoadInProcessActivityAsync().ConfigureAwait(false);
        }

        public override async Task SaveInProcessActivityAsync()
        {
            // No in-process writes happen while a new activity is being saved or cancelled.
            if (_isSavingNewActivity || _isCancellingNewActivity)
                return;
            var newSource = new CancellationTokenSource();
            // Swaps in this call's source and cancels and disposes the previous one. An earlier
            // call still in its delay then sees cancellation and gives up, so in a burst of calls
            // only the last one writes.
            var newCts = Interlocked.Exchange(ref _saveIpaCts, newSource);
            if (newCts != null)
            {
                try
                {
                    newCts.Cancel();
                }
                catch (Exception e)
                {
                    Analytics.TrackKnownErrorEvent(TypeOfActivity + "-SaveInProcessActivityAsync.FirstCancel", e);
                }
                newCts.Dispose();
            }
            var token = newSource.Token;
            // The record is captured before the delay, so the write saves the object that was
            // current at call time.
            var ipa = InProcessActivity;
            await Task.Run(async () =>
            {
                try
                {
                    // This half-second wait is the debounce window in which a newer call can
                    // cancel this one.
                    await Task.Delay(500).ConfigureAwait(false);
                    // Besides cancellation and a save or cancel in progress, this also skips a
                    // new, untouched activity that has never been written, unless its timer was
                    // stopped or reloaded.
                    if (token.IsCancellationRequested || _isSavingNewActivity || _isCancellingNewActivity || (IsNewActivity() && !_wasInProcessSaved && !TimerHasBeenStoppedOrReloaded))
                    {
                        Clear_saveIpaCtsIfNeeded(newSource, TypeOfActivity + "-SaveInProcessActivityAsync.CompareExchange-1");
                        return;
                    }
                    // Set before the write so that later calls keep saving even an untouched
                    // activity.
                    _wasInProcessSaved = true;
                    InProcessActivityStore.Save(ipa, false);
                    await base.SaveInProcessActivityAsync().ConfigureAwait(false);
                    Clear_saveIpaCtsIfNeeded(newSource, TypeOfActivity + "-SaveInProcessActivityAsync.CompareExchange-3");
                }
                catch (Exception e)
                {
                    // On failure it still clears its own source, then logs; the exception is not
                    // rethrown.
                    Clear_saveIpaCtsIfNeeded(newSource, TypeOfActivity + "-SaveInProcessActivityAsync.CompareExchange-4");
                    Analytics.TrackKnownErrorEvent(TypeOfActivity + "-SaveInProcessActivityAsync", e);
                }
            }).ConfigureAwait(false);   
        }

        private void Clear_saveIpaCtsIfNeeded(CancellationTokenSource sourceToClear, string callingSource)
        {
            // The field is cleared only if it still holds this call's source, so a newer call's
            // source is never wiped. The source passed in is disposed either way.
            if (_saveIpaCts == sourceToClear)
            {
                try
                {
                    Interlocked.CompareExchange<CancellationTokenSource>(ref _saveIpaCts, null, sourceToClear);
                }
                catch (NullReferenceException nre)
                {
                    Analytics.TrackKnownErrorEvent(callingSource + "-1", nre);
                }
                catch (Exception e)
                {
                    Analytics.TrackKnownErrorEvent(callingSource + "-2", e);
                }
            }
            sourceToClear.Dispose();
        }

        private bool IsNewActivity()
        {
            // The activity counts as untouched while the session timer is new, has no earlier
            // length and the comment is blank.
            return SessionTimer.StateEnum == TimerStateEnum.New &&
                   SessionTimer.PreviousSessionLength.Ticks == 0 &&
                   string.IsNullOrWhiteSpace(AddNewActivity.Comment);
        }


        public override async Task DeleteInProcessActivityAsync()
        {
            // Deletes only a record that already exists; reading the property here would create
            // one instead.
            if (_inProcessActivity != null)
                await Task.Run(() => InProcessActivityStore.Delete(_inProcessActivity, false)).ConfigureAwait(false);
            await base.DeleteInProcessActivityAsync().ConfigureAwait(false);
            // Cleared on the dispatcher so the next read builds a new record.
            await GlobalServices.DispatcherService.BeginInvoke(() => InProcessActivity = null).ConfigureAwait(false);
        }

        private void CleanUpActivityAndTimers()
        {
            // Setting both timers to null makes the getters create fresh ones on the next read.
            AddNewActivity = null;
            SessionTimer.PropertyChanged -= TimerPropertyChanged;
            HeadUpSessionTimer.PropertyChanged -= TimerPropertyChanged;
            SessionTimer = null;
            HeadUpSessionTimer = null;
        }
        
        public override void RegisterTipMessage()
        {
            RegisterTipMessage(IntroTip, Settings_MenuItems.DailyActivity_TummyTime, Locale_TipMessages.DailyActivity_TummyTime);
        }

        private void ConfigurePropertiesToSync()
        {
            // Collects the names of TummyTime properties that carry DataMemberAttribute, including
            // inherited attributes, and leaves Comment out of the list.
            List<string> props = typeof(TummyTime).GetRuntimeProperties().Where(prop => prop.IsDefined(typeof(DataMemberAttribute), true)).Select(p => p.Name).Where(p => p != nameof(AddNewActivity.Comment)).ToList();
            PropertiesToSyncToCloud = props;
        }
    }
}
