/*
 * Drives the screen for recording a new crying session: a stopwatch-style session timer, the
 * crying activity being edited, and an in-process copy kept in a store so a session can be picked
 * up again. The timer and in-process record are created lazily and rebuilt after a save or cancel.
 * LoadInProcessActivityAsync restores a stored session. SaveInProcessActivityAsync persists edits
 * with a 500 ms debounce through a swapped CancellationTokenSource, so a burst of calls ends in
 * one store write. Cancel and save first check that the timer is not running and prompt the user
 * before going on.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.Common.PCL.ViewModels.ReferenceData.DailyActivities;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.Controls;
using FenraVel.Models.Controls.Enums;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.Resx.Shared.Activity;
using FenraVel.Resx.Shared.ActivityTimer;
using FenraVel.Resx.TipMessages;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.DailyActivity
{
	public class CryingViewModel : ChildActivityWithInProcessViewModel<Crying, InProcessCrying>
	{
		private ActivityTimer _sessionTimer;
		private InProcessCrying _inProcessActivity;

	    public CryingViewModel(INavigationService navigationService, 
			IChildActivityStore<Crying> activityStore, 
			IInProcessChildActivityStore<InProcessCrying, Crying> inProcessActivityStore,
			CryingReasonViewModel cryingReasonViewModel,
			SoothingTechniqueViewModel soothingTechniqueViewModel) : base(navigationService, activityStore, inProcessActivityStore, GlobalConstants.IconPaths.DailyActivities.Crying)
		{
			CryingReasonViewModel = cryingReasonViewModel;
			SoothingTechniqueViewModel = soothingTechniqueViewModel;

		    ConfigurePropertiesToSync();
		}

		public CryingReasonViewModel CryingReasonViewModel { get; }
		public SoothingTechniqueViewModel SoothingTechniqueViewModel { get; }

	    public const string IntroTip = "CryingIntroTip";

		/// <summary>
		/// Made on first read and marked alive with the crying timer type; the setter moves the
		/// TimerPropertyChanged subscription from the old timer to the new one.
		/// </summary>
		public ActivityTimer SessionTimer
		{
			get
			{
				if (_sessionTimer == null)
				{
					_sessionTimer = new ActivityTimer { IsAlive = true, TypeEnum = TimerTypeEnum.Crying };
					_sessionTimer.PropertyChanged += TimerPropertyChanged;
				}

				return _sessionTimer;
			}
			set
			{
				if (_sessionTimer == value) return;

				if (_sessionTimer != null)
				{
					_sessionTimer.PropertyChanged -= TimerPropertyChanged;
				}

				_sessionTimer = value;

				if (_sessionTimer != null)
				{
					// A timer restored from storage is forced alive like a newly made one.
					_sessionTimer.IsAlive = true;
					_sessionTimer.PropertyChanged += TimerPropertyChanged;
				}

				RaisePropertyChanged();
			}
		}

		protected override bool ShouldTimerBeLinkedToNewActivityOccurredDate(BaseTimer timer)
		{
			// Only the session timer is tied to the new activity's occurred date.
			return timer == SessionTimer;
		}

		public InProcessCrying InProcessActivity
		{
			get
			{
				if (_inProcessActivity == null)
				{
					// Reads SessionTimer, which may create the timer first, so the in-process
					// record and the screen share the same timer object.
					_inProcessActivity = new InProcessCrying
					{
						Id = Guid.NewGuid(),
						Activity = AddNewActivity,
						SessionTimer = SessionTimer
					};
				}

				return _inProcessActivity;
			}
			set
			{
				if (value == _inProcessActivity) return;
				_inProcessActivity = value;
				RaisePropertyChanged();
			}
		}

		public override void RegisterTipMessage()
		{
			RegisterTipMessage(IntroTip, Locale_MenuItems.DailyActivity_Crying, Locale_TipMessages.DailyActivity_Crying);
		}

		public override void CancelNewActivity()
		{
			// A running timer blocks cancelling outright; the user must stop it first.
			if (SessionTimer.StateEnum == TimerStateEnum.Running)
			{
				GlobalServices.NotificationService.DisplayMessage(Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Message, Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Caption);
				return;
			}
			// Any recorded time gets a destructive prompt, and only the Yes label discards. With
			// no recorded time the activity is discarded at once.
			if (SessionTimer.CurrentSessionLength.TotalSeconds != 0)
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
			}
			else
			{
				base.CancelNewActivity();
				
				CleanUpActivityAndTimers();
			}
		}

		public override async Task SaveNewActivityAsync()
		{
			if (SessionTimer.StateEnum == TimerStateEnum.Running)
			{
                var resultToDisplay = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Caption, Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Message,
                    new[] { Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel, Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_CancelButtonLabel });

                // Any answer other than the save label, including a dismissed prompt, leaves the
                // activity unsaved and the timer running.
                if (resultToDisplay != Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel)
			    {
			        return;
			    }

                SessionTimer.StateEnum = TimerStateEnum.Stopped;
			}

			// The length is cut to whole seconds and made positive: 90.7 s is stored as 90.
			AddNewActivity.SessionLengthInSeconds = Math.Abs((int) SessionTimer.CurrentSessionLength.TotalSeconds);

			SetIsSavingNewFlag(true);

			await base.SaveNewActivityAsync().ConfigureAwait(false);
		}

		public override async Task SaveActivityCompleted(Crying activity, Guid id, bool wasNew)
		{
			await base.SaveActivityCompleted(activity, id, wasNew);
			if (wasNew)
			{
				// Only a newly added activity is cleared, so the next read starts a fresh timer. A
				// saved edit keeps its state.
				CleanUpActivityAndTimers();
			}
		}

		public override async Task LoadInProcessActivityAsync()
		{
			// The store is read off the calling thread for the currently selected child.
			var ip = await Task.Run(() => InProcessActivityStore.LoadByChildId(GlobalSettings.AppSettings.SelectedChild.ChildId));

			if (ip != null)
			{
				InProcessActivity = ip;
				AddNewActivity = ip.Activity;
				// Going through the setter resubscribes TimerPropertyChanged and marks the
				// restored timer alive.
				SessionTimer = ip.SessionTimer;

				ActiveInProcessActivityWasLoaded();
			}
			else
			{
				if (InProcessActivity == null) { }
			}


			await base.LoadInProcessActivityAsync().ConfigureAwait(false);
		}

		private CancellationTokenSource _saveIpaCts;
		private bool _wasInProcessSaved;
		
		public override async Task SaveInProcessActivityAsync()
		{
			if (_isSavingNewActivity || _isCancellingNewActivity) return;

			var newSource = new CancellationTokenSource();
			// Swaps in this call's source and cancels the one from the call before. A burst of
			// three calls within 200 ms cancels the first two, and only the third writes after its
			// 500 ms delay.
			var oldSource = Interlocked.Exchange(ref _saveIpaCts, newSource);
			if (oldSource != null)
			{
				try
				{
					oldSource.Cancel();
				}
				catch (Exception ex)
				{
					GlobalServices.Analytics.TrackKnownErrorEvent($"{TypeOfActivity}-SaveInProcessActivityAsync.FirstCancel", ex);
				}
				
				oldSource.Dispose();
			}
			var token = newSource.Token;

		    // Captured before the delay, so the object current at call time is the one saved.
		    var ipa = InProcessActivity;

			await Task.Run(async () =>
			{
				try
				{
                    // add delay to collapse rapid calls to this task all into the last one.
                    await Task.Delay(500).ConfigureAwait(false);

                    // Skips the write if a newer call replaced this one, a save or cancel of the
                    // new activity is under way, or the session is still untouched and was never
                    // stored.
                    if (token.IsCancellationRequested || _isSavingNewActivity || _isCancellingNewActivity ||
						(IsNewActivity() && !_wasInProcessSaved && !TimerHasBeenStoppedOrReloaded))
				    {
				        Clear_saveIpaCtsIfNeeded(newSource, $"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-1");
                        return;
				    }

				    // Once set, later untouched-looking states are still written, for example
				    // after the user clears a comment.
				    _wasInProcessSaved = true;

					InProcessActivityStore.Save(ipa, false);

					await base.SaveInProcessActivityAsync().ConfigureAwait(false);

					Clear_saveIpaCtsIfNeeded(newSource, $"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-3");
				}
				catch (Exception ex)
				{
					// Errors go to analytics and are not passed on to the caller.
					Clear_saveIpaCtsIfNeeded(newSource, $"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-4");
					GlobalServices.Analytics.TrackKnownErrorEvent($"{TypeOfActivity}-SaveInProcessActivityAsync", ex);
				}
			}).ConfigureAwait(false);
		}

	    private void Clear_saveIpaCtsIfNeeded(CancellationTokenSource sourceToClear, string callingSource)
	    {
		    // Clears the shared field only if it still holds this call's source. The
		    // compare-exchange keeps a source swapped in by a newer call. The source is disposed
		    // either way.
		    if (_saveIpaCts == sourceToClear)
		    {
				try
			    {
				    Interlocked.CompareExchange(ref _saveIpaCts, null, sourceToClear);
			    }
			    catch (NullReferenceException ex)
			    {
				    GlobalServices.Analytics.TrackKnownErrorEvent($"{callingSource}-1", ex);
			    }
			    catch (Exception ex)
			    {
				    GlobalServices.Analytics.TrackKnownErrorEvent($"{callingSource}-2", ex);
			    }
		    }
		    sourceToClear.Dispose();
	    }
	    private bool IsNewActivity()
	    {
			// Untouched means the timer is stopped, no earlier session length exists and the
			// comment is blank.
			return SessionTimer.StateEnum == TimerStateEnum.Stopped && SessionTimer.PreviousSessionLength.Ticks == 0 &&
				   string.IsNullOrWhiteSpace(AddNewActivity.Comment);
	    }

		public override async Task DeleteInProcessActivityAsync()
		{
			if (_inProcessActivity != null)
			{
				await Task.Run(() => InProcessActivityStore.Delete(_inProcessActivity, false)).ConfigureAwait(false);
			}
			await base.DeleteInProcessActivityAsync().ConfigureAwait(false);

			// Reset on the dispatcher so the next read builds a fresh record with a new Guid.
			await GlobalServices.DispatcherService.BeginInvoke(() =>
			{
				InProcessActivity = null;
			}).ConfigureAwait(false);
		}

		private void CleanUpActivityAndTimers()
		{
			AddNewActivity = null;
			SessionTimer.PropertyChanged -= TimerPropertyChanged;
			// Setting null lets the next read of SessionTimer create a new timer.
			SessionTimer = null;
		}

		private void ConfigurePropertiesToSync()
		{
			// Takes every DataMember property of Crying, including inherited ones, except Comment,
			// as the cloud-sync list.
			var props = typeof(Crying).GetRuntimeProperties().Where(prop => prop.IsDefined(typeof(DataMemberAttribute), true)).Select(p => p.Name).Where(p => p != "Comment").ToList();

			PropertiesToSyncToCloud = props;
		}
	}
}
