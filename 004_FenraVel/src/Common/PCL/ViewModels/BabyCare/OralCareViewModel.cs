/*
 * Runs the oral care entry screen for the selected child. It times the session with one
 * ActivityTimer and keeps an unfinished entry as an in-process record that can be reloaded later.
 * SessionTimer and InProcessActivity are built lazily, and the record shares the same activity and
 * timer objects, so loading a stored record swaps all three together. In-process saves are
 * debounced: each call cancels the previous one, and only a call that outlasts a 500 ms wait
 * writes to the store. Saving or cancelling the new activity blocks those writes and then drops
 * the activity and timer.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.BabyCare;
using FenraVel.Models.InProcessActivity;
using FenraVel.Models.Controls;
using FenraVel.Models.Controls.Enums;
using FenraVel.Resx.Shared.Activity;
using FenraVel.Resx.Shared.ActivityTimer;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.BabyCare
{
	/// <Summary>
	///		Oral Care ViewModel Class
	/// </Summary>
	public class OralCareViewModel : ChildActivityWithInProcessViewModel<OralCare, InProcessOralCare>
	{
		private ActivityTimer _sessionTimer;
		private InProcessOralCare _inProcessActivity;

		/// <summary>
		/// Token source of the pending debounced in-process save. It is swapped atomically so each
		/// call cancels the one before it, and only the call that owns it sets it back to null.
		/// </summary>
		private System.Threading.CancellationTokenSource _saveIpaCts;

		// Used to track if the in-process activity was already saved.
		private bool _wasInProcessSaved;

		public OralCareViewModel(INavigationService navigationService,
								IChildActivityStore<OralCare> activityStore,
								IInProcessChildActivityStore<InProcessOralCare, OralCare> inProcessActivityStore)
									: base(navigationService, activityStore, inProcessActivityStore, global::FenraVel.Common.Services.GlobalConstants.IconPaths.BabyCare.OralCare)
		{
			IsBabyCare = true;
			ConfigurePropertiesToSync();
		}

		#region " Properties "
		public ActivityTimer SessionTimer
		{
			get
			{
				// On lazy creation the timer is marked alive, tagged as an oral care timer and
				// subscribed to TimerPropertyChanged before any caller sees it.
				if (_sessionTimer == null)
				{
					_sessionTimer = new ActivityTimer() { IsAlive = true, TypeEnum = TimerTypeEnum.OralCare };
					_sessionTimer.PropertyChanged += TimerPropertyChanged;
				}
				return _sessionTimer;
			}

			set
			{
				if (_sessionTimer == value) return;

				// Moving the handler from the old timer to the new one stops a replaced timer from
				// still raising changes here. Null is accepted, and the next read then builds a
				// fresh timer.
				if (_sessionTimer != null)
					_sessionTimer.PropertyChanged -= TimerPropertyChanged;

				_sessionTimer = value;
				if (_sessionTimer != null)
				{
					_sessionTimer.IsAlive = true;
					_sessionTimer.PropertyChanged += TimerPropertyChanged;
				}
				RaisePropertyChanged(() => SessionTimer);
			}
		}

		public InProcessOralCare InProcessActivity
		{
			get
			{
				if (_inProcessActivity == null)
				{
					// The new record points at the current AddNewActivity and, through its getter,
					// at a SessionTimer that is sure to exist. Later replacing either property
					// does not update this record.
					_inProcessActivity = new InProcessOralCare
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
				RaisePropertyChanged(() => InProcessActivity);
			}
		}
		#endregion

		protected override bool ShouldTimerBeLinkedToNewActivityOccurredDate(BaseTimer timer)
		{
			return timer == SessionTimer;
		}

		#region " Cancel "
		public override void CancelNewActivity()
		{
			// While the timer is running, cancelling is refused: the user only gets a notice and
			// nothing is discarded.
			if (SessionTimer.StateEnum == TimerStateEnum.Running)
			{
				global::FenraVel.Common.Services.GlobalServices.NotificationService.DisplayMessage(Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Message,
																			   			Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Caption);
				return;
			}

			// Any recorded time needs confirmation, and the discard runs only when the reply
			// equals the localized Yes label. With zero seconds the activity is cancelled without
			// asking.
			if (SessionTimer.CurrentSessionLength.TotalSeconds != 0)
			{
				global::FenraVel.Common.Services.GlobalServices.NotificationService.DisplayDestructivePrompt(Locale_Activity.Prompt_DiscardChanges_Caption,
																							Locale_Activity.Prompt_DiscardChanges_Message,
																							Locale_Activity.Prompt_DiscardChanges_YesButtonLabel,
																							Locale_Activity.Prompt_DiscardChanges_NoButtonLabel,
																							(response) =>
				                                                            {
				                                                                if (response != Locale_Activity.Prompt_DiscardChanges_YesButtonLabel) return;
				                                                                base.CancelNewActivity();
				                                                                CleanUpActivityAndTimers();
				                                                            });
				return;
			}

			base.CancelNewActivity();
			CleanUpActivityAndTimers();
		}
		#endregion

		#region " New Activity "
		public override async Task SaveNewActivityAsync()
		{
			// If the timer was running, prompt
			if (SessionTimer.StateEnum == TimerStateEnum.Running)
			{
				var result = await global::FenraVel.Common.Services.GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
																Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Caption,
                                                                Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Message,
                                                                new string[] {
																	Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel, 
                                                                    Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_CancelButtonLabel
																});
				// Any reply other than the localized Save label, including dismissing the prompt,
				// leaves the timer running and saves nothing.
				if (result != Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel) return;

				SessionTimer.StateEnum = TimerStateEnum.Stopped;
			}

			// The timer is stopped first so the length is fixed. The cast truncates, so 90.7
			// seconds is stored as 90, and Math.Abs turns a negative length positive.
			AddNewActivity.SessionLengthInSeconds = Math.Abs((int)SessionTimer.CurrentSessionLength.TotalSeconds);
			// With the saving flag raised, an in-process save still waiting out its delay skips
			// its write, and new calls return at once.
			SetIsSavingNewFlag(true);

			await base.SaveNewActivityAsync().ConfigureAwait(false);
		}

		public override async Task SaveActivityCompleted(OralCare activity, Guid id, bool wasNew)
		{
			await base.SaveActivityCompleted(activity, id, wasNew);

			if (!wasNew) return;
			CleanUpActivityAndTimers();
		}
		#endregion

		#region " In Process Activity "
		public override async Task LoadInProcessActivityAsync()
		{
			// Check for existing in-process activity
			var storedActivity = await Task.Run(() => InProcessActivityStore.LoadByChildId(global::FenraVel.Common.Services.GlobalSettings.AppSettings.SelectedChild.ChildId));

			if (storedActivity != null)
			{
				// Reload that in process data
				InProcessActivity = storedActivity;
				// The stored activity and timer replace the current ones, so the screen and the
				// record share objects. The SessionTimer setter also marks the timer alive and
				// resubscribes the handler.
				AddNewActivity = storedActivity.Activity;
				SessionTimer = storedActivity.SessionTimer;

				ActiveInProcessActivityWasLoaded();
			}
			else
			{
				// On first creation of the start activity, build a new activity
				var localStartActivity = InProcessActivity;
			}

			await base.LoadInProcessActivityAsync().ConfigureAwait(false);
		}

		public override async Task SaveInProcessActivityAsync()
		{
			if (_isSavingNewActivity || _isCancellingNewActivity) return;

			// Create new token source
			var newSource = new System.Threading.CancellationTokenSource();

			// Swap out cts with the new one
			var oldCts = System.Threading.Interlocked.Exchange(ref _saveIpaCts, newSource);

			// Kill off old task if needed
			if (oldCts != null)
			{
				try
				{
					oldCts.Cancel();
				}
				catch (Exception ex)
				{
					global::FenraVel.Common.Services.GlobalServices.Analytics.TrackKnownErrorEvent($"{TypeOfActivity}-SaveInProcessActivityAsync.FirstCancel", ex);
				}
				oldCts.Dispose();
			}

			// Store and capture the tokens
			var token = newSource.Token;

			// Capture local variables to avoid race
			var inProcessActivity = InProcessActivity;

			await Task.Run(async () =>
			{
				try
				{
					// This delay is the debounce window. For example, calls at 0 ms and 200 ms:
					// the first is cancelled but still waits its full 500 ms, then sees the cancel
					// and exits. Only the second writes, at about 700 ms.
					await Task.Delay(500).ConfigureAwait(false);


					if (token.IsCancellationRequested ||		// Save was canceled by subsequent save or being canceled
						_isSavingNewActivity || _isCancellingNewActivity ||	// New activity is being save/cancelled, so don't save out
						(IsNewActivity() && !_wasInProcessSaved && !TimerHasBeenStoppedOrReloaded))	// Only allows save if a new activity was previously saved
					{
						Clear_saveIpaCtsIfNeeded(newSource, $"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-1");
						return;
					}


					// Set before the write, so after any attempted save the untouched-activity
					// check no longer blocks later saves; nothing in this class clears it.
					_wasInProcessSaved = true;
					InProcessActivityStore.Save(inProcessActivity);

					await base.SaveInProcessActivityAsync().ConfigureAwait(false);

					Clear_saveIpaCtsIfNeeded(newSource, $"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-3");
				}
				catch (Exception ex)
				{
					Clear_saveIpaCtsIfNeeded(newSource, $"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-4");

					// Track
					global::FenraVel.Common.Services.GlobalServices.Analytics.TrackKnownErrorEvent($"{TypeOfActivity}-SaveInProcessActivityAsync", ex);
				}
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Nulls the shared field only if it still holds this call's source, so a newer call's
		/// source is never lost. The given source is disposed in every case.
		/// </summary>
		private void Clear_saveIpaCtsIfNeeded(System.Threading.CancellationTokenSource sourceToClear, string callingSource)
		{
			if (_saveIpaCts == sourceToClear)
			{
				try
				{
					System.Threading.Interlocked.CompareExchange<System.Threading.CancellationTokenSource>(ref _saveIpaCts, null, sourceToClear);
				}
				catch (NullReferenceException ex)
				{
					// Ignore
					global::FenraVel.Common.Services.GlobalServices.Analytics.TrackKnownErrorEvent(callingSource + "-1", ex);
				}
				catch (Exception ex)
				{
					// Track
					global::FenraVel.Common.Services.GlobalServices.Analytics.TrackKnownErrorEvent(callingSource + "-2", ex);
				}
			}
			sourceToClear.Dispose();
		}

		private bool IsNewActivity()
		{
			// True only for an untouched entry: the timer is still New, there is no earlier
			// session time, and the comment is blank or whitespace.
			if (SessionTimer.StateEnum == TimerStateEnum.New)
			{
				if (SessionTimer.PreviousSessionLength.Ticks == 0)
				{
					if (string.IsNullOrWhiteSpace(AddNewActivity.Comment)) return true;
				}
			}
			return false;
		}

		public override async Task DeleteInProcessActivityAsync()
		{
			// Only delete in background if assigned
			if (_inProcessActivity != null)
			{
				await Task.Run(() => InProcessActivityStore.Delete(_inProcessActivity)).ConfigureAwait(false);
			}

			await base.DeleteInProcessActivityAsync().ConfigureAwait(false);

			// Nulling on the dispatcher makes the next read of InProcessActivity build a fresh
			// record.
			await global::FenraVel.Common.Services.GlobalServices.DispatcherService.BeginInvoke(() => InProcessActivity = null).ConfigureAwait(false);
		}
		#endregion
		
		private void CleanUpActivityAndTimers()
		{
			AddNewActivity = null;

			// Kill off old timers
			SessionTimer.PropertyChanged -= TimerPropertyChanged;
			SessionTimer = null;
		}

		private void ConfigurePropertiesToSync()
		{
			// Collects the names of the OralCare runtime properties marked with
			// DataMemberAttribute, leaving out Comment.
			var propertiesToSync = typeof(OralCare).GetRuntimeProperties()                                      // Select only DataMember annotated properties   
									  .Where(prop => prop.IsDefined(typeof(DataMemberAttribute), true))     // for syncing to FenraVel Cloud
									  .Select(p => p.Name)                                                  // selecting by extracting the property NAMES.
									  .Where( p => p != "Comment")		// Exclude comments - localized							  
									  .ToList();

			// Set the property to sync
			PropertiesToSyncToCloud = propertiesToSync;
		}
	}
}
