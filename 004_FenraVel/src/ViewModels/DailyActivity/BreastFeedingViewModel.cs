/*
 * Records one breast-feeding activity with a left and a right timer, and optionally breaks it into
 * per-side intervals when interval mode is on. Each timer's state changes flow into
 * BreastTimer_StateChanged. That handler opens, continues and closes BreastFeedingInterval entries
 * and moves the activity's OccurredDate. A gate function handed to both timers can refuse a start
 * after prompting the user. When timers have session time but no intervals, GenerateIntervals
 * builds them from the timers' session lengths and the chosen start and end times. In-process
 * state is written back with a 750 ms debounce guarded by a shared CancellationTokenSource.
 * CleanUpActivityAndTimers ends the instance's use and stops timers from being recreated.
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
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.LocaleDateTime;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.PCL.ViewModels.Base.Interfaces;
using FenraVel.Common.Services;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.Base;
using FenraVel.Models.Controls;
using FenraVel.Models.Controls.Enums;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.InProcessActivity;
using FenraVel.Resx.DailyActivity.BreastFeeding;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.Resx.TipMessages;
using FenraVel.Resx.Shared.Activity;
using FenraVel.Resx.Shared.ActivityTimer;

namespace FenraVel.ViewModels.DailyActivity
{
    public class BreastFeedingViewModel : ChildActivityWithInProcessViewModel<BreastFeeding, InProcessBreastFeeding>,
        IActivityViewModelWithTimer
    {
        /// <summary>
        /// Tolerance in minutes between a start time derived from recorded session lengths and the
        /// activity's own OccurredDate; within it, the two are treated as the same start.
        /// </summary>
        public const int MaxTimeDifferentialBetweenCalculatedStartAndUpdatedTime = 2;
        #region Constructor

        private readonly IAppDependencyHelper _appDependencyHelper;
        private readonly Func<BaseTimer, Task<bool>> _canChangeToRunningFunc;
        private readonly ILocaleDateTimeService _dateTimeService;
        /// <summary>
        /// Set once by CleanUpActivityAndTimers and never reset; while true, the timer getters
        /// return null instead of creating timers, and CancelNewActivity and
        /// SaveInProcessActivityAsync return at once.
        /// </summary>
        private bool _isCleaningUp;
        /// <summary>
        /// Becomes true when ActivityPropertyChanged handles an OccurredDate change without
        /// returning early, or in the non-interval start path below; it decides whether
        /// OccurredDate is taken as the user's choice or recomputed from the timers.
        /// </summary>
        private bool _activityStartTimeWasChanged;

        public BreastFeedingViewModel(INavigationService navigationService,
            IChildActivityStore<BreastFeeding> activityStore,
            IInProcessChildActivityStore<InProcessBreastFeeding, BreastFeeding> inProcessActivityStore,
            IAppDependencyHelper appDependencyHelper)
            : base(navigationService, activityStore, inProcessActivityStore,
                GlobalConstants.IconPaths.DailyActivities.BreastFeeding)
        {
            _appDependencyHelper = appDependencyHelper;

            _dateTimeService = GlobalServices.LocaleDateTimeService;

            // Copies the app setting into the backing field so this instance keeps one mode even
            // if the setting later changes; the property getter would otherwise read the setting
            // live.
            if (_isBreastFeedingIntervalEnabled == null)
            {
                _isBreastFeedingIntervalEnabled = GlobalSettings.AppSettings.IsBreastFeedingIntervalEnabled;
            }

            // The server in-process message handler is registered only when interval mode is off.
            if (_isBreastFeedingIntervalEnabled == null || _isBreastFeedingIntervalEnabled == false)
            {
                RegisterMessages();
            }

            ConfigurePropertiesToSync();

            // Gate run before a timer may go to Running; returning false refuses the start. It
            // only acts in interval mode, refuses a start when OccurredDate lies in the future,
            // and checks that the sessions already recorded still fit before now.
            _canChangeToRunningFunc = async timer =>
            {
                if (!IsBreastFeedingIntervalEnabled)
                    return true;

                var now = _appDependencyHelper.Now();

                if (AddNewActivity.OccurredDate > now)
                {
                    await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                        Locale_BreastFeeding.Notification_FutureStartTime_Caption,
                        Locale_BreastFeeding.Notification_FutureStartTime_StartTimer_Message,
                        new[] { Locale_Shared.OkButtonLabel });

                    return false;
                }

                var startTimeWasChanged = _activityStartTimeWasChanged;
                // Only before the first interval exists and only when the user has moved the start
                // time; afterwards the intervals themselves carry the times.
                if (startTimeWasChanged && AddNewActivity.Intervals.Count == 0)
                {
                    var totalPreviousSessions = LeftBreastTimer.PreviousSessionLength + RightBreastTimer.PreviousSessionLength;

                    if (totalPreviousSessions != TimeSpan.Zero)
                    {
                        // Example: now 10:00 and 30 min of previous sessions gives 9:30. An
                        // OccurredDate of 9:50 is 20 min off, which is more than the tolerance,
                        // and 9:50 + 30 min ends at 10:20, past now, so the user is prompted. An
                        // OccurredDate of 9:00 is also off by more than the tolerance, but it ends
                        // at 9:30, so the start is allowed without a prompt.
                        var theoreticalOccurredDate = now - totalPreviousSessions;
                        if (Math.Abs((theoreticalOccurredDate - AddNewActivity.OccurredDate).TotalMinutes) >
                            MaxTimeDifferentialBetweenCalculatedStartAndUpdatedTime)
                        {
                            if (AddNewActivity.OccurredDate.Add(totalPreviousSessions) > now)
                            {
                                var result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                                    Locale_BreastFeeding.Prompt_StartTimeLessThanSessionLength_Caption,
                                    string.Format(Locale_BreastFeeding.Prompt_StartTimeLessThanSessionLength_Message,
                                        AddNewActivity.OccurredDate.ToDeviceShortTimeString(),
                                        TimeSpanHelpers.TimeSpanToFormattedString(totalPreviousSessions),
                                        theoreticalOccurredDate.ToDeviceShortTimeString()),
                                    new[]
                                    {
                                        Locale_BreastFeeding.Prompt_StartTimeLessThanSessionLength_UpdateStartTime_ButtonLabel,
                                        Locale_Shared.AppBar_Cancel
                                    });

                                if (result == Locale_BreastFeeding.Prompt_StartTimeLessThanSessionLength_UpdateStartTime_ButtonLabel)
                                {
                                    // Accepting moves the start so the recorded sessions end
                                    // exactly at now; any other answer, including cancel, refuses
                                    // the start.
                                    AddNewActivity.OccurredDate = now - totalPreviousSessions;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                return true;
            };
        }

        private void RegisterMessages()
        {
            // Runs when another source delivers an in-process activity. It is skipped while a save
            // or cancel is under way or a debounced in-process save is pending, so local changes
            // are not overwritten mid-write.
            Messenger.Default.Register<NewIPAReceivedFromServerMessage>(this,
                async message =>
                {
                    if (!_isSavingNewActivity && !_isCancellingNewActivity && _saveIpaCts == null)
                    {
                        var ipa = await Task.Run(() => InProcessActivityStore.LoadByChildId(
                                GlobalSettings.AppSettings.SelectedChild.ChildId));

                        // No stored in-process activity remains for the selected child, so the
                        // screen is left; otherwise the stored one replaces the local state.
                        if (ipa == null)
                        {
                            await _navigationService.GoBack().ConfigureAwait(false);
                        }
                        else
                        {
                            await LoadInProcessActivityAsync().ConfigureAwait(false);
                        }
                    }
                });
        }

        internal override async Task PostInitTask()
        {
            await base.PostInitTask();

            // The previous stored feeding is loaded after the base initialisation so that
            // AddNewActivity already exists when its side is copied.
            await RefreshLastRecordedBreastFeeding();

            // Carries the side used last time into a new activity only if the activity has no side
            // yet, so a side restored from an in-process activity is kept.
            if (LastRecordedBreastFeeding != null && AddNewActivity.LastUsedBreast == BreastEnum.Unknown)
            {
                AddNewActivity.LastUsedBreast = LastRecordedBreastFeeding.LastUsedBreast;
            }
        }

        #endregion

        #region Public Properties
        private BreastFeeding _lastRecordedBreastFeeding;
        public BreastFeeding LastRecordedBreastFeeding
        {
            get { return _lastRecordedBreastFeeding; }
            set
            {
                // Reference comparison; assigning the same instance raises no notification.
                if (value == _lastRecordedBreastFeeding) return;

                _lastRecordedBreastFeeding = value;
                RaisePropertyChanged(() => LastRecordedBreastFeeding);
            }
        }
        #endregion

        #region Private Methods //+ Private Event Handlers
        /// <summary>
        /// Builds the list of BreastFeeding property names to send to the cloud from the properties
        /// marked DataMember (inherited attributes included), always leaving out Comment.
        /// </summary>
        private void ConfigurePropertiesToSync()
        {
            var propertyNames = typeof(BreastFeeding).GetRuntimeProperties()
                .Where(prop => prop.IsDefined(typeof(DataMemberAttribute), true))
                .Select(p => p.Name).Where(p => p != "Comment").ToList();

            PropertiesToSyncToCloud = propertyNames;
        }

        /// <summary>
        /// Handles every PropertyChanged from both timers but acts only on StateEnum. In every case
        /// the event is still forwarded to TimerPropertyChanged at the end.
        /// </summary>
        private void BreastTimer_StateChanged(object sender, PropertyChangedEventArgs e)
        {
            var now = _appDependencyHelper.Now();
            if (e.PropertyName == "StateEnum")
            {
                // Any sender that is not the right timer is treated as the left one.
                var breastSide = sender.Equals(RightBreastTimer) ? BreastEnum.Right : BreastEnum.Left;
                var timer = breastSide == BreastEnum.Right
                         ? RightBreastTimer
                         : LeftBreastTimer;
                var stateEnum = timer.StateEnum;

                if (stateEnum == TimerStateEnum.Running)
                {
                    if (IsBreastFeedingIntervalEnabled)
                    {
                        var startTimeWasChanged = _activityStartTimeWasChanged;
                        // Start of the interval about to open; it defaults to now and is only
                        // moved back for the first interval or by the branches below.
                        var startingIntervalStartTime = now;
                        var isFirstInterval = AddNewActivity.Intervals.Count == 0;
                        // First interval of the session: time the timers already accumulated
                        // without intervals must be turned into closed intervals and a matching
                        // OccurredDate.
                        if (isFirstInterval)
                        {
                            if (startTimeWasChanged)
                            {
                                startingIntervalStartTime = AddNewActivity.OccurredDate;
                            }
                            else
                            {
                                var sessionOccurredDate = LeftBreastTimer.PreviousSessionLength + RightBreastTimer.PreviousSessionLength;
                                // Example: left 5 min and right 3 min recorded, right restarted at
                                // 10:00 with an unchanged start. OccurredDate becomes 9:52 and the
                                // right interval starts at 9:57.
                                AddNewActivity.OccurredDate = now - sessionOccurredDate;
                                startingIntervalStartTime = now.Subtract(timer.PreviousSessionLength);
                            }

                            var nonStartedIntervalBreastSide = breastSide == BreastEnum.Left
                                ? BreastEnum.Right
                                : BreastEnum.Left;
                            var nonStartedIntervalPreviousSessionLength =
                                       nonStartedIntervalBreastSide == BreastEnum.Left
                                    ? LeftBreastTimer.PreviousSessionLength
                                    : RightBreastTimer.PreviousSessionLength;

                            // The other side already holds time, so it is written as a closed
                            // interval starting at OccurredDate. In the example above this is left
                            // 9:52–9:57, right before the new right interval opens.
                            if (nonStartedIntervalPreviousSessionLength != TimeSpan.Zero)
                            {
                                var nonStartedBreastFeedingInterval = new BreastFeedingInterval
                                {
                                    Id = Guid.NewGuid(),
                                    BreastSide = nonStartedIntervalBreastSide,
                                    Started = AddNewActivity.OccurredDate,
                                    Stopped = AddNewActivity.OccurredDate + nonStartedIntervalPreviousSessionLength
                                };

                                AddNewActivity.Intervals.Add(nonStartedBreastFeedingInterval);
                                // With a user-chosen start, the starting side's own earlier time
                                // is folded into its open interval by starting it that much before
                                // now.
                                if (startTimeWasChanged)
                                {
                                    if (timer.PreviousSessionLength != TimeSpan.Zero)
                                    {
                                        startingIntervalStartTime = now - timer.PreviousSessionLength;
                                    }
                                    else
                                    {
                                        startingIntervalStartTime = now;
                                    }
                                }
                            }
                            else if (timer.PreviousSessionLength != TimeSpan.Zero && startTimeWasChanged)
                            {
                                if (Math.Abs((AddNewActivity.OccurredDate + timer.PreviousSessionLength - now).TotalMinutes) >
                                    MaxTimeDifferentialBetweenCalculatedStartAndUpdatedTime)
                                {
                                    var newInterval = new BreastFeedingInterval
                                    {
                                        Id = Guid.NewGuid(),
                                        BreastSide = breastSide,
                                        Started = AddNewActivity.OccurredDate,
                                        Stopped = AddNewActivity.OccurredDate + timer.PreviousSessionLength
                                    };

                                    AddNewActivity.Intervals.Add(newInterval);
                                    startingIntervalStartTime = now;
                                }
                                else
                                {
                                    startingIntervalStartTime = now - timer.PreviousSessionLength;
                                    AddNewActivity.OccurredDate = startingIntervalStartTime;
                                }
                            }

                            // The timer display is aligned to the chosen start only when the timer
                            // has no earlier time of its own; otherwise its elapsed time already
                            // includes that time.
                            if (startTimeWasChanged && timer.PreviousSessionLength == TimeSpan.Zero)
                            {
                                timer.StartTime = startingIntervalStartTime;
                            }
                        }

                        var isNewInterval = true;
                        if (!isFirstInterval)
                        {
                            // Restarting a side within a minute of its last stop continues that
                            // interval instead of opening a new one. Note that the minute
                            // comparison uses the total minutes of the difference.
                            var maybeRestartOfCurrentInterval = AddNewActivity.Intervals
                                .FirstOrDefault(s => s.BreastSide == breastSide
                                                && s.Stopped.HasValue &&
                                                Math.Abs((startingIntervalStartTime - s.Stopped.Value).TotalMinutes) < 1);

                            // Reopens the matching interval. Its Length is read before Stopped is
                            // cleared, and Started is moved so that length stays counted from the
                            // timer's StartTime.
                            if (maybeRestartOfCurrentInterval != null)
                            {
                                var timeTheIntervalIsRunning = maybeRestartOfCurrentInterval.Length;
                                maybeRestartOfCurrentInterval.Stopped = null;
                                maybeRestartOfCurrentInterval.Started = timer.StartTime - timeTheIntervalIsRunning;
                                var countOfIntervalsForDesiredBreast =
                                    AddNewActivity.Intervals.Count(i => i.BreastSide == breastSide);

                                // With a single interval on this side, the timer's elapsed time is
                                // rebuilt entirely from that interval, so its separate previous
                                // length is zeroed to avoid counting it twice.
                                if (countOfIntervalsForDesiredBreast == 1)
                                {
                                    timer.PreviousSessionLength = TimeSpan.Zero;
                                    timer.StartTime = maybeRestartOfCurrentInterval.Started;
                                }
                                isNewInterval = false;
                                AddNewActivity.RefreshStartAndEndTimeFromIntervals();
                            }
                        }

                        if (isNewInterval)
                        {
                            // New open interval with no Stopped; a later Stopped state closes it
                            // through the lookup of the open interval for this side.
                            var breastFeedingInterval = new BreastFeedingInterval
                            {
                                Id = Guid.NewGuid(),
                                BreastSide = breastSide,
                                Started = startingIntervalStartTime
                            };

                            AddNewActivity.Intervals.Add(breastFeedingInterval);
                        }
                    }
                    else
                    {
                        // Non-interval mode. A user-chosen start within 24 hours of the timer's
                        // start becomes the timer's StartTime, but only while neither timer has
                        // been stopped or reloaded and this timer has no earlier time.
                        if (_activityStartTimeWasChanged && !TimerHasBeenStoppedOrReloaded)
                        {
                            if (Math.Abs((AddNewActivity.OccurredDate - timer.StartTime).TotalHours) < 24 &&
                                timer.PreviousSessionLength == TimeSpan.Zero)
                                timer.StartTime = AddNewActivity.OccurredDate;
                        }
                        else if (!TimerHasBeenStoppedOrReloaded && !_activityStartTimeWasChanged && LeftBreastTimer.PreviousSessionLength +
                            RightBreastTimer.PreviousSessionLength != TimeSpan.Zero)
                        {
                            // Both flags are set before OccurredDate is written. If that change
                            // reaches ActivityPropertyChanged, it then returns early instead of
                            // pushing the new date into running timers' StartTime.
                            _activityStartTimeWasChanged = true;
                            TimerHasBeenStoppedOrReloaded = true;
                            AddNewActivity.OccurredDate = now - (LeftBreastTimer.PreviousSessionLength +
                                RightBreastTimer.PreviousSessionLength);
                        }
                        else if (!_activityStartTimeWasChanged && !TimerHasBeenStoppedOrReloaded && LeftBreastTimer.PreviousSessionLength == TimeSpan.Zero &&
                            RightBreastTimer.PreviousSessionLength == TimeSpan.Zero)
                        {
                            // Very first start with no recorded time on either side: the timer and
                            // the activity both begin at now.
                            timer.StartTime = now; // this is the first time, both are not playing
                            AddNewActivity.OccurredDate = now;
                        }
                    }
                    // Every start records the side just started as the last used one.
                    AddNewActivity.LastUsedBreast = breastSide;
                }
                else if (stateEnum == TimerStateEnum.Stopped)
                {
                    // Any stop marks the session as stopped or reloaded, which changes how later
                    // starts and OccurredDate edits are handled.
                    TimerHasBeenStoppedOrReloaded = true;
                    if (IsBreastFeedingIntervalEnabled)
                    {
                        // Closes the open interval on this side at now and moves the activity end
                        // along with it; nothing happens if that side has no open interval.
                        var breastInterval = AddNewActivity.Intervals.FirstOrDefault(s => s.BreastSide == breastSide &&
                            s.Stopped == null);

                        if (breastInterval != null)
                        {
                            breastInterval.Stopped = now;
                            AddNewActivity.EndedAt = now;
                        }
                    }
                }

                // Totals shown for the activity depend on intervals and timers, so a refresh is
                // raised after every state change.
                AddNewActivity.RaisePropertyChangedForTotalInterruptionMinutes();
            }

            TimerPropertyChanged(sender, e);
        }

        #endregion

        #region IActivityViewModelWithTimer Implementation

        private RelayCommand _generateIntervalsCommand;

        public RelayCommand GenerateIntervalsCommand
        {
            get
            {
                // Created lazily once; the Boolean result of GenerateIntervals is discarded when
                // run from the command.
                return _generateIntervalsCommand ?? (_generateIntervalsCommand = new RelayCommand(async () =>
                {
                    await GenerateIntervals();
                }));
            }
        }

        /// <summary>
        /// Turns the two timers' previous session lengths into one closed interval per side that
        /// has time. It first settles the start and end times and prompts the user where they
        /// conflict. It returns false when the user cancels or a time would be in the future. It
        /// adds to the existing Intervals without clearing them; SaveNewActivityAsync only calls it
        /// when there are none.
        /// </summary>
        public async Task<bool> GenerateIntervals()
        {
            var now = _appDependencyHelper.Now();
            var totalSessionLength = LeftBreastTimer.PreviousSessionLength + RightBreastTimer.PreviousSessionLength;
            var activity = AddNewActivity;
            var activityEndTime = activity.EndedAt;
            var maybeEndTimeIsSpecified = activityEndTime.HasValue;
            var activityStartTime = activity.OccurredDate;

            // Without a user-chosen start, the start is derived backwards from the end, or from
            // now when no end is set. With a chosen start and no end, the end is derived forwards.
            if (!_activityStartTimeWasChanged)
            {
                if (!maybeEndTimeIsSpecified)
                {
                    activityStartTime = now - totalSessionLength;
                    activityEndTime = now;
                }
                else
                {
                    activityStartTime = (DateTime)activityEndTime - totalSessionLength;
                }
            }
            else if (!maybeEndTimeIsSpecified)
            {
                activityEndTime = activityStartTime + totalSessionLength;
            }
            else if(activityStartTime > activityEndTime || 
                Math.Abs((((DateTime)activityEndTime) - activityStartTime).Days) > 0)
            {
                activityEndTime = activityStartTime.Date.Add(((DateTime)activityEndTime).TimeOfDay);
                if (activityStartTime > activityEndTime)
                {
                    activityEndTime = ((DateTime)activityEndTime).AddDays(1);
                }
            }

            if (activityStartTime > now)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    Locale_BreastFeeding.Notification_FutureStartTime_Caption,
                    Locale_BreastFeeding.Notification_FutureStartTime_CreateSession_Message,
                    new[] { Locale_Shared.OkButtonLabel });

                return false;
            }
            if (activityEndTime > now)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    Locale_BreastFeeding.Notification_FutureEndTime_Caption,
                    Locale_BreastFeeding.Notification_FutureEndTime_CreateSession_Message,
                    new[] { Locale_Shared.OkButtonLabel });

                return false;
            }

            var lastUsedSide = activity.LastUsedBreast;
            var lastUsedTimer = lastUsedSide == BreastEnum.Left ? LeftBreastTimer : RightBreastTimer;
            var lastUsedSessionLength = lastUsedTimer.PreviousSessionLength;
            var nonLastUsedSide = lastUsedSide == BreastEnum.Left
                ? BreastEnum.Right
                : BreastEnum.Left;
            var nonLastUsedTimer = nonLastUsedSide == BreastEnum.Left ? LeftBreastTimer : RightBreastTimer;
            var nonLastUsedSessionLength = nonLastUsedTimer.PreviousSessionLength;

            // The chosen window is longer than the recorded time. When both sides have time, no
            // prompt is shown: the gap simply sits between the two intervals built below. With one
            // side empty, the user must pick which end to move.
            if ((activityStartTime + totalSessionLength) < activityEndTime)
            {
                if (lastUsedSessionLength == TimeSpan.Zero || nonLastUsedSessionLength == TimeSpan.Zero)
                {
                    var result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                        Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesTooLarge_Caption,
                        string.Format(Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesTooLarge_Message,
                            _dateTimeService.ConvertToDeviceTimeFormat(activityStartTime),
                            _dateTimeService.ConvertToDeviceTimeFormat(activityStartTime + totalSessionLength),
                            _dateTimeService.ConvertToDeviceTimeFormat((DateTime)activityEndTime),
                            _dateTimeService.ConvertToDeviceTimeFormat((DateTime)activityEndTime - totalSessionLength)),
                        new[]
                        {
                            Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesTooLarge_UpdateEnd_ButtonLabel,
                            Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesTooLarge_UpdateStart_ButtonLabel,
                            Locale_Shared.AppBar_Cancel
                        });

                    if (result == Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesTooLarge_UpdateStart_ButtonLabel)
                    {
                        activityStartTime = (DateTime)activityEndTime - totalSessionLength;
                    }
                    else if (result == Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesTooLarge_UpdateEnd_ButtonLabel)
                    {
                        activityEndTime = activityStartTime + totalSessionLength;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // The sessions counted from the start would run past now; the only offer is to end
            // them at now and start them the total length earlier.
            if ((activityStartTime + totalSessionLength) > now)
            {
                var updatedStartTime = now - totalSessionLength;
                var result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                        Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotValidAndEndTimeWouldBeInFuture_Caption,
                        string.Format(Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotValidAndEndTimeWouldBeInFuture_Message,
                            TimeSpanHelpers.TimeSpanToShortFormattedString(totalSessionLength),
                            _dateTimeService.ConvertToDeviceTimeFormat(activityStartTime),
                            _dateTimeService.ConvertToDeviceTimeFormat(activityStartTime - totalSessionLength),
                            _dateTimeService.ConvertToDeviceTimeFormat(updatedStartTime)),
                        new[]
                        {
                            Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotValidAndEndTimeWouldBeInFuture_UpdateStartTime_ButtonLabel,
                            Locale_Shared.AppBar_Cancel
                        });
                if (result == Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotValidAndEndTimeWouldBeInFuture_UpdateStartTime_ButtonLabel)
                {
                    activityStartTime = updatedStartTime;
                    activityEndTime = now;
                }
                else
                {
                    return false;
                }
            }

            // The window is shorter than the recorded time, so either the start is moved back from
            // the end or the end is moved forward from the start.
            if ((activityStartTime + totalSessionLength) > activityEndTime)
            {
                var updatedStartTime = (DateTime)activityEndTime - totalSessionLength;
                var adjustedEndTime = activityStartTime + totalSessionLength;
                var result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                        Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotEnough_Caption,
                        string.Format(Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotEnough_Message,
                            _dateTimeService.ConvertToDeviceTimeFormat(activityStartTime),
                            _dateTimeService.ConvertToDeviceTimeFormat(adjustedEndTime),
                            _dateTimeService.ConvertToDeviceTimeFormat((DateTime)activityEndTime),
                            _dateTimeService.ConvertToDeviceTimeFormat(updatedStartTime)),
                        new[]
                        {
                            Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotEnough_UpdateEnd_ButtonLabel,
                            Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotEnough_UpdateStart_ButtonLabel,
                            Locale_Shared.AppBar_Cancel
                        });
                if (result == Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotEnough_UpdateStart_ButtonLabel)
                {
                    activityStartTime = updatedStartTime;
                }
                else if(result == Locale_BreastFeeding.Prompt_CreateSession_SelectedTimesNotEnough_UpdateEnd_ButtonLabel)
                {
                    activityEndTime = adjustedEndTime;
                }
                else
                {
                    return false;
                }
            }

            // By this point the end always has a value: it was set in every branch where it
            // started out null, which the cast below relies on.
            activity.OccurredDate = activityStartTime;
            activity.EndedAt = activityEndTime;


            // The side not used last is placed at the start and the last-used side ends at the
            // end. Example: 9:00–9:40 with right 20 min and left (last used) 10 min gives right
            // 9:00–9:20 and left 9:30–9:40.
            var nonLastUsedIntervalEnd = (DateTime)activityEndTime - lastUsedSessionLength;
            var lastUsedIntervalStart = activity.OccurredDate;
            if (nonLastUsedSessionLength != TimeSpan.Zero)
            {
                var nonLastUsedBreastFeedingInterval = new BreastFeedingInterval
                {
                    Id = Guid.NewGuid(),
                    BreastSide = nonLastUsedSide,
                    Started = lastUsedIntervalStart,
                    Stopped = lastUsedIntervalStart + nonLastUsedSessionLength
                };

                AddNewActivity.Intervals.Add(nonLastUsedBreastFeedingInterval);
            }
            else
            {
                // With no time on the other side, the last-used interval starts at OccurredDate,
                // so it spans the whole start-to-end range.
                nonLastUsedIntervalEnd = AddNewActivity.OccurredDate;
            }

            if (lastUsedSessionLength != TimeSpan.Zero)
            {
                var lastUsedBreastFeedingInterval = new BreastFeedingInterval
                {
                    Id = Guid.NewGuid(),
                    BreastSide = lastUsedSide,
                    Started = nonLastUsedIntervalEnd,
                    Stopped = AddNewActivity.EndedAt
                };

                AddNewActivity.Intervals.Add(lastUsedBreastFeedingInterval);
            }
            // The in-process save is started without being awaited; it is debounced and skips
            // itself while a save or cancel is running.
            Task.Run(() => SaveInProcessActivityAsync());

            AddNewActivity.RaisePropertyChangedForTotalInterruptionMinutes();
            return true;
        }
        #endregion

        #region Properties

        private ActivityTimer _leftBreastTimer;

        public ActivityTimer LeftBreastTimer
        {
            get
            {
                // Lazily creates the timer and wires it to the state handler and the start gate.
                // After cleanup this stays null, so reads then return null.
                if ((_leftBreastTimer == null) && !_isCleaningUp)
                {
                    _leftBreastTimer = new ActivityTimer
                    {
                        IsAlive = true,
                        TypeEnum = TimerTypeEnum.LeftBreastFeeding
                    };
                    _leftBreastTimer.PropertyChanged += BreastTimer_StateChanged;
                    _leftBreastTimer.SetCanChangeToRunningFunc(_canChangeToRunningFunc);
                }
                return _leftBreastTimer;
            }
            set
            {
                // The old timer is detached from both the handler and the gate before the new one
                // is attached, so a replaced timer no longer drives this view model.
                if (_leftBreastTimer == value) return;

                if (_leftBreastTimer != null)
                {
                    _leftBreastTimer.PropertyChanged -= BreastTimer_StateChanged;
                    _leftBreastTimer.RemoveCanChangeToRunningFunc();
                }

                _leftBreastTimer = value;

                if (_leftBreastTimer != null)
                {
                    _leftBreastTimer.IsAlive = true;
                    _leftBreastTimer.PropertyChanged += BreastTimer_StateChanged;
                    _leftBreastTimer.SetCanChangeToRunningFunc(_canChangeToRunningFunc);
                }

                RaisePropertyChanged(() => LeftBreastTimer);
            }
        }

        private ActivityTimer _rightBreastTimer;

        public ActivityTimer RightBreastTimer
        {
            get
            {
                // Same lazy creation and wiring as the left timer, for the right side.
                if ((_rightBreastTimer == null) && !_isCleaningUp)
                {
                    _rightBreastTimer = new ActivityTimer
                    {
                        IsAlive = true,
                        TypeEnum = TimerTypeEnum.RightBreastFeeding
                    };
                    _rightBreastTimer.PropertyChanged += BreastTimer_StateChanged;
                    _rightBreastTimer.SetCanChangeToRunningFunc(_canChangeToRunningFunc);
                }
                return _rightBreastTimer;
            }
            set
            {
                // Same detach-then-attach order as the left timer setter.
                if (_rightBreastTimer == value) return;

                if (_rightBreastTimer != null)
                {
                    _rightBreastTimer.PropertyChanged -= BreastTimer_StateChanged;
                    _rightBreastTimer.RemoveCanChangeToRunningFunc();
                }

                _rightBreastTimer = value;
                if (_rightBreastTimer != null)
                {
                    _rightBreastTimer.IsAlive = true;
                    _rightBreastTimer.PropertyChanged += BreastTimer_StateChanged;
                    _rightBreastTimer.SetCanChangeToRunningFunc(_canChangeToRunningFunc);
                }

                RaisePropertyChanged(() => RightBreastTimer);
            }
        }

        private List<BreastEnum> _breastSides;

        public List<BreastEnum> BreastSides
        {
            get
            {
                // Fixed choice list, left then right.
                return _breastSides ?? (_breastSides = new List<BreastEnum>
                {
                    BreastEnum.Left,
                    BreastEnum.Right
                });
            }
        }

        private InProcessBreastFeeding _inProcessActivity;

        public InProcessBreastFeeding InProcessActivity
        {
            get
            {
                // Created on first read with a new Id. It takes the AddNewActivity and timers
                // current at that moment and is not updated if those are replaced later.
                return _inProcessActivity ?? (_inProcessActivity = new InProcessBreastFeeding
                {
                    Id = Guid.NewGuid(),
                    Activity = AddNewActivity,
                    LeftBreastTimer = LeftBreastTimer,
                    RightBreastTimer = RightBreastTimer
                });
            }
            set
            {
                if (value == _inProcessActivity) return;

                _inProcessActivity = value;

                RaisePropertyChanged(() => InProcessActivity);
            }
        }

        private bool? _isBreastFeedingIntervalEnabled;

        public bool IsBreastFeedingIntervalEnabled
        {
            // Falls back to the live app setting while no value is stored for this instance.
            get { return _isBreastFeedingIntervalEnabled ?? GlobalSettings.AppSettings.IsBreastFeedingIntervalEnabled; }
            set
            {
                // Compares against the nullable backing field; a value equal to the stored one
                // raises nothing.
                if (value == _isBreastFeedingIntervalEnabled) return;

                _isBreastFeedingIntervalEnabled = value;

                RaisePropertyChanged(() => IsBreastFeedingIntervalEnabled);
            }
        }
        #endregion

        #region Overrides
        protected override void ActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ActivityPropertyChanged(sender, e);

            // In non-interval mode, an edited OccurredDate becomes the StartTime of any running
            // timer. It is skipped once a timer was stopped or reloaded, or when the date is more
            // than 24 hours from the device clock. That early return also leaves the start-changed
            // flag unset.
            if (e.PropertyName == "OccurredDate")
            {
                if (!IsBreastFeedingIntervalEnabled)
                {
                    var occurredDate = AddNewActivity.OccurredDate;
                    var now = DateTime.Now;
                    if (TimerHasBeenStoppedOrReloaded ||
                        Math.Abs((occurredDate - now).TotalHours) > 24)
                        return;

                    if (RightBreastTimer.StateEnum == TimerStateEnum.Running)
                    {
                        RightBreastTimer.StartTime = occurredDate;
                    }

                    if (LeftBreastTimer.StateEnum == TimerStateEnum.Running)
                    {
                        LeftBreastTimer.StartTime = occurredDate;
                    }
                }
                // Reached in interval mode and in the non-returning non-interval path; it makes
                // later starts treat OccurredDate as user-chosen.
                _activityStartTimeWasChanged = true;
            }
            else if (e.PropertyName == "StartTimeForEdit")
            {
                // In interval mode, a running timer with no earlier time takes its StartTime from
                // its open interval, so the display follows edited interval starts.
                if (!IsBreastFeedingIntervalEnabled)
                    return;

                if (LeftBreastTimer.IsRunning && LeftBreastTimer.PreviousSessionLength == TimeSpan.Zero)
                {
                    var unstoppedInterval = AddNewActivity.Intervals
                        .FirstOrDefault(i => i.BreastSide == BreastEnum.Left &&
                            !i.Stopped.HasValue);

                    if (unstoppedInterval != null)
                        LeftBreastTimer.StartTime = unstoppedInterval.Started;
                }

                if (RightBreastTimer.IsRunning && RightBreastTimer.PreviousSessionLength == TimeSpan.Zero)
                {
                    var unstoppedInterval = AddNewActivity.Intervals
                        .FirstOrDefault(i => i.BreastSide == BreastEnum.Right &&
                            !i.Stopped.HasValue);
                    if (unstoppedInterval != null)
                    {
                        RightBreastTimer.StartTime = unstoppedInterval.Started;
                    }
                }
            }
            else if (e.PropertyName == "LastUsedBreast")
            {
                if (!IsBreastFeedingIntervalEnabled)
                    return;

                // Swapping only happens while nothing is recording and there is exactly one closed
                // interval per side.
                if (!LeftBreastTimer.IsRunning && !RightBreastTimer.IsRunning) // only if we are not recording anything
                {
                    var countOfLeftIntervals = AddNewActivity.Intervals.Count(i => i.BreastSide == BreastEnum.Left);
                    var countOfRightIntervals = AddNewActivity.Intervals.Count(i => i.BreastSide == BreastEnum.Right);

                    if (countOfLeftIntervals == 1 && countOfRightIntervals == 1)
                    {
                        var orderedIntervals = AddNewActivity.Intervals
                            .OrderBy(i => i.Started).ToList();
                        var breastFeedingInterval1 = orderedIntervals[0];
                        // The earlier interval is on the side now marked last used, so the two
                        // sides trade places while keeping the gap and lengths. Example: left
                        // 9:00–9:10 and right 9:15–9:35 with Left now last used gives right
                        // 9:00–9:20 and left 9:25–9:35.
                        if (breastFeedingInterval1.BreastSide == AddNewActivity.LastUsedBreast)
                        {
                            var breastFeedingInterval2 = orderedIntervals[1];

                            var changedBreastFeedingInterval1 = new BreastFeedingInterval
                            {
                                Id = Guid.NewGuid(),
                                Started = breastFeedingInterval1.Started,
                                Stopped = (breastFeedingInterval1.Started + breastFeedingInterval2.Length),
                                BreastSide = breastFeedingInterval2.BreastSide,
                                StoppedForReasons = breastFeedingInterval2.StoppedForReasons
                            };
                            var moveBy = breastFeedingInterval2.Started - breastFeedingInterval1.Stopped.Value;
                            var changedBreastFeedingInterval2 = new BreastFeedingInterval
                            {
                                Id = Guid.NewGuid(),
                                Started = changedBreastFeedingInterval1.Stopped.Value + moveBy,
                                Stopped = (changedBreastFeedingInterval1.Stopped.Value + moveBy) + breastFeedingInterval1.Length,
                                BreastSide = breastFeedingInterval1.BreastSide,
                                StoppedForReasons = breastFeedingInterval1.StoppedForReasons
                            };
                            // The swapped intervals get new Ids and replace the whole list.
                            AddNewActivity.Intervals.ClearWithAddRange(new List<BreastFeedingInterval>
                            {
                                changedBreastFeedingInterval1,
                                changedBreastFeedingInterval2
                            });
                        }
                    }
                }
            }
        }

        public override void CancelNewActivity()
        {
            if(_isCleaningUp)
                return;

            try
            {
                // Cancelling while a timer runs is refused with a message.
                if (LeftBreastTimer.StateEnum == TimerStateEnum.Running ||
                    RightBreastTimer.StateEnum == TimerStateEnum.Running)
                {
                    GlobalServices.NotificationService.DisplayMessage(
                        Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Message,
                        Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Caption);

                    return;
                }

                // Any recorded time needs confirmation before discarding. The base cancel runs
                // before cleanup because cleanup sets AddNewActivity to null.
                if ((LeftBreastTimer.CurrentSessionLength + RightBreastTimer.CurrentSessionLength).TotalSeconds != 0)
                {
                    GlobalServices.NotificationService.DisplayDestructivePrompt(
                        Locale_Activity.Prompt_DiscardChanges_Caption,
                        Locale_Activity.Prompt_DiscardChanges_Message,
                        Locale_Activity.Prompt_DiscardChanges_YesButtonLabel,
                        Locale_Activity.Prompt_DiscardChanges_NoButtonLabel,
                        (response) =>
                        {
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
            catch (Exception ex)
            {
                // Failures are reported with whether each timer and the cleanup flag were set at
                // that moment instead of being thrown.
                GlobalServices.Analytics?.TrackError(ex, new Dictionary<string, string>
                {
                    {"method", "BreastFeedingVM.CancelNewActivity"},
                    {"LeftBreastTimerIsNull", LeftBreastTimer == null ? "True" : "False"},
                    {"RightBreastTimerIsNull", RightBreastTimer == null ? "True" : "False"},
                    {"_isCleaningUp", _isCleaningUp ? "True" : "False"}
                }, true);
            }
        }

        public override async Task SaveNewActivityAsync()
        {
            // Saving while a timer runs needs confirmation; both timers are then stopped, which
            // closes any open intervals through the state handler.
            if (LeftBreastTimer.StateEnum == TimerStateEnum.Running || RightBreastTimer.StateEnum == TimerStateEnum.Running)
            {
                var result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Caption,
                    Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Message,
                    new[]
                    {
                        Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel,
                        Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_CancelButtonLabel
                    });

                if (result != Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel)
                    return;

                LeftBreastTimer.StateEnum = TimerStateEnum.Stopped;
                RightBreastTimer.StateEnum = TimerStateEnum.Stopped;
            }

            if (IsBreastFeedingIntervalEnabled)
            {
                // In interval mode, recorded time with no intervals must first be turned into
                // intervals; declining or a failed GenerateIntervals aborts the save.
                if(LeftBreastTimer.CurrentSessionLength != TimeSpan.Zero || RightBreastTimer.CurrentSessionLength != TimeSpan.Zero)
                {
                    if (AddNewActivity.Intervals.Count == 0)
                    {
                        var result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                                Locale_BreastFeeding.Prompt_CreateSessionIntervalsAndSave_Caption,
                                Locale_BreastFeeding.Prompt_CreateSessionIntervalsAndSave_Message,
                                new[]
                                {
                                    Locale_BreastFeeding.Prompt_CreateSessionIntervalsAndSave_CreateAndSave_ButtonLabel,
                                    Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_CancelButtonLabel
                                });

                        if (result != Locale_BreastFeeding.Prompt_CreateSessionIntervalsAndSave_CreateAndSave_ButtonLabel)
                            return;

                        if (!await GenerateIntervals())
                            return;
                    }
                }
            }

            // Session lengths are stored as whole seconds with the fraction dropped, for example
            // 95.7 s becomes 95.
            AddNewActivity.LeftBreastSessionLengthInSeconds =
               Math.Abs((int)LeftBreastTimer.CurrentSessionLength.TotalSeconds);
            AddNewActivity.RightBreastSessionLengthInSeconds =
                Math.Abs((int)RightBreastTimer.CurrentSessionLength.TotalSeconds);

            // The saving flag is set before the base save so the server message handler and
            // debounced in-process saves stand aside meanwhile.
            SetIsSavingNewFlag(true);
            await base.SaveNewActivityAsync().ConfigureAwait(false);
        }

        public override async Task SaveActivityCompleted(BreastFeeding activity, Guid id, bool wasNew)
        {
            await base.SaveActivityCompleted(activity, id, wasNew);
            // Only a newly created activity ends this view model's use; saving an existing one
            // keeps the timers.
            if (wasNew)
                CleanUpActivityAndTimers();
        }

        public override async Task LoadInProcessActivityAsync()
        {
            var inProcessActivity = await Task.Run(() =>
                        InProcessActivityStore.LoadByChildId(GlobalSettings.AppSettings.SelectedChild.ChildId));

            // Adopts the stored activity and timers; the timer setters rewire the handler and gate
            // for the loaded instances.
            if (inProcessActivity != null)
            {
                InProcessActivity = inProcessActivity;
                AddNewActivity = inProcessActivity.Activity;
                LeftBreastTimer = inProcessActivity.LeftBreastTimer;
                RightBreastTimer = inProcessActivity.RightBreastTimer;
                ActiveInProcessActivityWasLoaded();

                // The mode follows the stored data: an activity with any interval is continued in
                // interval mode, overriding the captured setting.
                IsBreastFeedingIntervalEnabled = inProcessActivity.Activity.Intervals.Any();
            }
            else
            {
                // Read only to make the getter create a fresh in-process wrapper when nothing is
                // stored.
                var blah = InProcessActivity;
            }
            await base.LoadInProcessActivityAsync().ConfigureAwait(false);
        }

        private CancellationTokenSource _saveIpaCts;
        private bool _wasInProcessSaved;

        /// <summary>
        /// Debounced write of the in-process activity. Each call swaps in a new token source and
        /// cancels the previous one, then waits 750 ms. Only a call not superseded in that time
        /// writes, so three calls within 750 ms lead to one write by the last.
        /// </summary>
        public override async Task SaveInProcessActivityAsync()
        {
            if (_isSavingNewActivity || _isCancellingNewActivity || _isCleaningUp)
                return;

            CancellationTokenSource newSource = new CancellationTokenSource();

            // Atomic swap so concurrent callers each see and cancel exactly the source they
            // replaced.
            var oldSource = Interlocked.Exchange(ref _saveIpaCts, newSource);

            if(oldSource != null)
            {
                try
                {
                    oldSource.Cancel();
                }
                catch (Exception e)
                {
                    GlobalServices.Analytics.TrackKnownErrorEvent($"{TypeOfActivity}-SaveInProcessActivityAsync.FirstCancel", e);
                }
                oldSource.Dispose();
            }

            var token = newSource.Token;

            // Captures the wrapper now, so a later replacement of InProcessActivity during the
            // delay does not change what this call writes.
            var activityToSave = InProcessActivity;
            await Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(750).ConfigureAwait(false);

                    // Skipped when superseded, while saving or cancelling, or for a
                    // still-untouched new activity that was never written and whose timers were
                    // never stopped or reloaded.
                    if (token.IsCancellationRequested || _isSavingNewActivity || _isCancellingNewActivity ||
                        (IsNewActivity() && !_wasInProcessSaved && !TimerHasBeenStoppedOrReloaded))
                    {
                        Clear_saveIpaCtsIfNeeded(newSource, $"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-1");
                        return;
                    }

                    // After the first write, untouched new activities are no longer skipped, so
                    // later writes keep the stored copy current.
                    _wasInProcessSaved = true;
                    InProcessActivityStore.Save(activityToSave, doNotStoreSyncRecord: true);
                    await base.SaveInProcessActivityAsync().ConfigureAwait(false);
                    Clear_saveIpaCtsIfNeeded(newSource, $"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-2");
                }
                catch (Exception e)
                {
                    Clear_saveIpaCtsIfNeeded(newSource, $"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-3");
                    GlobalServices.Analytics.TrackKnownErrorEvent($"{TypeOfActivity}-BreastFeeding-SaveInProcessActivityAsync", e);
                }
            }).ConfigureAwait(false);
        }

        private void Clear_saveIpaCtsIfNeeded(CancellationTokenSource sourceToClear, string callingSource)
        {
            // The field is cleared only if it still holds this source, so a newer call's source is
            // never removed; the given source is disposed either way.
            if (_saveIpaCts == sourceToClear)
            {
                try
                {
                    Interlocked.CompareExchange(ref _saveIpaCts, null, sourceToClear);
                }
                catch (NullReferenceException nre)
                {
                    GlobalServices.Analytics.TrackKnownErrorEvent($"{callingSource}-1", nre);
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackKnownErrorEvent($"{callingSource}-2", ex);
                }
            }
            sourceToClear.Dispose();
        }

        /// <summary>
        /// True only when both timers are New with no earlier time, there are no intervals (or
        /// interval mode is off) and the comment is blank.
        /// </summary>
        private bool IsNewActivity()
        {
            if (LeftBreastTimer.StateEnum == TimerStateEnum.New &&
                RightBreastTimer.StateEnum == TimerStateEnum.New &&
                RightBreastTimer.PreviousSessionLength.Ticks == 0 &&
                LeftBreastTimer.PreviousSessionLength.Ticks == 0 &&
                (!IsBreastFeedingIntervalEnabled || AddNewActivity.Intervals.Count == 0) &&
                string.IsNullOrWhiteSpace(AddNewActivity.Comment))
            {
                return true;
            }
            return false;
        }

        public override async Task DeleteInProcessActivityAsync()
        {
            // The stored record is deleted only if a wrapper was ever created. The field is read
            // directly so the getter does not create one just to delete it.
            if (_inProcessActivity != null)
            {
                await Task.Run(() =>
                    InProcessActivityStore.Delete(_inProcessActivity, doNotStoreSyncRecord: true))
                    .ConfigureAwait(false);
            }
            await base.DeleteInProcessActivityAsync().ConfigureAwait(false);

            // Cleared on the dispatcher, so the next read creates a fresh wrapper with a new Id.
            await GlobalServices.DispatcherService.BeginInvoke(() =>
            {
                InProcessActivity = null;
            }).ConfigureAwait(false);
        }

        #endregion

        public void CleanUpActivityAndTimers()
        {
            if (_isCleaningUp)
                return;

            // Set before anything else so the timer getters below, and any save or cancel
            // triggered meanwhile, do not recreate or write state.
            _isCleaningUp = true;

            AddNewActivity = null;

            var rightBreastTimer = RightBreastTimer;
            if (rightBreastTimer != null)
            {
                rightBreastTimer.PropertyChanged -= BreastTimer_StateChanged;
                // The setter also removes the start gate from the timer.
                RightBreastTimer = null;
            }

            var leftBreastTimer = LeftBreastTimer;
            if (leftBreastTimer != null)
            {
                leftBreastTimer.PropertyChanged -= BreastTimer_StateChanged;
                LeftBreastTimer = null;
            }
        }

        /// <summary>
        /// Key under which the intro tip is registered.
        /// </summary>
        public const string IntroTip = "BreastFeedingIntroTip";
        public override void RegisterTipMessage()
        {
            RegisterTipMessage(
                IntroTip,
                Locale_MenuItems.DailyActivity_Breast_Feeding,
                Locale_TipMessages.DailyActivity_BreastFeeding);
        }

        /// <summary>
        /// In interval mode, sets one side's total closed-interval time to the given seconds by
        /// editing, removing or adding intervals. Every path returns true, including invalid input,
        /// which only shows a message. The activity's start and end are refreshed after each
        /// change.
        /// </summary>
        public async Task<bool> UpdateSessionLengthFromPopUp(IActivity activity, double updatedTotalSeconds, string sessionType)
        {
            if (!IsBreastFeedingIntervalEnabled)
                return true;

            if (String.IsNullOrWhiteSpace(sessionType))
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    "Unknown interval type.", "No interval type provided.",
                    new[] { Locale_Shared.OkButtonLabel });

                return true;
            }

            var side = BreastEnum.Unknown;
            if (sessionType == "Left")
            {
                side = BreastEnum.Left;
            }
            else if (sessionType == "Right")
            {
                side = BreastEnum.Right;
            }

            if (side == BreastEnum.Unknown)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    "Unknown interval type.", "Unknown interval type. Type:" + sessionType,
                    new[] { Locale_Shared.OkButtonLabel });

                return true;
            }

            var breastFeeding = activity as BreastFeeding;
            if (breastFeeding == null)
                return true;

            if (!breastFeeding.Intervals.Any())
                return true;

            var now = _appDependencyHelper.Now();

            var totalIntervals = breastFeeding.Intervals.Count;
            var firstInterval = breastFeeding.Intervals[0];
            // Closed intervals of the chosen side, newest stop first; the difference is how far
            // the target lies above or below their current sum.
            var previousSessions = breastFeeding.Intervals
                .Where(s => s.BreastSide == side && s.Stopped != null)
                .OrderByDescending(s => s.Stopped)
                .ToList();
            var updatedDifferenceInSeconds = updatedTotalSeconds - previousSessions.Sum(s => s.Length.TotalSeconds);

            var lastInterval = previousSessions.FirstOrDefault();
            // A target of zero with at most two intervals removes only the most recent closed
            // interval of that side.
            if (updatedTotalSeconds == 0 && lastInterval != null &&
                totalIntervals <= 2)
            {
                breastFeeding.Intervals.Remove(lastInterval);
                breastFeeding.RefreshStartAndEndTimeFromIntervals();
                return true;
            }

            var totalNumberOfSessions = breastFeeding.Intervals.Count;
            var numberOfPreviousSessions = previousSessions.Count;
            // Single interval, belonging to this side. Growing extends Stopped unless that would
            // reach now, in which case Started moves earlier. Shrinking pulls Stopped back.
            // Example: 9:00–9:10 and a target of 900 s gives 9:00–9:15.
            if (totalNumberOfSessions == 1 && numberOfPreviousSessions == 1)
            {
                var stoppedTime = firstInterval.Stopped.Value;
                if (updatedDifferenceInSeconds > 0)
                {
                    var updatedStoppedTime = stoppedTime.AddSeconds(updatedDifferenceInSeconds);
                    if (updatedStoppedTime < now)
                    {
                        firstInterval.Stopped = updatedStoppedTime;
                    }
                    else
                    {
                        firstInterval.Started = firstInterval.Started.AddSeconds(-(updatedDifferenceInSeconds));
                    }
                }
                else
                {
                    firstInterval.Stopped = stoppedTime.AddSeconds(updatedDifferenceInSeconds);
                }
                breastFeeding.RefreshStartAndEndTimeFromIntervals();
                return true;
            }
            if (totalNumberOfSessions == 2 && lastInterval != null)
            {
                var stoppedTime = lastInterval.Stopped.Value;

                // If this side's interval is second in the list, it grows at its end like the
                // single case. If it is first, it grows by starting earlier so it does not run
                // into the following interval.
                if (breastFeeding.Intervals[1] == lastInterval)
                {
                    if (updatedDifferenceInSeconds > 0)
                    {
                        var updatedStoppedTime = stoppedTime.AddSeconds(updatedDifferenceInSeconds);
                        if (updatedStoppedTime < now)
                        {
                            lastInterval.Stopped = updatedStoppedTime;
                        }
                        else
                        {
                            lastInterval.Started = lastInterval.Started.AddSeconds(-(updatedDifferenceInSeconds));
                        }
                    }
                    else
                    {
                        lastInterval.Stopped = stoppedTime.AddSeconds(updatedDifferenceInSeconds);
                    }
                }
                else
                {
                    if (updatedDifferenceInSeconds > 0)
                    {
                        lastInterval.Started = lastInterval.Started.AddSeconds(-(updatedDifferenceInSeconds));
                    }
                    else
                    {
                        lastInterval.Stopped = stoppedTime.AddSeconds(updatedDifferenceInSeconds);
                    }
                }
                breastFeeding.RefreshStartAndEndTimeFromIntervals();
                return true;
            }
            // With more than two intervals, only the newest closed one on this side changes, by
            // moving its Stopped with no check against now.
            if (totalNumberOfSessions > 2 && lastInterval != null)
            {
                var stoppedTime = lastInterval.Stopped.Value;
                lastInterval.Stopped = stoppedTime.AddSeconds(updatedDifferenceInSeconds);
                breastFeeding.RefreshStartAndEndTimeFromIntervals();
                return true;
            }
            // This side has no closed interval: a new one of the target length is placed to end
            // one tick before the earliest start, and the list is re-sorted by start. Example:
            // earliest 9:00 and 300 s gives roughly 8:55 to just before 9:00.
            if (previousSessions.Count == 0)
            {
                var newInterval = new BreastFeedingInterval
                {
                    Id = Guid.NewGuid(),
                    BreastSide = side
                };
                var oldestDate = breastFeeding.Intervals.Min(s => s.Started);
                newInterval.Started = oldestDate.AddTicks(-1).AddSeconds(-updatedTotalSeconds);
                newInterval.Stopped = oldestDate.AddTicks(-1);
                breastFeeding.Intervals.Add(newInterval);
                breastFeeding.Intervals.ClearWithAddRange(
                    breastFeeding.Intervals.OrderBy(s => s.Started).ToList());
                breastFeeding.RefreshStartAndEndTimeFromIntervals();
                return true;
            }
            return true;
        }

        public async Task RefreshLastRecordedBreastFeeding()
        {
            // The store read runs on the thread pool.
            LastRecordedBreastFeeding = await Task.Run(() => _activityStore.LoadMostRecentActivity());
        }
    }
}
