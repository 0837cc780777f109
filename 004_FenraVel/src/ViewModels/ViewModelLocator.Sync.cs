/*
 * Runs the app's background synchronisation with the server: it registers or updates this device's
 * info, does a full sync after building a new sync engine, and runs targeted syncs of shares,
 * activities, in-process activities and events. Only one sync runs at a time. Each entry point
 * polls every 500 ms until the network is up and TryClaimSync wins the interlocked claim, sets the
 * busy flag, runs its work through LongRunningTaskService, then clears the flag, which also
 * releases the claim. Results go out as Messenger messages so screens refresh. The resume path
 * claims once, then calls the three targeted syncs in resume mode so they skip claiming and flag
 * handling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Contracts.Services;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.UpdateManager;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.DataServiceClient;
using FenraVel.Models.Setting;
using FenraVel.ViewModels.Messages;
using MainSettingsResx = FenraVel.Resx.Settings.Main;

namespace FenraVel.ViewModels
{
	public partial class ViewModelLocator : INotifyPropertyChanged
	{
		/// <summary>
		/// Copies the current device details into the stored device info and registers them with
		/// the server. It creates a record when no server id is known yet and updates the existing
		/// record otherwise. Only a successful call marks the record synced, stores the id the
		/// server returned and persists the settings.
		/// </summary>
		private static async Task CreateUpdateDeviceInfo()
		{
			var deviceInfo = GlobalSettings.AppSettings.DeviceInfo;

			// Cleared before any check, so every early return below (no network, no InstanceId,
			// server error) leaves the record marked unsynced.
			deviceInfo.HasBeenSycned = false;
      
			if (!ContainerLocator.Container.Resolve<IDeviceInfoService>().IsNetworkAvailable)
			{
				return;
			}

			deviceInfo.Name = GlobalServices.DeviceInfoService.Model;
			deviceInfo.Manufacturer = GlobalServices.DeviceInfoService.Manufacturer;
			deviceInfo.OS = GlobalServices.DeviceInfoService.OS;
			deviceInfo.OSVersion = GlobalServices.DeviceInfoService.OSVersion;
			deviceInfo.Locale = GlobalServices.DeviceInfoService.Locale;
			deviceInfo.TimeZoneRegion = GlobalServices.DeviceInfoService.TimeZoneRegion;
			deviceInfo.TimeZoneOffset = GlobalServices.DeviceInfoService.TimeZoneOffset;

			// No Instance Id to work with so return and exit
			if (deviceInfo.InstanceId == null)
			{
				return;
			}

			DeviceInfo serverDeviceInfo;

			try
			{
				// Guid.Empty means the server has never assigned an id, so the create call, which
				// also takes the user id, is used. Otherwise the existing server record is
				// updated.
				if (deviceInfo.DeviceInfoId == Guid.Empty)
				{
					serverDeviceInfo =
						await
						GlobalServices.RegistrationService.CreateDeviceInfo(deviceInfo, SendAnalytics, GlobalSettings.AppSettings.UserAccount.UserId)
						.ConfigureAwait(false);
				}
				else
				{
					serverDeviceInfo =
						await GlobalServices.RegistrationService.UpdateDeviceInfo(deviceInfo, SendAnalytics).ConfigureAwait(false);
				}
			}
			catch (Exception ex)
			{
				// The property records which branch failed; returning here leaves HasBeenSycned
				// false and DeviceInfoId unchanged.
				TrackSyncingError("CreateUpdateDeviceInfo", ex,
					new Dictionary<string, string> { { "IsNullDeviceInfoId", (deviceInfo.DeviceInfoId == Guid.Empty).ToString() } });

				return;
			}

			deviceInfo.HasBeenSycned = true;
			// After a create this adopts the server-assigned id, so the next call takes the update
			// branch.
			deviceInfo.DeviceInfoId = serverDeviceInfo.DeviceInfoId;
			GlobalSettings.AppSettings.SaveDeviceInfo();
		}

		/// <summary>
		/// Replaces the sync engine, then runs a full sync in a fixed order: policy acceptances and
		/// family settings, shares, the pumping migration check, milk bank, activities, in-process
		/// activities, events, marketing and live events. Any exception stops the remaining steps
		/// and skips every UI notification.
		/// </summary>
		private static async Task CreateSyncEngineAndPerformSync()
		{
			CreateSyncEngine();

			// Declared outside the try so the dispatcher lambda can read them; the catch returns,
			// so they are only read after all four have been assigned.
			bool localShareDataUpdated;
			bool localActivitiesUpdated;
			bool localEventsUpdated;
			bool localInProcessActivitiesUpdated;

			try
			{
				var appSettings = GlobalSettings.AppSettings;
				var policyAcceptanceStore = ContainerLocator.Container.Resolve<FenraVel.Common.PCL.Contracts.Services.Stores.IEntityStore<PolicyAcceptance>>();
				// Each global store is first pulled from the server, then its local changes are
				// pushed.
				await GlobalServices.SyncEngine.GetAndProcessGlobalEntitiesFromServer(policyAcceptanceStore).ConfigureAwait(false);
				await GlobalServices.SyncEngine.SendEntitiesToCloudAsync(policyAcceptanceStore).ConfigureAwait(false);

				var familySettingsStore = ContainerLocator.Container.Resolve<FenraVel.Common.PCL.Common.Services.Store.Settings.IFamilySettingsStore>();
				await GlobalServices.SyncEngine.GetAndProcessGlobalEntitiesFromServer(familySettingsStore).ConfigureAwait(false);
				await GlobalServices.SyncEngine.SendEntitiesToCloudAsync(familySettingsStore).ConfigureAwait(false);

				var shareDataUpdated = await GlobalServices.SyncEngine.SyncShares().ConfigureAwait(false);
				localShareDataUpdated = shareDataUpdated;

				// Makes sure that if for some reason migration didn't occur correctly we'll migrate the pumping holding area
				if (appSettings.IsPumpingMigrationRequired)
				{
					// If the server still holds unassigned pumping activities, the user is asked
					// to pick a family when no target is saved; otherwise they are migrated to the
					// saved family. The required flag is cleared only when the server reports
					// none, so this check repeats on later syncs until the holding area is empty.
					if (await GlobalServices.SyncEngine.GetHasUnassignedPumpingActivitiesFromServer())
					{
						var familyId = appSettings.MigratePumpingToFamilyId;

						if (familyId == null)
						{
							Messenger.Default.Send(new DisplayMigrateUnassignedPumpingToFamilyMessage());
						}
						else
						{
							await ContainerLocator.Container.Resolve<IUpdateManager>().MigrateUnassignedPumpingToFamily(familyId.Value);
						}
					}
					else
					{
						// You can remove this now, there is nothing in there
						appSettings.IsPumpingMigrationRequired = false;
					}
				}
        
				// Milk bank state is synced for every family before activities.
				await SyncMilkBank().ConfigureAwait(false);

				var activitiesUpdated = await GlobalServices.SyncEngine.SyncActivities().ConfigureAwait(false);
				localActivitiesUpdated = activitiesUpdated;

				var inProcessActivitiesUpdated =
					await GlobalServices.SyncEngine.SyncInProcessActivities().ConfigureAwait(false);
				localInProcessActivitiesUpdated = inProcessActivitiesUpdated;

				var eventsUpdated = await GlobalServices.ReminderEngine.SyncEventsWithServer().ConfigureAwait(false);

				localEventsUpdated = eventsUpdated;

				// Marketing Syncinc
				await GlobalServices.MarketingEngine.SyncThenProcessCampaigns().ConfigureAwait(false);
				await GlobalServices.SyncEngine.SyncMarketingTags().ConfigureAwait(false);

				// Get Live Events
				await GlobalServices.SyncEngine.SyncLiveEvents().ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				TrackSyncingError("CreateSyncEngineAndPerformSync", ex);
				GlobalServices.Analytics.TrackError(ex, "Method", "CreateSyncEngineAndPerformSync", true);
				
				return;
			}

			// Messages are posted on the UI dispatcher in order: share changes, then a general
			// refresh if activities, events or IPAs changed, then the IPA message with indicator
			// and list refresh. For example, if only IPAs changed, both NewData and NewIPA
			// messages are sent.
			GlobalServices.DispatcherService.BeginInvoke(async () =>
			{
				// Next batch of updates
				if (localShareDataUpdated)
				{
					Messenger.Default.Send(new FamilyChildDataReceivedFromServerMessage());
				}

				// Update the list with new data
				if (localActivitiesUpdated || localEventsUpdated || localInProcessActivitiesUpdated)
				{
					Messenger.Default.Send(new NewDataReceivedFromServerMessage());
				}

				if (localInProcessActivitiesUpdated)
				{
					Messenger.Default.Send(new NewIPAReceivedFromServerMessage());
					await GlobalServices.InProcessIndicatorService.RefreshIndicators();
					
					InProcessActivityContainer.UpdateInProcessActivityList();
				}
			});
		}

		/// <summary>
		/// Syncs each non-null family's milk bank one after another over a ToList snapshot; a null
		/// or empty Families list does nothing. An exception from one family stops the rest and
		/// propagates to the caller.
		/// </summary>
		private static async Task SyncMilkBank()
		{
			var families = GlobalSettings.AppSettings.UserAccount.Families;

      if (families != null && families.Count > 0)
      {
        foreach (var family in families.Where(f => f != null).ToList())
        {
          await GetMilkBankStateManager(family.FamilyId).SyncMilkBankWithServer().ConfigureAwait(false);
        }
      }
		}

		/// <summary>
		/// Built from the current settings, instance id and session id. Callers treat a null
		/// SyncEngine as a sign that initial syncing still has to run.
		/// </summary>
		public static void CreateSyncEngine()
		{
			GlobalServices.SyncEngine = new SyncEngine(GlobalSettings.AppSettings, ContainerLocator,
				GlobalSettings.AppSettings.DeviceInfo.InstanceId, GlobalSettings.AppSettings.UserAccount.SessionId);
		}

		/// <summary>
		/// Clearing the flag also releases the interlocked claim, so every path that sets it true
		/// must end with a false call. When the flag update is dispatched, a waiting caller may
		/// still see IsBusySyncing true and simply retries on its next 500 ms poll.
		/// </summary>
		private static void SetIsBusySyncingFlag(bool isSyncing)
		{
			if (!isSyncing)
			{
				ReleaseSyncClaim();
			}

			// We have to make sure that we set this on the UI Thread
			if (GlobalServices.DispatcherService.CheckAccess())
			{
				GlobalSettings.AppSettings.IsBusySyncing = isSyncing;
			}
			else
			{
				GlobalServices.DispatcherService.BeginInvoke(() => GlobalSettings.AppSettings.IsBusySyncing = isSyncing);
			}
		}

		/// <summary>
		/// 0 when free, 1 when claimed; it changes only through Interlocked calls, so two threads
		/// cannot both claim it.
		/// </summary>
		private static int _syncClaim;

		private static bool TryClaimSync()
		{
			// Both must hold: the busy flag is false and the compare-exchange swaps 0 to 1. When
			// busy, short-circuiting skips the exchange, so the claim is left untouched.
			return !GlobalSettings.AppSettings.IsBusySyncing && Interlocked.CompareExchange(ref _syncClaim, 1, 0) == 0;
		}

		private static void ReleaseSyncClaim()
		{
			Interlocked.Exchange(ref _syncClaim, 0);
		}

		/// <summary>
		/// Syncs only shares. Demo builds skip it. With displayError and no network, the user is
		/// told and nothing is queued; otherwise the call waits for network and the claim. When no
		/// sync engine exists yet, it hands over to initial syncing instead.
		/// </summary>
		public static async Task SyncSharesAsync(bool displayError = false)
		{
			if (GlobalSettings.IsDemoVersion)
			{
				return;
			}

			if ((displayError) && (GlobalServices.DeviceInfoService != null) &&
				!GlobalServices.DeviceInfoService.IsNetworkAvailable)
			{
				GlobalServices.NotificationService.DisplayMessage(MainSettingsResx.Locale_MainSettings.Notification_NoNetworkAvailable_Message, MainSettingsResx.Locale_MainSettings.Notification_NoNetworkAvailable_Caption);

				return;
			}

			// At most one share request waits at a time; further requests are dropped while one is
			// queued or while initial syncing is waiting.
			if ((_isWaitingToSyncShares) || (_isWaitingToCheckAndPeformInitialSyncing))
			{
				return;
			}

			// This is in a while loop to make sure that even if a new data update request comes in we wait for the previous to finish data update
			while ((GlobalServices.DeviceInfoService == null) || (!GlobalServices.DeviceInfoService.IsNetworkAvailable) ||
				(!TryClaimSync()))
			{
				_isWaitingToSyncShares = true;
				await Task.Delay(TimeSpan.FromMilliseconds(500)).ConfigureAwait(false);
			}

			_isWaitingToSyncShares = false;

			if (GlobalServices.SyncEngine == null)
			{
				// The claim is given back before delegating, since no busy flag has been set on
				// this path and nothing else would release it.
				ReleaseSyncClaim();
				await CheckAndPeformInitialSyncingAsync(displayError, false).ConfigureAwait(false);
				return;
			}

			SetIsBusySyncingFlag(true);

			try
			{
				// Task.Run starts the work at once; LongRunningTaskService is given the already
				// running task to await.
				await GlobalServices.LongRunningTaskService.Run(Task.Run(async () =>
				{
					var shareDataUpdated = await GlobalServices.SyncEngine.SyncShares().ConfigureAwait(false);

					// Update the screen with new data
					if (shareDataUpdated)
					{
						// Causes Main object to be reset
						Messenger.Default.Send(new FamilyChildDataReceivedFromServerMessage());
					}
				})).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				TrackSyncingError("SyncSharesAsync", ex);
				// The flag, and with it the claim, is cleared before any error is shown, so a
				// failure does not leave later syncs blocked.
				SetIsBusySyncingFlag(false);

				if (displayError)
				{
					DisplaySyncError(ex);
				}

				return;
			}

			SetIsBusySyncingFlag(false);
		}

		/// <summary>
		/// In resume mode the caller, SyncOnResume, already holds the claim and busy flag, so this
		/// method neither claims nor sets or clears them. It still waits for network.
		/// shouldSyncMilkBankFirstCallingFromResume runs the milk bank sync inside the background
		/// task before activities.
		/// </summary>
		public static async Task SyncActivities(bool displayError = false, bool shouldSyncMilkBankFirstCallingFromResume = false, bool isCalledFromResume = false)
		{
			if (GlobalSettings.IsDemoVersion)
			{
				return;
			}

			if ((displayError) && (GlobalServices.DeviceInfoService != null) && !GlobalServices.DeviceInfoService.IsNetworkAvailable)
			{
				GlobalServices.NotificationService.DisplayMessage(MainSettingsResx.Locale_MainSettings.Notification_NoNetworkAvailable_Message, MainSettingsResx.Locale_MainSettings.Notification_NoNetworkAvailable_Caption);

				return;
			}

			if ((_isWaitingToSyncActivities) || (_isWaitingToCheckAndPeformInitialSyncing))
			{
				return;
			}

			// This is in a while loop to make sure that even if a new data update request comes in we wait for the previous to finish data update
			while ((GlobalServices.DeviceInfoService == null) || (!GlobalServices.DeviceInfoService.IsNetworkAvailable) ||
				(!isCalledFromResume && !TryClaimSync()))
			{
				_isWaitingToSyncActivities = true;
				await Task.Delay(TimeSpan.FromMilliseconds(500)).ConfigureAwait(false);
			}

			_isWaitingToSyncActivities = false;

			if (GlobalServices.SyncEngine == null)
			{
				// Only a non-resume call owns the claim it would release here.
				if (!isCalledFromResume)
				{
					ReleaseSyncClaim();
				}
				await CheckAndPeformInitialSyncingAsync(displayError, false).ConfigureAwait(false);
				return;
			}

			if (!isCalledFromResume)
			{
				SetIsBusySyncingFlag(true); 
			}

			try
			{
				await GlobalServices.LongRunningTaskService.Run(Task.Run(async () =>
				{
					if (shouldSyncMilkBankFirstCallingFromResume)
					{
						await SyncMilkBank().ConfigureAwait(false);
					}

					var isNewDataPresent = await GlobalServices.SyncEngine.SyncActivities().ConfigureAwait(false);

					if (isNewDataPresent)
					{
						// Causes the activity list screen to be refreshed (one gets refreshed before this even starts when you do a manual refresh)
						Messenger.Default.Send(new NewDataReceivedFromServerMessage());
					}

					// Marketing tags and live events are synced only when the activity sync
					// completed without throwing.
					await GlobalServices.SyncEngine.SyncMarketingTags().ConfigureAwait(false);
					await GlobalServices.SyncEngine.SyncLiveEvents().ConfigureAwait(false);
				})).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// This catch is used to update the screens
				Messenger.Default.Send(new NewDataReceivedFromServerMessage());

				// Failures are reported twice: to the sync error event with all three flags and to
				// general analytics with the method name.
				var name = "SyncActivities";

				var properties = new Dictionary<string, string>()
				{
					{"displayError", displayError.ToString()},
					{"isCalledFromResume", isCalledFromResume.ToString()},
					{"shouldSyncMilkBankFirstCallingFromResume", shouldSyncMilkBankFirstCallingFromResume.ToString()}
				};

				TrackSyncingError(name, ex, properties);

				if (displayError)
				{
					DisplaySyncError(ex);
				}

				if (!isCalledFromResume)
				{
					SetIsBusySyncingFlag(false);
				}

				GlobalServices.Analytics.TrackError(ex, new Dictionary<string, string>()
					{
						{ "Method", "SyncActivities" },
						{ "displayError", displayError.ToString() },
						{ "shouldSyncMilkBankFirstCallingFromResume", shouldSyncMilkBankFirstCallingFromResume.ToString() }
					},
					true);

				return;
			}

			if (!isCalledFromResume)
			{
				SetIsBusySyncingFlag(false);
			}
		}

		/// <summary>
		/// Same waiting and claim pattern as SyncActivities, but it never shows a network or sync
		/// error to the user.
		/// </summary>
		public static async Task SyncInProcessActivities(bool isCalledFromResume = false)
		{
			if (GlobalSettings.IsDemoVersion)
			{
				return;
			}

			if ((_isWaitingToSyncInProcessActivities) || (_isWaitingToCheckAndPeformInitialSyncing))
			{
				return;
			}

			// This is in a while loop to make sure that even if a new data update request comes in we wait for the previous to finish data update.
			while ((GlobalServices.DeviceInfoService == null) || (!GlobalServices.DeviceInfoService.IsNetworkAvailable) ||
				(!isCalledFromResume && !TryClaimSync()))
			{
				_isWaitingToSyncInProcessActivities = true;
				await Task.Delay(TimeSpan.FromMilliseconds(500)).ConfigureAwait(false);
			}

			_isWaitingToSyncInProcessActivities = false;

			if (GlobalServices.SyncEngine == null)
			{
				if (!isCalledFromResume)
				{
					ReleaseSyncClaim();
				}
				await CheckAndPeformInitialSyncingAsync(false, false).ConfigureAwait(false);
				return;
			}

			if (!isCalledFromResume)
			{
				SetIsBusySyncingFlag(true);
			}

			try
			{
				await
					GlobalServices.LongRunningTaskService.Run(Task.Run(async () =>
					{
						var ipaDataUpdated = await GlobalServices.SyncEngine.SyncInProcessActivities().ConfigureAwait(false);

						// Update the screen with new data.
						if (ipaDataUpdated)
						{
							// Causes Main object to be reset.
							Messenger.Default.Send(new NewIPAReceivedFromServerMessage());
							// Indicators are refreshed only when the server returned IPA changes;
							// on failure the catch still sends both refresh messages.
							await GlobalServices.InProcessIndicatorService.RefreshIndicators();
						}
					})).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// Adding this here to update IPA data (alarm, indicators) in any case. 
				Messenger.Default.Send(new NewIPAReceivedFromServerMessage());
				Messenger.Default.Send(new NewDataReceivedFromServerMessage());

				var properties = new Dictionary<string, string>()
				{
					{"isCalledFromResume", isCalledFromResume.ToString() }
				};

				TrackSyncingError("SyncInProcessActivities", ex, properties);

				// Only a NullReferenceException also goes to general analytics; the method key is
				// added to the same dictionary after the sync error event has received it.
				if (ex is NullReferenceException)
				{
					properties.Add("method", "SyncInProcessActivities");
					GlobalServices.Analytics.TrackError(ex, properties, true);
				}

				if (!isCalledFromResume)
				{
					SetIsBusySyncingFlag(false);
				}

				return;
			}

			if (!isCalledFromResume)
			{
				SetIsBusySyncingFlag(false);
			}
		}

		/// <summary>
		/// Same pattern for reminder events, with ReminderEngine doing the server exchange.
		/// </summary>
		public static async Task SyncEventInfo(bool isCalledFromResume = false)
		{
			if (GlobalSettings.IsDemoVersion)
			{
				return;
			}

			if ((_isWaitingToSyncEventInfo) || (_isWaitingToCheckAndPeformInitialSyncing))
			{
				return;
			}

			// This is in a while loop to make sure that even if a new data update request comes in we wait for the previous to finish data update
			while ((GlobalServices.DeviceInfoService == null) || (!GlobalServices.DeviceInfoService.IsNetworkAvailable) ||
				(!isCalledFromResume && !TryClaimSync()))
			{
				_isWaitingToSyncEventInfo = true;
				await Task.Delay(TimeSpan.FromMilliseconds(500)).ConfigureAwait(false);
			}

			_isWaitingToSyncEventInfo = false;

			if (GlobalServices.SyncEngine == null)
			{
				if (!isCalledFromResume)
				{
					ReleaseSyncClaim();
				}
				await CheckAndPeformInitialSyncingAsync(false, false).ConfigureAwait(false);
				return;
			}

			if (!isCalledFromResume)
			{
				SetIsBusySyncingFlag(true);
			}

			try
			{
				await
					GlobalServices.LongRunningTaskService.Run(Task.Run(async () =>
					{
						var eventDataUpdated = await GlobalServices.ReminderEngine.SyncEventsWithServer().ConfigureAwait(false);

						// Update the screen with new data
						if (eventDataUpdated)
						{
							// This will trigger a NewDataReceivedAction in the bound store which will close the current list
							// and issue a new store read for the created/updated activity or share
							Messenger.Default.Send(new NewDataReceivedFromServerMessage());
						}
					})).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// Manually kick off the activities list refreshing itself to capture the alarm updating
				Messenger.Default.Send(new NewDataReceivedFromServerMessage());

				TrackSyncingError("SyncEventInfo", ex,
					new Dictionary<string, string>()
						{
							{"isCalledFromResume", isCalledFromResume.ToString()}
						});

				if (!isCalledFromResume)
				{
					SetIsBusySyncingFlag(false); 

				}

				return;
			}

			if (!isCalledFromResume)
			{
				SetIsBusySyncingFlag(false); 
			}
		}

		/// <summary>
		/// On resume sync Activities and Events info.
		/// </summary>
		public static async Task SyncOnResume()
		{
			// Unlike the other entry points there is no waiting flag, so every call keeps polling
			// until it gets the claim.
			while ((GlobalServices.DeviceInfoService == null) ||
				(GlobalServices.DeviceInfoService != null && !GlobalServices.DeviceInfoService.IsNetworkAvailable) ||
				(!TryClaimSync()))
			{
				await Task.Delay(TimeSpan.FromMilliseconds(500)).ConfigureAwait(false);
			}

			// Without an engine the claim is returned and initial syncing takes over; none of the
			// resume syncs run.
			if (GlobalServices.SyncEngine == null)
			{
				ReleaseSyncClaim();
				await CheckAndPeformInitialSyncingAsync(false, false).ConfigureAwait(false);
				return;
			}

			await GlobalServices.LongRunningTaskService.Run(Task.Run(async () =>
			{
				SetIsBusySyncingFlag(true);

				try
				{
					// No error display, milk bank first, resume mode; the three syncs run in
					// sequence under this method's single claim.
					await SyncActivities(false, true, true).ConfigureAwait(false);
					await SyncInProcessActivities(isCalledFromResume: true).ConfigureAwait(false);
					await SyncEventInfo(isCalledFromResume: true).ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					TrackSyncingError("SyncOnResume", ex);
				}

				// Also reached after the catch, so the busy flag and the claim are always released
				// when the resume sync ends.
				SetIsBusySyncingFlag(false);
			})).ConfigureAwait(false);
		}

		/// <summary>
		/// Passes a null property dictionary through when the caller gives none.
		/// </summary>
		static void TrackSyncingError(string region, Exception ex, Dictionary<string, string> properties = null)
		{
			GlobalServices.Analytics.TrackSyncingErrorEvent(region, ex, properties);
		}

		/// <summary>
		/// Lazily reads the stored DoNotSendAnalytics setting once and caches its inverse; for
		/// example, a stored true gives false. The setter updates the cache, persists the inverted
		/// value and starts a device info sync without awaiting it, so the setter returns before
		/// that sync ends.
		/// </summary>
		public static bool SendAnalytics
		{
			get
			{
				if (_sendAnalytics == null)
				{
					var settingDoNotSendAnalytics =
						ContainerLocator.Container.Resolve<IApplicationSettingsStore>()
							.LoadSettings<bool>("DoNotSendAnalytics");

					// Create a backing var and turn the check around

					_sendAnalytics = !settingDoNotSendAnalytics;
				}

				// An unset cache is treated as sending analytics.
				return _sendAnalytics == null || _sendAnalytics.Value;
			}

			set
			{
				_sendAnalytics = value;

				// Persist so we can refer to this before starting the device
				ContainerLocator.Container.Resolve<IApplicationSettingsStore>().SaveSettings("DoNotSendAnalytics", !value);

				// Update the server (it will start analytics up directly or hold off until the server registration is complete)
				SyncDeviceInfoAsync();
			}
		}

		/// <summary>
		/// Instance-level pass-through to the static property; it shares the same cache,
		/// persistence and device info sync.
		/// </summary>
		public bool SendAnalyticsNonStatic
		{
			get
			{
				return SendAnalytics;
			}
			set { SendAnalytics = value; }
		}
	}
}
