namespace FenraVel.Common.PCL.ViewModels.BabyCare
{
	#region Using Directives

	using System;
	using System.Linq;
	using System.Reflection;
	using System.Threading;
	using System.Threading.Tasks;

	using FenraVel.Common.PCL.ViewModels.ReferenceData.BabyCare;
	using FenraVel.Common.Services;
	using FenraVel.Contracts.Services.Navigation;
	using FenraVel.Contracts.Services.Stores.Activity;
	using FenraVel.Contracts.Services.Stores.InProcessActivity;
	using FenraVel.Models.BabyCare;
	using FenraVel.Models.Controls;
	using FenraVel.Models.Controls.Enums;
	using FenraVel.Models.InProcessActivity;
	using FenraVel.Resx.Shared.Activity;
	using FenraVel.Resx.Shared.ActivityTimer;
	using FenraVel.ViewModels.Base;

	#endregion Using Directives

	/// <summary>
	/// Represents the view model for Playtime.
	/// </summary>
	public class PlaytimeViewModel : ChildActivityWithInProcessViewModel<Playtime, InProcessPlaytime>
	{
		#region Fields

		/// <summary>
		/// Created on first read of SessionTimer and replaced when a stored in-process entry is
		/// loaded; set to null after a save or cancel so the next read starts a fresh timer.
		/// </summary>
		private ActivityTimer _sessionTimer;
		private InProcessPlaytime _inProcessActivity;
		/// <summary>
		/// Holds the source for the one pending delayed save. Each new save request swaps in its
		/// own source and cancels the previous one, so only the latest request within the delay
		/// window writes.
		/// </summary>
		private CancellationTokenSource _saveIpaCts;
		/// <summary>
		/// Set once the first background save goes through. From then on, saves continue even if
		/// the entry looks untouched again, so the stored copy can still be updated.
		/// </summary>
		private bool _wasInProcessSaved;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PlaytimeViewModel"/> class.
		/// </summary>
		/// <param name="navigationService">
		/// Indirectly allows this view model to request navigation.
		/// </param>
		/// <param name="activityStore">
		/// A store used for accessing data (locally and/or remotely) for the activity this ViewModel
		/// represents.
		/// </param>
		/// <param name="inProcessActivityStore">
		/// A store used for accessing data (locally and/or remotely) for the in-process activity
		/// this ViewModel represents.
		/// </param>
		public PlaytimeViewModel(
				INavigationService navigationService,
				IChildActivityStore<Playtime> activityStore,
				IInProcessChildActivityStore<InProcessPlaytime, Playtime> inProcessActivityStore,
				PlaytimeTypeViewModel playtimeTypeViewModel) :
			base(navigationService, activityStore, inProcessActivityStore, GlobalConstants.IconPaths.BabyCare.Playtime)
		{
			IsBabyCare = true;

			PlaytimeTypeViewModel = playtimeTypeViewModel;

			ConfigurePropertiesToSync();
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets a view model for playtime types.
		/// </summary>
		public PlaytimeTypeViewModel PlaytimeTypeViewModel
		{
			get;
		}

		/// <summary>
		/// Gets or sets a <see cref="ActivityTimer"/> for timing the length of this session
		/// </summary>
		public ActivityTimer SessionTimer
		{
			get
			{
				if (_sessionTimer == null)
				{
					// Lazily built with IsAlive set and TimerPropertyChanged attached. Because of
					// this, CleanUpActivityAndTimers can set the field to null and the next read
					// returns a new, hooked-up timer.
					_sessionTimer = new ActivityTimer
					{
						IsAlive = true,
						TypeEnum = TimerTypeEnum.Playtime,
					};

					_sessionTimer.PropertyChanged += TimerPropertyChanged;
				}

				return _sessionTimer;
			}

			set
			{
				if (_sessionTimer == value)
				{
					return;
				}

				if (_sessionTimer != null)
				{
					// Detach from the old timer before replacing it, so a discarded timer can no
					// longer send changes to this view model.
					_sessionTimer.PropertyChanged -= TimerPropertyChanged;
				}

				_sessionTimer = value;

				if (_sessionTimer != null)
				{
					// A timer that is assigned from outside, such as one restored from storage, is
					// marked alive and hooked up the same way as one created here.
					_sessionTimer.IsAlive = true;
					_sessionTimer.PropertyChanged += TimerPropertyChanged;
				}

				RaisePropertyChanged(nameof(SessionTimer));
			}
		}

		/// <summary>
		/// Gets or sets the in-process activity this view model is tracking.
		/// </summary>
		public InProcessPlaytime InProcessActivity
		{
			get
			{
				// The first read builds an entry with a new Id that wraps the current
				// AddNewActivity and SessionTimer. Reading this property therefore has a side
				// effect and never returns null.
				return _inProcessActivity ??
					(_inProcessActivity = new InProcessPlaytime
					{
						Id = Guid.NewGuid(),
						Activity = AddNewActivity,
						SessionTimer = SessionTimer,
					});
			}

			set
			{
				if (value == _inProcessActivity)
				{
					return;
				}

				_inProcessActivity = value;

				RaisePropertyChanged(nameof(InProcessActivity));
			}
		}

		#endregion Properties

		#region Methods

		/// <inheritdoc />
		protected override bool ShouldTimerBeLinkedToNewActivityOccurredDate(BaseTimer timer)
		{
			return timer == SessionTimer;
		}

		/// <inheritdoc />
		public override void CancelNewActivity()
		{
			// Cancelling is refused while the timer runs. The user gets a message and nothing is
			// discarded.
			if (SessionTimer.StateEnum == TimerStateEnum.Running)
			{
				GlobalServices.NotificationService
					.DisplayMessage(
						Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Message,
						Locale_ActivityTimer.Notification_CancelWhileTimerRunning_Caption);

				return;
			}

			// If time has been recorded, confirmation is required before discarding. Cleanup only
			// runs in the callback when the yes label comes back.
			if (SessionTimer.CurrentSessionLength.TotalSeconds != 0)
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
							// The base cancel runs before cleanup, so it still sees the activity
							// and timer.
							base.CancelNewActivity();

							CleanUpActivityAndTimers();
						}
					});
				return;
			}

			base.CancelNewActivity();

			CleanUpActivityAndTimers();
		}

		/// <inheritdoc />
		public override async Task SaveNewActivityAsync()
		{
			// Saving while the timer runs needs the save label. Any other reply, including
			// dismissing the prompt, leaves the timer running and saves nothing.
			if (SessionTimer.StateEnum == TimerStateEnum.Running)
			{
				var response = await GlobalServices
					.NotificationService
					.DisplayMessageWithPromptAsync(
						Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Caption,
						Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_Message,
						new[] { Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel, Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_CancelButtonLabel });

				if (response != Locale_ActivityTimer.Prompt_SaveWhileTimerRunning_SaveButtonLabel)
				{
					return;
				}

				// The timer is stopped before its length is read, so the stored length matches the
				// moment of saving.
				SessionTimer.StateEnum = TimerStateEnum.Stopped;
			}

			// The length is truncated to whole seconds and stored as non-negative. For example,
			// 90.7 s becomes 90, and -5 s becomes 5.
			AddNewActivity.SessionLengthInSeconds = Math.Abs((int)SessionTimer.CurrentSessionLength.TotalSeconds);

			// The saving flag is raised before the base save, so any delayed in-process save that
			// is still pending will skip writing.
			SetIsSavingNewFlag(true);

			await base.SaveNewActivityAsync().ConfigureAwait(false);
		}

		/// <inheritdoc />
		public override async Task SaveActivityCompleted(Playtime activity, Guid id, bool wasNew)
		{
			await base.SaveActivityCompleted(activity, id, wasNew);

			// Only a newly added entry clears the working activity and timer. Edits to an existing
			// entry keep them.
			if (!wasNew)
			{
				return;
			}

			CleanUpActivityAndTimers();
		}

		/// <inheritdoc />
		public override async Task LoadInProcessActivityAsync()
		{
			// Loading from the store runs off the calling thread. Its result then replaces the
			// entry, the activity and the timer, in that order.
			var loadedIpa = await Task
				.Run(
					() =>
					{
						return InProcessActivityStore.LoadByChildId(
							GlobalSettings.AppSettings.SelectedChild.ChildId);
					});

			if (loadedIpa != null)
			{
				InProcessActivity = loadedIpa;
				AddNewActivity = loadedIpa.Activity;
				// Assigning the timer here goes through the setter, which detaches the old timer
				// and hooks up the loaded one.
				SessionTimer = loadedIpa.SessionTimer;

				ActiveInProcessActivityWasLoaded();
			}
			else if (InProcessActivity == null)
			{
				// If InProcessActivity is null or empty we're going to create a new one
				// for this-in-process session by assigning the property. We want to
				// prevent future IPA-related tasks from creating one because we could
				// end up with two new ones being created.
				InProcessActivity = InProcessActivity;
			}

			await base.LoadInProcessActivityAsync().ConfigureAwait(false);
		}

		/// <inheritdoc />
		public override async Task SaveInProcessActivityAsync()
		{
			// While a save or cancel of the new activity is under way, no in-process save is
			// started, because it could bring back an entry that is being finished or discarded.
			if (_isSavingNewActivity || _isCancellingNewActivity)
			{
				return;
			}

			var newSource = new CancellationTokenSource();

			// Exchange swaps the source atomically, so two overlapping calls each cancel exactly
			// the source they replaced.
			var previousSource = Interlocked.Exchange(ref _saveIpaCts, newSource);

			if (previousSource != null)
			{
				try
				{
					// Cancelling only sets the flag that the older request checks after its delay.
					// That request still owns its source and disposes it in
					// Clear_saveIpaCtsIfNeeded.
					previousSource.Cancel();
				}
				catch (Exception e)
				{
					GlobalServices
						.Analytics
						.TrackKnownErrorEvent(
							$"{TypeOfActivity}-SaveInProcessActivityAsync.FirstCancel",
							e);
				}
				previousSource.Dispose();
			}

			var token = newSource.Token;

			// Note that we're capturing in a local because otherwise 'InProcessActivity'
			// would be accessed from two threads at the same time.
			var inProcessActivity = InProcessActivity;
			
			await Task
				.Run(
					async () =>
					{
						try
						{
							// Since we don't want to save the IPA immediately, we will delay it
							// for 500ms - a half a second. This means that if the user continues
							// adding data we won't waste our time as much and block the UI thread.
							// This also sets up the ability to cancel the save should the user also cancel.
							await Task
								.Delay(500)
								.ConfigureAwait(false);

							// All conditions are checked again after the delay, since a save or
							// cancel may have started meanwhile. An entry that has never been
							// touched, with no time, no comment and no earlier save, is not
							// stored.
							if (token.IsCancellationRequested ||
								_isSavingNewActivity ||
								_isCancellingNewActivity ||
								(IsNewActivity() && !_wasInProcessSaved && !TimerHasBeenStoppedOrReloaded))
							{
								Clear_saveIpaCtsIfNeeded(
									newSource,
									$"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-1");

								return;
							}

							// The flag is set before the store write, so later requests keep
							// saving even if this entry later looks untouched again.
							_wasInProcessSaved = true;

							InProcessActivityStore.Save(inProcessActivity, false);

							await base
								.SaveInProcessActivityAsync()
								.ConfigureAwait(false);

							Clear_saveIpaCtsIfNeeded(
								newSource,
								$"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-3");
						}
						catch (Exception e)
						{
							Clear_saveIpaCtsIfNeeded(
								newSource,
								$"{TypeOfActivity}-SaveInProcessActivityAsync.CompareExchange-4");

							GlobalServices
								.Analytics
								.TrackKnownErrorEvent(
									$"{TypeOfActivity}-SaveInProcessActivityAsync",
									e);
						}
					})
				.ConfigureAwait(false);
		}

		/// <summary>
		/// Clears the <see cref="_saveIpaCts"/> source if it hasn't already been cleared
		/// (possibly by another thread).
		/// </summary>
		/// <param name="sourceToClear">
		/// The source to clear (and dispose).
		/// </param>
		/// <param name="callingSource">
		/// The calling source - to be added to analytics.
		/// </param>
		private void Clear_saveIpaCtsIfNeeded(CancellationTokenSource sourceToClear, string callingSource)
		{
			// Reset the field only if it still holds this request's source. CompareExchange keeps
			// a newer request's source from being wiped out between the check and the write.
			if (_saveIpaCts == sourceToClear)
			{
				try
				{
					Interlocked
						.CompareExchange(
							ref _saveIpaCts,
							null,
							sourceToClear);
				}
				catch (NullReferenceException e)
				{
					GlobalServices
						.Analytics
						.TrackKnownErrorEvent(
							$"{callingSource}-1",
							e);
				}
				catch (Exception e)
				{
					GlobalServices
						.Analytics
						.TrackKnownErrorEvent(
							$"{callingSource}-2",
							e);
				}
			}

			// The source is always disposed, whether or not the field still pointed to it.
			sourceToClear.Dispose();
		}

		/// <summary>
		/// A helper method that calculates if this is a completely new activity (no changes
		/// made) or not.
		/// </summary>
		/// <returns>
		/// <code>true</code> if the current 'add new' activity is new.
		/// </returns>
		private bool IsNewActivity()
		{
			// An entry counts as new only if the timer has never started, no earlier session time
			// exists, and the comment is empty or whitespace.
			if (SessionTimer.StateEnum == TimerStateEnum.New &&
				SessionTimer.PreviousSessionLength.Ticks == 0)
			{
				return string.IsNullOrWhiteSpace(AddNewActivity.Comment);
			}

			return false;
		}

		/// <inheritdoc />
		public override async Task DeleteInProcessActivityAsync()
		{
			// The field is read directly because the getter would create and return a new entry
			// instead of null.
			if (_inProcessActivity != null)
			{
				// This is done in its own task to prevent a hang/crash from taking down the app.
				await Task
					.Run(() =>
					{
						return InProcessActivityStore.Delete(_inProcessActivity, false);
					})
					.ConfigureAwait(false);
			}

			await base
				.DeleteInProcessActivityAsync()
				.ConfigureAwait(false);

			// Clearing runs through the dispatcher. The next read of InProcessActivity will then
			// create a fresh entry with a new Id.
			await GlobalServices
				.DispatcherService
				.BeginInvoke(() =>
				{
					InProcessActivity = null;
				})
				.ConfigureAwait(false);
		}

		/// <summary>
		/// Cleans up activity and timer properties.
		/// </summary>
		private void CleanUpActivityAndTimers()
		{
			AddNewActivity = null;
			// The handler is detached before the setter runs. Since the setter detaches it again,
			// this relies on removing a handler that is no longer attached doing nothing.
			SessionTimer.PropertyChanged -= TimerPropertyChanged;
			SessionTimer = null;
		}

		/// <summary>
		/// Configures member properties on the Playtime type that should sync to the cloud.
		/// </summary>
		private void ConfigurePropertiesToSync()
		{
			// Every DataMember property of Playtime, inherited ones included, is synced to the
			// cloud except Comment.
			var newPropertiesToSyncToCloud = typeof(Playtime)
				.GetRuntimeProperties()
				.Where(prop => prop.IsDefined(typeof(System.Runtime.Serialization.DataMemberAttribute), true))
				.Select(p => p.Name)
				.Where(p => p != nameof(Playtime.Comment))
				.ToList();

			PropertiesToSyncToCloud = newPropertiesToSyncToCloud;
		}

		#endregion Methods
	}
}
