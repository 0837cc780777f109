/*
 * Manages sleep sessions for the selected child by tying together the new Sleeping record, a
 * SleepTimer that edits it and an InProcessSleeping record that persists both while a session
 * runs. All three are created lazily and must be rebound in order: activity, then timer, then
 * in-process record. Loading restores them from the store, and completing a new save clears them
 * so the next session starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.Controls;
using FenraVel.Models.Controls.Enums;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.InProcessActivity;
using FenraVel.Resx.DailyActivity.Sleeping;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.Resx.TipMessages;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.ReferenceData.DailyActivities;

namespace FenraVel.ViewModels.DailyActivity
{
    /// <summary>
    /// View model for sleep sessions. An unfinished session is kept, with its timer, as an
    /// in-process record; a session is saved only with an end time after its start and with every
    /// interruption inside it.
    /// </summary>
    public class SleepingViewModel : ChildActivityWithInProcessViewModel<Sleeping, InProcessSleeping>
    {
        public const string IntroTip = "SleepingIntroTip";

        public SleepingViewModel(INavigationService navigationService,
            IChildActivityStore<Sleeping> activityStore,
            IInProcessChildActivityStore<InProcessSleeping, Sleeping> inProcessActivityStore,
            SleepingInterruptionReasonViewModel sleepingInterruptionReasonViewModel)
            : base(navigationService, activityStore, inProcessActivityStore, global::FenraVel.Common.Services.GlobalConstants.IconPaths.DailyActivities.Sleeping)
        {
            AvailableSleepingInterruptionReasons = sleepingInterruptionReasonViewModel;
        }

        public SleepingInterruptionReasonViewModel AvailableSleepingInterruptionReasons { get; set; }

        private SleepTimer _sleepTimer;
        private InProcessSleeping _inProcessActivity;

        /// <summary>
        /// Created lazily and kept subscribed, so the running timer moves the session's start.
        /// </summary>
        public SleepTimer SleepTimer
        {
            get
            {
                // A new timer takes whatever AddNewActivity returns at this moment, so after the
                // activity is replaced the timer has to be reset to null to follow it.
                if (_sleepTimer == null)
                {
                    _sleepTimer = new SleepTimer { IsAlive = true, TypeEnum = TimerTypeEnum.Sleeping, SleepActivity = AddNewActivity };
                    _sleepTimer.PropertyChanged += TimerPropertyChanged;
                }

                return _sleepTimer;
            }
            set
            {
                if (_sleepTimer == value) return;

                // Detach from the old timer first, so a replaced timer can no longer move this
                // view model's activity.
                if (_sleepTimer != null)
                {
                    _sleepTimer.PropertyChanged -= TimerPropertyChanged;
                }

                _sleepTimer = value;

                if (_sleepTimer != null)
                {
                    // A timer loaded from the store is re-linked here to the current
                    // AddNewActivity, which is why callers set AddNewActivity before SleepTimer.
                    _sleepTimer.IsAlive = true;
                    _sleepTimer.SleepActivity = AddNewActivity;
                    _sleepTimer.PropertyChanged += TimerPropertyChanged;
                }

                RaisePropertyChanged();
            }
        }

        protected override bool ShouldTimerBeLinkedToNewActivityOccurredDate(BaseTimer timer)
        {
            // Compares by reference through the property getter, which creates the timer if none
            // exists yet.
            return timer == SleepTimer;
        }

        /// <summary>
        /// A fresh in-process record shares the current session and timer, so saving it keeps
        /// live edits.
        /// </summary>
        public InProcessSleeping InProcessActivity
        {
            get
            {
                // Each lazily created record gets a new Guid, so clearing the field and reading
                // again produces a distinct record.
                return _inProcessActivity ?? (_inProcessActivity = new InProcessSleeping
                {
                    Id = Guid.NewGuid(),
                    Activity = AddNewActivity,
                    SleepTimer = SleepTimer
                });
            }
            set
            {
                if (value == _inProcessActivity) return;
                _inProcessActivity = value;
                RaisePropertyChanged();
            }
        }

        public override async Task LoadInProcessActivityAsync()
        {
            // The store call runs on a worker thread; this await keeps the captured context, so
            // the property assignments below run back on the calling thread.
            var ip = await Task.Run(() => InProcessActivityStore.LoadByChildId(GlobalSettings.AppSettings.SelectedChild.ChildId));

            if (ip != null)
            {
                InProcessActivity = ip;
                // The activity is set before the timer so that the timer setter binds the loaded
                // timer to the loaded activity.
                AddNewActivity = ip.Activity;
                SleepTimer = ip.SleepTimer;

                ActiveInProcessActivityWasLoaded();
            }

            await base.LoadInProcessActivityAsync().ConfigureAwait(false);
        }

        public override async Task SaveInProcessActivityAsync()
        {
            // While a save or cancel of the new session is under way, writing the in-process
            // record is skipped.
            if (_isSavingNewActivity || _isCancellingNewActivity)
                return;

            // Reading the property may create the record; copying it to a local fixes which
            // instance the background save writes, even if the property changes meanwhile.
            var ipa = InProcessActivity;
            await Task.Run(() => InProcessActivityStore.Save(ipa, false)).ConfigureAwait(false);
            await base.SaveInProcessActivityAsync().ConfigureAwait(false);
        }

        public override async Task DeleteInProcessActivityAsync()
        {
            // Uses the field, not the property, so no record is created just to be deleted.
            if (_inProcessActivity != null)
            {
                var ipa = _inProcessActivity;
                await Task.Run(() => InProcessActivityStore.Delete(ipa, false)).ConfigureAwait(false);
            }

            await base.DeleteInProcessActivityAsync().ConfigureAwait(false);
            // Cleared after the base call, so the next read builds a new record with a new Id.
            InProcessActivity = null;
        }

        /// <summary>
        /// Once a new session is saved the next one starts with a fresh session, timer and record.
        /// </summary>
        public override async Task SaveActivityCompleted(Sleeping activity, Guid id, bool wasNew)
        {
            await base.SaveActivityCompleted(activity, id, wasNew);
            if (wasNew)
            {
                // The activity is cleared first, so the next reads of SleepTimer and
                // InProcessActivity build new objects around whatever AddNewActivity then returns.
                AddNewActivity = null;
                SleepTimer = null;
                InProcessActivity = null;
            }
        }

        /// <summary>
        /// The sleep types the input panel offers; Unknown is not offered.
        /// </summary>
        public List<SleepTypeEnum> SleepTypes { get; } = Enum.GetValues(typeof(SleepTypeEnum)).Cast<SleepTypeEnum>().Where(t => t != SleepTypeEnum.Unknown).ToList();

        public override async Task SaveNewActivityAsync()
        {
            var sleeping = AddNewActivity;

            // An end time at or before the start means none was entered.
            if (sleeping.EndedAt <= sleeping.OccurredDate)
            {
                // Example: OccurredDate 21:00 with EndedAt 21:00 or earlier stops here, and
                // nothing is saved.
                GlobalServices.NotificationService.DisplayMessage(Locale_Sleeping.Notification_NoEndTime_Message, Locale_Sleeping.Notification_NoEndTime_Caption);
                return;
            }

            // Every interruption must begin and end inside the session, the end after the start.
            if (sleeping.Interruptions.Any(i => i.Began == null || i.Ended == null || i.Ended < i.Began || i.Began < sleeping.OccurredDate || i.Ended > sleeping.EndedAt))
            {
                // For a 21:00 to 06:00 session, an interruption from 02:00 to 02:30 passes. One
                // from 05:50 to 06:10 fails because it ends after EndedAt. Bounds equal to the
                // session's start or end are accepted.
                GlobalServices.NotificationService.DisplayMessage(Locale_Sleeping.Notify_InterruptionListValidationFailed_Message, Locale_Sleeping.Notify_InterruptionListValidationFailed_Caption);
                return;
            }

            await base.SaveNewActivityAsync().ConfigureAwait(false);
        }

        public override void RegisterTipMessage()
        {
            RegisterTipMessage(IntroTip, Locale_MenuItems.DailyActivity_Sleeping, Locale_TipMessages.DailyActivity_Sleeping);
        }
    }
}
