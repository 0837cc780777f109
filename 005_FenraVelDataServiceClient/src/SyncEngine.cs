/*
 * Synchronises locally stored data with a remote sync service: activities, generic entities,
 * family shares, in-progress activities, marketing tags and push registration. The constructor
 * resolves the sync service once and gives it the stored push installation id. Every later request
 * carries the session id and instance id held in fields. Activity sync pulls server changes first,
 * using a list of sync-info objects that the server refreshes and that reflection dispatches to
 * typed fetch methods, and then pushes local deletes, creates and updates. The application
 * settings object is the shared state that many methods read, change and save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Models.Setting.Marketing;
using FenraVel.DataServiceClient.Common;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Contracts.Services.Stores.ReferenceData;

namespace FenraVel.DataServiceClient
{
	using FenraVel.Common.PCL.Models.Setting.Sharing;
	using FenraVel.Contracts.Services.DeviceInfo;
	using FenraVel.DataServiceClient.Common.SyncInfo;
	using FenraVel.Models.Setting;
	using FenraVel.Models.Setting.DataStore;
	using FenraVel.Models.Setting.MilkBank;
	using FenraVel.Models.MilkBank;
	using FenraVel.Models.InProcessActivity.Base;
	using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
	using FenraVel.Models.ReferenceData.String;
    using FenraVel.Models.Event;
    using FenraVel.Models.DailyActivity;
	using FenraVel.Models.Base;

	public partial class SyncEngine : ISyncEngine
    {                      
        /// <summary>
        /// Container locator used to resolve services and stores on demand. Stores are resolved per
        /// call, keyed by family id, child settings or nothing, rather than cached in fields.
        /// </summary>
        private IContainerLocator _locator;
        private ApplicationSettings _appSettings;
        /// <summary>
        /// Instance id passed on almost every sync service call, together with the session id. The
        /// share, hidden-event, pumping, marketing-tag and push calls take only the session id.
        /// </summary>
        private string _instanceId;
        /// <summary>
        /// Session id sent as the first argument of every sync service call made here.
        /// </summary>
        private string _userSessionId { get; set; }
        /// <summary>
        /// Result of SyncActivities. It is reset to false at the start of each run and returned
        /// once both the pull and push phases have finished.
        /// </summary>
        private bool _newActivityDataRecieved;

        /// <summary>
        /// Single sync service resolved in the constructor and reused by every method, so the push
        /// installation id set on it applies to all later requests.
        /// </summary>
        private ISyncService _syncService;

        /// <summary>
        /// Stores the identifiers and settings before resolving the service, because the last
        /// constructor step reads the device info from the settings it was given.
        /// </summary>
        public SyncEngine(ApplicationSettings applicationSettings, IContainerLocator containerLocator, string instanceId, string userSessionId)
        {
            _instanceId = instanceId;
            _userSessionId = userSessionId;
            _appSettings = applicationSettings;
            _locator = containerLocator;
            _syncService = _locator.Container.Resolve<ISyncService>();

            // Seeds the service with the stored push installation id so it goes with requests from
            // the first call. RegisterForPushNotifications and UnRegisterForPushNotifications
            // change it later.
            _syncService.SetPushInstallationId(_appSettings.DeviceInfo.PushInstallationId);
        }       

        /// <summary>
        /// Returns false at once when there is no network, so a false result can mean either
        /// nothing new or no attempt at all. Otherwise it runs the pull phase, then the push phase,
        /// and then stamps and saves the device's last successful sync time.
        /// </summary>
        public async Task<bool> SyncActivities()
        {
            // Check to see if there is a network
            var deviceInfoService = _locator.Container.Resolve<IDeviceInfoService>();
            if (!deviceInfoService.IsNetworkAvailable)
            {
                return false;
            }						
												
            // Reset for every run so that a result left over from an earlier sync is never
            // returned.
            _newActivityDataRecieved = false; 
			
			// The pull phase runs before the push phase, as the note on the next call explains.
			await GetAndProcessCloudActivityData().ConfigureAwait(false);
            await SendAndProcessClientActivityData().ConfigureAwait(false); // Intentionally slightly later to reduce the number of additional records returned from the server
			
			// Local time, not UTC, is recorded. The helpers catch failures of individual items, so
			// those failures do not stop this stamp from being written.
			_appSettings.DeviceInfo.LastSuccessfulSyncOn = DateTime.Now;
			_appSettings.SaveDeviceInfo();

            return _newActivityDataRecieved;
        }

        #region Send Client Activity Data

        /// <summary>
        /// For each family, pushes the two family-level stores, then the 21 child-level stores of
        /// each active child. The set of types must match GenerateActivitySyncInfoList so that
        /// every type is both pulled and pushed. Each store is processed to completion before the
        /// next one starts, because every send is awaited in turn.
        /// </summary>
        private async Task SendAndProcessClientActivityData()
        {
            var userAccount = _appSettings.UserAccount;

            // Family-level stores are resolved by family id alone, so pumping and medicine-cabinet
            // changes are sent once per family, not once per child.
            foreach (var family in userAccount.Families)
            {
                // Pumping
                var pumpingStore = _locator.Container.Resolve<IFamilyActivityStore<Models.DailyActivity.Pumping>, Guid>(family.FamilyId);
                await SendActivityToCloud(pumpingStore).ConfigureAwait(false);

                // Medicine Cabinet
                var medicineCabinetStore = _locator.Container.Resolve<IFamilyActivityStore<Models.Health.MedicineCabinet>, Guid>(family.FamilyId);
                await SendActivityToCloud(medicineCabinetStore).ConfigureAwait(false);

                // Inactive children are skipped, so any pending changes in their stores stay
                // queued until the child is active again.
                var children = family.Children.Where(c => !c.IsInactive).ToList();
                foreach (var child in children)
                {
                    // One settings object carrying both the child id and the family id is built
                    // per child and reused to resolve all 21 child stores.
                    var childSettings = CreateStoreSettingsForChild(child);

                    // Bath Times
                    var bathTimeStore = _locator.Container.Resolve<IChildActivityStore<Models.BabyCare.BathTime>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(bathTimeStore).ConfigureAwait(false);

                    // Massage
                    var massageStore = _locator.Container.Resolve<IChildActivityStore<Models.BabyCare.Massage>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(massageStore).ConfigureAwait(false);

                    // Nail Clipping
                    var nailClippingStore = _locator.Container.Resolve<IChildActivityStore<Models.BabyCare.NailClipping>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(nailClippingStore).ConfigureAwait(false);

                    // Playtime
                    var playtimeStore = _locator.Container.Resolve<IChildActivityStore<Models.BabyCare.Playtime>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(playtimeStore).ConfigureAwait(false);

                    // Oral Care
                    var oralCareStore = _locator.Container.Resolve<IChildActivityStore<Models.BabyCare.OralCare>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(oralCareStore).ConfigureAwait(false);

                    // Outdoor
                    var outdoorStore = _locator.Container.Resolve<IChildActivityStore<Models.BabyCare.Outdoor>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(outdoorStore).ConfigureAwait(false);

                    // Reading
                    var readingStore = _locator.Container.Resolve<IChildActivityStore<Models.BabyCare.Reading>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(readingStore).ConfigureAwait(false);

                    // Bottle Feeding
                    var bottleFeedingStore = _locator.Container.Resolve<IChildActivityStore<Models.DailyActivity.BottleFeeding>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(bottleFeedingStore).ConfigureAwait(false);

                    // Breast Feeding
                    var breastFeedingStore = _locator.Container.Resolve<IChildActivityStore<Models.DailyActivity.BreastFeeding>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(breastFeedingStore).ConfigureAwait(false);

                    // Crying
                    var cryingStore = _locator.Container.Resolve<IChildActivityStore<Models.DailyActivity.Crying>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(cryingStore).ConfigureAwait(false);

                    // Diaper Change
                    var diaperChangeStore = _locator.Container.Resolve<IChildActivityStore<Models.DailyActivity.DiaperChange>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(diaperChangeStore).ConfigureAwait(false);

                    // Sleeping
                    var sleepingStore = _locator.Container.Resolve<IChildActivityStore<Models.DailyActivity.Sleeping>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(sleepingStore).ConfigureAwait(false);

                    // Solid Food Feeding
                    var solidFoodFeedingStore = _locator.Container.Resolve<IChildActivityStore<Models.DailyActivity.SolidFoodFeeding>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(solidFoodFeedingStore).ConfigureAwait(false);

                    // Tummy Time
                    var tummyTimeStore = _locator.Container.Resolve<IChildActivityStore<Models.DailyActivity.TummyTime>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(tummyTimeStore).ConfigureAwait(false);

                    // Allergy
                    var allergyTimeStore = _locator.Container.Resolve<IChildActivityStore<Models.Health.Allergy>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(allergyTimeStore).ConfigureAwait(false);

                    // Doctor Visit
                    var doctorVisitStore = _locator.Container.Resolve<IChildActivityStore<Models.Health.DoctorVisit>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(doctorVisitStore).ConfigureAwait(false);

                    // Illness
                    var illnessStore = _locator.Container.Resolve<IChildActivityStore<Models.Health.Illness>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(illnessStore).ConfigureAwait(false);

                    // Manual Vital Stat
                    var manualVitalStatStore = _locator.Container.Resolve<IChildActivityStore<Models.Health.ManualVitalStat>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(manualVitalStatStore).ConfigureAwait(false);

                    // Manual Vaccine
                    var manualVaccineStore = _locator.Container.Resolve<IChildActivityStore<Models.Health.ManualVaccine>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(manualVaccineStore).ConfigureAwait(false);

                    // Milestone
                    var milestoneStore = _locator.Container.Resolve<IChildActivityStore<Models.Health.Milestone>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(milestoneStore).ConfigureAwait(false);

                    // Supplement
                    var supplementStore = _locator.Container.Resolve<IChildActivityStore<Models.Health.Supplement>, ChildActivityStoreSettings>(childSettings);
                    await SendActivityToCloud(supplementStore).ConfigureAwait(false);                    
                }
            }
        }

        /// <summary>
        /// Sends the store's pending changes in the order deletes, creates, updates, one item at a
        /// time. A null list from the store is treated as nothing pending. Each item's outcome is
        /// handled by its own helper, so one failed item does not stop the rest.
        /// </summary>
        private async Task SendActivityToCloud<T>(IActivityStore<T> store) where T : IActivity, new()
        {
            var deleteActivityIds = store.GetDeleteActivityIdsToSync();
            if (deleteActivityIds != null)
            {
                foreach (var deleteActivityId in deleteActivityIds)
                {
                    await DeleteActivityInCloud(store, deleteActivityId).ConfigureAwait(false);
                }
            }

            // A create that the server rejects falls back to an update inside AddActivityInCloud,
            // so a record that already exists remotely can still be synced.
            var addedActivities = store.GetCreateOrUpdateActivitiesToSync(SyncActionEnum.Create);
            if (addedActivities != null)
            {
                foreach (T clientActivity in addedActivities)
                {
                    await AddActivityInCloud(store, clientActivity).ConfigureAwait(false);
                }
            }

            // Updates are fetched after creates have been processed. A create whose fallback
            // update also failed keeps its create record and is tried again next run.
            var updatedActivities = store.GetCreateOrUpdateActivitiesToSync(SyncActionEnum.Update);
            if (updatedActivities != null)
            {
                foreach (T clientActivity in updatedActivities)
                {
                    await UpdateActivityInCloud(store, clientActivity).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// A thrown exception leaves the response null, which counts as a failure just like an
        /// unsuccessful response. A failure routes the same activity to UpdateActivityInCloud,
        /// which clears the sync record if the update succeeds. If both fail, the record stays
        /// queued for the next run.
        /// </summary>
        private async Task AddActivityInCloud<T>(IActivityStore<T> store, T clientActivity) where T : IActivity
        {
            SyncResponse<T> syncResponse = null;
            try
            {
                syncResponse = await _syncService.AddEntity(_userSessionId, _instanceId, clientActivity).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            // If there is an issue adding the entity for some reason, try updating instead
            if (syncResponse == null || !syncResponse.IsSuccess)
            {
                await UpdateActivityInCloud(store, clientActivity).ConfigureAwait(false);
            }
            else
            {
                // Clearing the sync records by id removes this activity from every pending queue
                // of the store, so it is not sent again.
                store.DeleteSyncRecordsById(clientActivity.Id);
            }
        }

        /// <summary>
        /// Exceptions are swallowed into a null response. The sync record is cleared only on a
        /// successful response, so a failed update is retried on the next run and not within this
        /// one.
        /// </summary>
        private async Task UpdateActivityInCloud<T>(IActivityStore<T> store, T clientActivity) where T : IActivity            
        {
            SyncResponse<T> syncResponse = null;
            try
            {
                syncResponse = await _syncService.UpdateEntity(_userSessionId, _instanceId, clientActivity).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            if (syncResponse != null && syncResponse.IsSuccess)
            {
                store.DeleteSyncRecordsById(clientActivity.Id);
            }
        }

        /// <summary>
        /// Deletes by id, since the entity itself is already gone locally. The pending delete
        /// record is removed only when the server reports success.
        /// </summary>
        private async Task DeleteActivityInCloud<T>(IActivityStore<T> store, Guid activityId) where T : IActivity
        {
            SyncResponse<T> syncResponse = null;
            try
            {
                syncResponse = await _syncService.DeleteEntity<T>(_userSessionId, _instanceId, activityId).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            if (syncResponse != null && syncResponse.IsSuccess)
            {
                store.DeleteSyncRecordsById(activityId);
            }
        }
        #endregion Send Client Activity Data

        #region Get Cloud Activity Data

        /// <summary>
        /// Builds a sync-info entry for every activity type and owner, asks the server to refresh
        /// the entries, and fetches each entry not flagged DoNotPerformSync. The entries are held
        /// through a non-generic interface, so reflection closes the matching generic fetch method
        /// over the entry's activity type and reads the entry's store. Each fetch is awaited before
        /// the next one starts.
        /// </summary>
        private async Task GetAndProcessCloudActivityData()
        {
            var userAccount = _appSettings.UserAccount;

            var syncActivityList = GenerateActivitySyncInfoList(userAccount);

            // A failed refresh is only logged, and processing then continues with the entries'
            // flags as they were generated.
            await RefreshActivitySyncInfoListFromServer(userAccount.UserId, syncActivityList).ConfigureAwait(false);
           
            var filteredSyncActivityList = syncActivityList.Where(i => !i.DoNotPerformSync).ToList();
            foreach (var syncActivityData in filteredSyncActivityList)
            {
                switch (syncActivityData.ActivityType)
                {
                    case ActivityType.Child:
                        // The method is looked up by its name as a string, so renaming or
                        // overloading the private fetch method breaks this only at run time. The
                        // store property is read with GetDeclaredProperty, which finds it only
                        // when it is declared on the entry's own runtime type.
                        var childGenericMethod = typeof(SyncEngine).GetTypeInfo().GetDeclaredMethod("GetChildActivityFromCloud").MakeGenericMethod(syncActivityData.TypeOfActivity);
                        var childStore = syncActivityData.GetType().GetTypeInfo().GetDeclaredProperty("ActivityStore").GetValue(syncActivityData);
                        // Invoke returns the fetch method's Task as an object. The argument array
                        // must match the order of the fetch method's parameters, the owner id
                        // first and then the store.
                        await ((Task)childGenericMethod.Invoke(this, new object[] { syncActivityData.ChildId, childStore })).ConfigureAwait(false);
                        break;
                    case ActivityType.Family:
                        var familyGenericMethod = typeof(SyncEngine).GetTypeInfo().GetDeclaredMethod("GetFamilyActivityFromCloud").MakeGenericMethod(syncActivityData.TypeOfActivity);
                        var familyStore = syncActivityData.GetType().GetTypeInfo().GetDeclaredProperty("ActivityStore").GetValue(syncActivityData);
                        await ((Task)familyGenericMethod.Invoke(this, new object[] { syncActivityData.FamilyId, familyStore })).ConfigureAwait(false);
                        break;
                    case ActivityType.User:
                        var userGenericMethod = typeof(SyncEngine).GetTypeInfo().GetDeclaredMethod("GetUserActivityFromCloud").MakeGenericMethod(syncActivityData.TypeOfActivity);
                        var userStore = syncActivityData.GetType().GetTypeInfo().GetDeclaredProperty("ActivityStore").GetValue(syncActivityData);
                        // User-level entries are fetched with the account's user id, not with an
                        // id taken from the sync-info entry.
                        await ((Task)userGenericMethod.Invoke(this, new object[] { userAccount.UserId, userStore })).ConfigureAwait(false);
                        break;
                }
            }

        }

        /// <summary>
        /// Lets the service update the entries in place. Any exception is reported to analytics
        /// under this method's name and not rethrown. If no analytics service is registered, the
        /// error is dropped silently.
        /// </summary>
        private async Task RefreshActivitySyncInfoListFromServer(Guid userId, List<IActivitySyncInfo> syncActivityList)
        {
            try
            {
                await _syncService.RefreshActivitySyncInfoListFromServer(_userSessionId, _instanceId, userId, syncActivityList).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                var analytics = _locator.Container.Resolve<IAnalytics>();
                if (analytics == null) return;

                analytics.TrackSyncingErrorEvent("RefreshActivitySyncInfoListFromServer", ex, null);
            }
        }

        /// <summary>
        /// Adds two family-level entries per family and 21 child-level entries per active child,
        /// each paired with its menu item. For example, one family with two active children gives 2
        /// + 2 × 21 = 44 entries, and each leads to one fetch unless the refresh flags it.
        /// </summary>
        private List<IActivitySyncInfo> GenerateActivitySyncInfoList(User userAccount)
        {
            var activitySyncInfoList = new List<IActivitySyncInfo>();

            foreach (var family in userAccount.Families)
            {
                var children = family.Children.Where(c => !c.IsInactive).ToList();
                var familyId = family.FamilyId;

                // MedicineCabinet (FA)
                activitySyncInfoList.Add(new FamilyActivitySyncInfo<Models.Health.MedicineCabinet>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.MedicineCabinet, familyId));

                // Pumping (FA)
                activitySyncInfoList.Add(new FamilyActivitySyncInfo<Models.DailyActivity.Pumping>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Pumping, familyId));

                // Inactive children were filtered out above, matching the push side, so they are
                // neither pulled nor pushed.
                foreach (var child in children)
                {
                    // Child Level Activities (Child Required)
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.BabyCare.BathTime>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BathTime, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.BabyCare.Massage>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Massage, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.BabyCare.NailClipping>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.NailClipping, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.BabyCare.Playtime>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Playtime, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.BabyCare.OralCare>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.OralCare, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.BabyCare.Outdoor>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Outdoor, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.BabyCare.Reading>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Reading, child));

                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.DailyActivity.BottleFeeding>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BottleFeeding, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.DailyActivity.BreastFeeding>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BreastFeeding, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.DailyActivity.Crying>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Crying, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.DailyActivity.DiaperChange>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Diaper, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.DailyActivity.Sleeping>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Sleeping, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.DailyActivity.SolidFoodFeeding>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.SolidFoodFeeding, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.DailyActivity.TummyTime>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.TummyTime, child));

                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.Health.Allergy>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Allergy, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.Health.DoctorVisit>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.DoctorVisit, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.Health.Illness>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Illness, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.Health.ManualVitalStat>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.ManualVitalStat, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.Health.ManualVaccine>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.ManualVaccine, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.Health.Milestone>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Milestone, child));
                    activitySyncInfoList.Add(new ChildActivitySyncInfo<Models.Health.Supplement>(_locator, global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Supplement, child));
                }
            }            
            return activitySyncInfoList;
        }

        /// <summary>
        /// Requests the child's changes since the store's last-synced time. A thrown exception or
        /// an unsuccessful response leaves the store untouched, so the next run asks for the same
        /// window again. A successful response is handed to ProcessActivitiesFromServer
        /// synchronously.
        /// </summary>
        private async Task GetChildActivityFromCloud<T>(Guid childId, IChildActivityStore<T> store) where T : IChildActivity
        {
            SyncQueryResponse<T> queryResponse = null;
            try
            {
                queryResponse = await _syncService.GetChildActivities<T>(_userSessionId, _instanceId, store.LastSyncedOn, childId).ConfigureAwait(false);
                
            }
            catch (Exception)
            {
            }
            if (queryResponse != null && queryResponse.IsSuccess)
            {
                ProcessActivitiesFromServer<T>(queryResponse, store);
            }
        }

        /// <summary>
        /// Family-level counterpart of the child fetch. It queries by family id from the store's
        /// last-synced time and applies only successful responses.
        /// </summary>
        private async Task GetFamilyActivityFromCloud<T>(Guid familyId, IFamilyActivityStore<T> store) where T : IFamilyActivity
        {
            SyncQueryResponse<T> queryResponse = null;
            try
            {
                queryResponse = await _syncService.GetFamilyActivities<T>(_userSessionId, _instanceId, store.LastSyncedOn, familyId).ConfigureAwait(false);

            }
            catch (Exception)
            {
            }
            if (queryResponse != null && queryResponse.IsSuccess)
            {
                ProcessActivitiesFromServer<T>(queryResponse, store);
            }
        }

        /// <summary>
        /// User-level counterpart. Exceptions are swallowed and a failed query leaves the store and
        /// its last-synced time as they were.
        /// </summary>
        private async Task GetUserActivityFromCloud<T>(Guid userId, IUserActivityStore<T> store) where T : IUserActivity
        {
            SyncQueryResponse<T> queryResponse = null;
            try
            {
                queryResponse = await _syncService.GetUserActivities<T>(_userSessionId, _instanceId, store.LastSyncedOn, userId).ConfigureAwait(false);

            }
            catch (Exception)
            {
            }
            if (queryResponse != null && queryResponse.IsSuccess)
            {
                ProcessActivitiesFromServer<T>(queryResponse, store);
            }
        }

        /// <summary>
        /// Collects the free-text values of a saved activity into the family's reference-data
        /// stores, adding only names that are not already present. The family id comes from the
        /// child's family for child activities, or from the activity itself for family activities.
        /// For any other activity it stays at its default value. Activity types without a case
        /// below change nothing.
        /// </summary>
        private void UpdateReferenceDataPostSaveActivity<T>(T activity) where T : IActivity
        {
            var familyId = new Guid();

            // If this activity is being save for a child, get the familyId
            var childActivity = activity as IChildActivity;
            if (childActivity != null)
            {
                // The lookup uses First, so a child id that belongs to no family on the account
                // throws instead of returning.
                familyId = GetFamilyIdFromChildId(childActivity.ChildId);
            }
            else
            {
                var familyActivity = activity as IFamilyActivity;
                if (familyActivity != null)
                {
                    familyId = familyActivity.FamilyId;
                }
            }

            // Pattern cases are tried in order and the first match wins, so a type that derives
            // from another listed type must come before it.
            switch (activity)
            {
                case BottleFeeding bottleFeeding:
                    // ContentItems is null-checked here. Lists passed straight to the helper, such
                    // as Reactions, may be null because the helper returns early on null.
                    if (bottleFeeding.ContentItems != null)
					{
						var contents = bottleFeeding.ContentItems.Select(c => c.Contents).ToList();
						UpdateStringReferenceDataItemsForFamily(familyId, contents, GetFamilyReferenceDataStore<BottleContents>(familyId));
					}
					UpdateStringReferenceDataItemsForFamily(familyId, bottleFeeding.Reactions, GetFamilyReferenceDataStore<Reaction>(familyId));
                    break;
				case BreastFeeding breastFeeding:
					// Any requires Intervals to be non-null. Distinct removes reasons repeated
					// across intervals, because the helper saves each input item separately.
					if (breastFeeding.Intervals.Any())
					{
						var breastFeedingStopReasons = breastFeeding.Intervals.SelectMany(i => i.StoppedForReasons).Distinct().ToList();
						UpdateStringReferenceDataItemsForFamily(familyId, breastFeedingStopReasons, GetFamilyReferenceDataStore<BreastFeedingStopReason>(familyId));
					}
					break;
				case Crying crying:
					UpdateStringReferenceDataItemsForFamily(familyId, crying.PotentialReasons, GetFamilyReferenceDataStore<CryingReason>(familyId));
					UpdateStringReferenceDataItemsForFamily(familyId, crying.SoothingTechniquesUsed, GetFamilyReferenceDataStore<SoothingTechnique>(familyId));
					break;
				case DiaperChange diaperChange:
					// Single string fields are wrapped in one-element arrays so they go through
					// the same list-based helper. Blank values are skipped before any store is
					// resolved.
					if (!string.IsNullOrWhiteSpace(diaperChange.Amount))
					{
						UpdateStringReferenceDataItemsForFamily(familyId, new[] {diaperChange.Amount}, GetFamilyReferenceDataStore<DiaperChangeAmount>(familyId));
					}
					if (!string.IsNullOrWhiteSpace(diaperChange.Color))
					{
						UpdateStringReferenceDataItemsForFamily(familyId, new[] {diaperChange.Color}, GetFamilyReferenceDataStore<DiaperChangeColor>(familyId));
					}
					if (!string.IsNullOrWhiteSpace(diaperChange.Consistency))
					{
						UpdateStringReferenceDataItemsForFamily(familyId, new[] {diaperChange.Consistency}, GetFamilyReferenceDataStore<DiaperChangeConsistency>(familyId));
					}
					break;
				case SolidFoodFeeding solidFoodFeeding:
					if (!string.IsNullOrWhiteSpace(solidFoodFeeding.Amount))
					{
						UpdateStringReferenceDataItemsForFamily(familyId, new[] {solidFoodFeeding.Amount}, GetFamilyReferenceDataStore<SolidFoodAmount>(familyId));
					}
					UpdateStringReferenceDataItemsForFamily(familyId, solidFoodFeeding.TypesOfFood, GetFamilyReferenceDataStore<SolidFoodType>(familyId));
					UpdateStringReferenceDataItemsForFamily(familyId, solidFoodFeeding.Reactions, GetFamilyReferenceDataStore<Reaction>(familyId));
					break;
				case Sleeping sleeping:
					// Reasons are flattened across all interruptions without Distinct, so
					// duplicates among them reach the helper unchanged.
					if (sleeping.Interruptions.Any())
					{
						var sleepingInterruptionReasons = sleeping.Interruptions.SelectMany(i => i.Reasons).ToList();
						UpdateStringReferenceDataItemsForFamily(familyId, sleepingInterruptionReasons, GetFamilyReferenceDataStore<SleepingInterruptionReason>(familyId));
					}
					break;
				case Models.Health.DoctorVisit doctorVisit:
					UpdateStringReferenceDataItemsForFamily(familyId, doctorVisit.Vaccines, GetFamilyReferenceDataStore<Vaccine>(familyId));

					// Prescriptions must be non-null for Any. Their medication names go into the
					// same Medication store that the illness and medicine-cabinet cases use.
					if (doctorVisit.Prescriptions.Any())
					{
						var medications = doctorVisit.Prescriptions.Select(p => p.Medication).ToList();
						UpdateStringReferenceDataItemsForFamily(familyId, medications, GetFamilyReferenceDataStore<Medication>(familyId));
					}
					break;
				case Models.Health.Illness illness:
					if (illness.Conditions.Any())
					{
						// The identity Select only turns Conditions into a List, because the
						// helper takes an IList.
						var conditions = illness.Conditions.Select(c => c).ToList();
						UpdateStringReferenceDataItemsForFamily(familyId, conditions, GetFamilyReferenceDataStore<IllnessCondition>(familyId));
					}
					// Medication names and dosage types both come from the same usages but go into
					// two different stores.
					if (illness.MedicationUsages.Any())
					{
						var medications = illness.MedicationUsages.Select(m => m.Medication).ToList();
						UpdateStringReferenceDataItemsForFamily(familyId, medications, GetFamilyReferenceDataStore<Medication>(familyId));
						
						var dosageTypes = illness.MedicationUsages.Select(m => m.DosageType).ToList();
						UpdateStringReferenceDataItemsForFamily(familyId, dosageTypes, GetFamilyReferenceDataStore<DosageType>(familyId));
					}
					break;
				// Medicine cabinet is a family-level activity, so its family id came from the
				// activity's FamilyId above.
				case Models.Health.MedicineCabinet medicineCabinet:
					if (!string.IsNullOrWhiteSpace(medicineCabinet.Medication))
					{
						UpdateStringReferenceDataItemsForFamily(familyId, new[] {medicineCabinet.Medication}, GetFamilyReferenceDataStore<Medication>(familyId));
					}
					break;
				case Models.Health.Milestone milestone:
					if (!string.IsNullOrWhiteSpace(milestone.Description))
					{
						UpdateStringReferenceDataItemsForFamily(familyId, new[] {milestone.Description}, GetFamilyReferenceDataStore<MilestoneDescription>(familyId));
					}
					break;
				case Models.Health.Supplement supplement:
					// Names and dosage types are taken only when usages exist. Reactions are
					// passed whether or not there are any, and the helper skips an empty list.
					if (supplement.SupplementUsages.Any())
					{
						var descriptions = supplement.SupplementUsages.Select(m => m.SupplementName).ToList();
						UpdateStringReferenceDataItemsForFamily(familyId, descriptions, GetFamilyReferenceDataStore<SupplementDescription>(familyId));

						var dosageTypes = supplement.SupplementUsages.Select(m => m.DosageType).ToList();
						UpdateStringReferenceDataItemsForFamily(familyId, dosageTypes, GetFamilyReferenceDataStore<DosageType>(familyId));
					}
					UpdateStringReferenceDataItemsForFamily(familyId, supplement.Reactions, GetFamilyReferenceDataStore<SupplementReaction>(familyId));
					break;
				case Models.Health.ManualVaccine manualVaccine:
					UpdateStringReferenceDataItemsForFamily(familyId, manualVaccine.Vaccines, GetFamilyReferenceDataStore<Vaccine>(familyId));
					break;
				case Models.BabyCare.BathTime bathTime:
					UpdateStringReferenceDataItemsForFamily(familyId, bathTime.ProductUsages, GetFamilyReferenceDataStore<BathProduct>(familyId));
					break;
				case Models.BabyCare.Massage massage:
					UpdateStringReferenceDataItemsForFamily(familyId, massage.ProductUsages, GetFamilyReferenceDataStore<MassageProduct>(familyId));
					break;
				case Models.BabyCare.Outdoor outdoor:
					UpdateStringReferenceDataItemsForFamily(familyId, outdoor.Carriers, GetFamilyReferenceDataStore<OutdoorCarrier>(familyId));
					break;
				case Models.BabyCare.Playtime playtime:
					UpdateStringReferenceDataItemsForFamily(familyId, playtime.PlaytimeTypes, GetFamilyReferenceDataStore<PlaytimeType>(familyId));
					break;
				case Models.BabyCare.Reading reading:
					UpdateStringReferenceDataItemsForFamily(familyId, reading.BookTitles, GetFamilyReferenceDataStore<ReadingBookTitle>(familyId));
					break;
					
            }
        }

        /// <summary>
        /// Returns early on a null, empty or all-blank list. If the store has no items yet, the
        /// reference type is flagged for default data before anything is added. Names are compared
        /// after trimming both sides, case-sensitively, and new items are saved untrimmed. For
        /// example, with "Formula" stored, " Formula " is skipped but "formula" is saved.
        /// </summary>
        private void UpdateStringReferenceDataItemsForFamily<T>(Guid familyId, IList<string> stringItems, IReferenceDataStore<T> referenceDataStore) where T : BaseStringReferenceData, new()
        {
            if (stringItems == null || stringItems.Count == 0)
            {
                return;
            }

            var filteredItems = stringItems.Where(s => !String.IsNullOrWhiteSpace(s)).ToList();
            if (filteredItems.Count == 0)
            {
                return;
            }

            // Loaded once, before the loop. Items saved below are not added to this snapshot, so
            // duplicates within stringItems are each saved unless the caller has removed them.
            var existingItems = referenceDataStore.LoadAll().ToList();

            if (existingItems.Count == 0) // If there are NO items for this type, then it's needed to load the default data
            {
                // The flag is keyed by the reference type's class name and the family id. It is
                // set before the first custom item is saved, while the store is still empty.
                _appSettings.SetNeedsToLoadDefaultDataForReferenceDataType(typeof(T).Name, true, familyId);
            }

            foreach (var stringItem in filteredItems)
            {
                if (existingItems.All(c => c.Name.Trim() != stringItem.Trim()))
                {
                    referenceDataStore.SaveItem(new T {FamilyId = familyId, Name = stringItem});
                }
            }
        }

        /// <summary>
        /// Reference-data stores are resolved per family, so each family keeps its own lists.
        /// </summary>
        private IReferenceDataStore<T> GetFamilyReferenceDataStore<T>(Guid familyId) where T : IReferenceData
        {
            return _locator.Container.Resolve<IReferenceDataStore<T>, Guid>(familyId);
        }

        /// <summary>
        /// Searches the children of every family on the account. First throws
        /// InvalidOperationException when no child has the id.
        /// </summary>
        private Guid GetFamilyIdFromChildId(Guid childId)
        {
            var child = _appSettings.UserAccount.Families.SelectMany(f => f.Children).First(c => c.ChildId == childId);
            return child.FamilyId;
        }

        #endregion Get Cloud Activity Data

        #region Entity Sending

        /// <summary>
        /// The operation order should theoretically be
        /// 1. Delete whatever is needed to be deleted
        /// 2. Add whatever is needed to be added
        /// 3. Update whatever is needed to be updated.
        /// Hopefully this does not cause any issues if the user deletes or adds data on a different device
        /// </summary>
        public async Task SendEntitiesToCloudAsync<T>(IEntityStore<T> store) where T : IEntity, new()
        {
            // ToEnumerable turns the store's observable into a blocking enumerable, so each loop
            // waits on the observable for its items. The deletes, creates and updates are each
            // read only when their own loop starts.
            var deleteIds = store.GetDeleteIdsToSync().ToEnumerable();
            if (deleteIds != null)
            {
                foreach (var deleteId in deleteIds)
                {
                    await DeleteEntityInCloudAsync(store, deleteId).ConfigureAwait(false);
                }
            }

            // Creates are read only after every delete has been awaited. A rejected create falls
            // back to an update in AddEntityInCloudAsync.
            var addedEntities = store.GetCreateOrUpdateEntitiesToSync(SyncActionEnum.Create).ToEnumerable();
            if (addedEntities != null)
            {
                foreach (var clientEntity in addedEntities)
                {
                    await AddEntityInCloudAsync(store, clientEntity).ConfigureAwait(false);
                }
            }

            var updatedEntities = store.GetCreateOrUpdateEntitiesToSync(SyncActionEnum.Update).ToEnumerable();
            if (updatedEntities != null)
            {
                foreach (var clientEntity in updatedEntities)
                {
                    await UpdateEntityInCloudAsync(store, clientEntity).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Same flow as the activity version: a null or unsuccessful response falls back to an
        /// update. The sync-record clearing is asynchronous and awaited here.
        /// </summary>
        private async Task AddEntityInCloudAsync<T>(IEntityStore<T> store, T clientEntity) where T : IEntity
        {
            SyncResponse<T> syncResponse = null;
            try
            {
                syncResponse = await _syncService.AddEntity(_userSessionId, _instanceId, clientEntity).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            // If there is an issue adding the entity for some reason, try updating instead
            if (syncResponse == null || !syncResponse.IsSuccess)
            {
                await UpdateEntityInCloudAsync(store, clientEntity).ConfigureAwait(false);
            }
            else
            {
                await store.DeleteSyncRecordsByIdAsync(clientEntity.Id).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The pending record is removed only on success. On failure it stays queued for the next
        /// send.
        /// </summary>
        private async Task UpdateEntityInCloudAsync<T>(IEntityStore<T> store, T clientEntity) where T : IEntity
        {
            SyncResponse<T> syncResponse = null;
            try
            {
                syncResponse = await _syncService.UpdateEntity(_userSessionId, _instanceId, clientEntity).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            if (syncResponse != null && syncResponse.IsSuccess)
            {
                await store.DeleteSyncRecordsByIdAsync(clientEntity.Id).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The delete record is cleared only when the server confirms. A thrown exception is
        /// swallowed and leaves the record in place.
        /// </summary>
        private async Task DeleteEntityInCloudAsync<T>(IEntityStore<T> store, Guid entityId) where T : IEntity
        {
            SyncResponse<T> syncResponse = null;
            try
            {
                syncResponse = await _syncService.DeleteEntity<T>(_userSessionId, _instanceId, entityId).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            if (syncResponse != null && syncResponse.IsSuccess)
            {
                await store.DeleteSyncRecordsByIdAsync(entityId).ConfigureAwait(false);
            }
        }
        #endregion Entity Sending

        #region Entity Syncing

        /// <summary>
        /// Builds the entity sync-info list, lets the server refresh it, and returns it so the
        /// caller can decide which stores to fetch. A failed refresh is logged, and the list is
        /// returned as generated.
        /// </summary>
        public async Task<List<IEntitySyncInfo>> GetEntitySyncInfoListFromServer()
        {
            var userAccount = _appSettings.UserAccount;

            var syncEntityList = await GenerateEntitySyncInfoList(userAccount).ConfigureAwait(false);

            await RefreshEntitySyncInfoListFromServer(userAccount.UserId, syncEntityList).ConfigureAwait(false);
            return syncEntityList;
        }

        private async Task RefreshEntitySyncInfoListFromServer(Guid userId, List<IEntitySyncInfo> syncEntityList)
        {
            try
            {
                // The service updates the entries in the list in place. Errors are logged to
                // analytics when it is available and never rethrown.
                await _syncService.RefreshEntitySyncInfoListFromServer(_userSessionId, _instanceId, userId, syncEntityList).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                var analytics = _locator.Container.Resolve<IAnalytics>();
                if (analytics == null) return;

                analytics.TrackSyncingErrorEvent("RefreshEntitySyncInfoListFromServer", ex, null);
            }
        }

        /// <summary>
        /// Produces four entries per family: three family-scoped milk-bank stores and the milk-bank
        /// settings. For example, two families give eight entries.
        /// </summary>
        private async Task<List<IEntitySyncInfo>> GenerateEntitySyncInfoList(User userAccount)
        {
            var entitySyncInfoList = new List<IEntitySyncInfo>();

            foreach (var family in userAccount.Families)
            {
                var familyId = family.FamilyId;

                // Milk Bank
                entitySyncInfoList.Add(await CreateFamilySyncInfoItem<InventoryItem>(familyId).ConfigureAwait(false));
                entitySyncInfoList.Add(await CreateFamilySyncInfoItem<Transfer>(familyId).ConfigureAwait(false));
                entitySyncInfoList.Add(await CreateFamilySyncInfoItem<Withdrawal>(familyId).ConfigureAwait(false));

				// This store is resolved without a family id, unlike the three above. The
				// last-synced time it reports is still paired with each family's id.
				var milkBankStore = _locator.Container.Resolve<IEntityStore<MilkBankSettings>>();
				var milkBankLastSyncedOn = await milkBankStore.GetLastSyncedOnAsync().ConfigureAwait(false);
				entitySyncInfoList.Add(new FamilyEntitySyncInfo<MilkBankSettings>(milkBankLastSyncedOn, familyId));
			}

            return entitySyncInfoList;
        }

        /// <summary>
        /// Reads the last-synced time of the store resolved for this family, so the server can
        /// report only newer changes.
        /// </summary>
        private async Task<FamilyEntitySyncInfo<T>> CreateFamilySyncInfoItem<T>(Guid familyId) where T : IFamilyEntity
        {
            var store = _locator.Container.Resolve<IFamilyEntityStore<T>, Guid>(familyId);
            var storeLastSyncedOn = await store.GetLastSyncedOnAsync().ConfigureAwait(false);
            return new FamilyEntitySyncInfo<T>(storeLastSyncedOn, familyId);
        }
				
        /// <summary>
        /// Returns null if the query threw and the raw response if it was unsuccessful. Only a
        /// successful response is applied to the store. SyncLiveEvents relies on this null
        /// contract.
        /// </summary>
        public async Task<SyncQueryResponse<T>> GetAndProcessGlobalEntitiesFromServer<T>(IEntityStore<T> store) where T : IEntity
        {
            SyncQueryResponse<T> queryResponse = null;
            var userId = _appSettings.UserAccount.UserId;

            // Read once before the query and passed on, so the watermark check compares against
            // the same value the query used.
            var lastSyncedOn = await store.GetLastSyncedOnAsync().ConfigureAwait(false);

            try
            {
                queryResponse = await _syncService.GetGlobalEntities<T>(_userSessionId, _instanceId, lastSyncedOn, userId).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
            if (queryResponse != null && queryResponse.IsSuccess)
            {
                await ProcessEntitiesFromServer(queryResponse, store, lastSyncedOn).ConfigureAwait(false);
            }
            return queryResponse;
        }

        public async Task<SyncQueryResponse<T>> GetAndProcessFamilyEntitiesFromServer<T>(IFamilyEntityStore<T> store) where T : IFamilyEntity
        {
            SyncQueryResponse<T> queryResponse = null;
            var userId = _appSettings.UserAccount.UserId;

            var lastSyncedOn = await store.GetLastSyncedOnAsync().ConfigureAwait(false);

            try
            {
                // Family entities are queried with both the user id and the store's own family id.
                queryResponse = await _syncService.GetFamilyEntities<T>(_userSessionId, _instanceId, lastSyncedOn, userId, store.FamilyId).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            if (queryResponse != null && queryResponse.IsSuccess)
            {
                await ProcessEntitiesFromServer(queryResponse, store, lastSyncedOn).ConfigureAwait(false);
            }
            return queryResponse;
        }

        /// <summary>
        /// Applies server deletions before server saves. It clears the pending sync records of each
        /// affected id, so a server change replaces any unsent local change to the same record. It
        /// then moves the store's watermark forward.
        /// </summary>
        private async Task ProcessEntitiesFromServer<T>(SyncQueryResponse<T> response, IEntityStore<T> store, DateTime? lastSyncedOn) where T : IEntity
        {
            if (response.DeletedIds != null)
            {
                foreach (var id in response.DeletedIds)
                {
                    // Deletes and saves pass true as their second argument, unlike locally
                    // initiated changes.
                    await store.DeleteAsync(id, true).ConfigureAwait(false);
                    await store.DeleteSyncRecordsByIdAsync(id).ConfigureAwait(false);
                }
            }
            if (response.Entities != null)
            {
                foreach (var entity in response.Entities)
                {
                    await store.SaveAsync(entity, true).ConfigureAwait(false);
                    await store.DeleteSyncRecordsByIdAsync(entity.Id).ConfigureAwait(false);
                }
            }

            // The watermark only moves forward. With no stored value it is saved, and a response
            // time earlier than the stored one leaves it unchanged.
            if (!lastSyncedOn.HasValue || lastSyncedOn.Value < response.LastSyncedOn)
            {
                await store.SaveLastSyncedOnAsync(response.LastSyncedOn).ConfigureAwait(false);
            }
        }

	    /// <summary>
	    /// Passes no instance id and returns the service task directly, so any exception reaches
	    /// the caller.
	    /// </summary>
	    public Task<SyncQueryResponse<Event>> GetHiddenEventIdsFromServer(DateTime? lastSyncedOn)
	    {
			return _syncService.GetHiddenEventsFromServer(_userSessionId, lastSyncedOn);
		}

        #endregion Entity Syncing

        #region Share Syncing

        /// <summary>
        /// Returns false without network. Otherwise it runs both steps and saves the share settings
        /// once, only if either step reported a change, returning the same flag. Exceptions from
        /// either step are not caught here.
        /// </summary>
        public async Task<bool> SyncShares()
        {
            // Check to see if there is a network
            var deviceInfoService = _locator.Container.Resolve<IDeviceInfoService>();
            if (!deviceInfoService.IsNetworkAvailable)
            {
                return false;
            }

            var isLocalSharesUpdated = await UpdateFamilySharesFromServer().ConfigureAwait(false);
            var areMemberSettingsSynced = await SyncMemberSettings().ConfigureAwait(false);

            // Both steps have already run, so member settings sync even when no share changed.
            var needShareSettingsSaved = isLocalSharesUpdated || areMemberSettingsSynced;

            if (needShareSettingsSaved)
            {
                _appSettings.SaveShareSettings();
            }

            return needShareSettingsSaved;
        }

        /// <summary>
        /// Fetches shares changed since the stored watermark and sorts each into one of two local
        /// lists by owner. A share already held locally at the same sync time is skipped. The
        /// others are added, updated or removed by status, and the watermark moves forward. The
        /// result is true when any share was processed.
        /// </summary>
        private async Task<bool> UpdateFamilySharesFromServer()
        {
            var isLocalUpdated = false;
            var userId = _appSettings.UserAccount.UserId;

            var shareSettings = _appSettings.ShareSettings;
            var allFamilySharesList = await _syncService.GetFamilyShares(_userSessionId, shareSettings.FamilySharesLastSyncedOn).ConfigureAwait(false);
            foreach (var serverShare in allFamilySharesList)
            {
                // AcceptFamilyShare stamps the accepting user's id on a share. A share carrying
                // the current user's id is therefore one this user joined, and any other share
                // belongs to this user's family.
                var isAllSharesFromMyFamilyShare = serverShare.UserId != userId;

                FamilyShare localShareBeforeUpdatingWithServerData = null;
                if (isAllSharesFromMyFamilyShare && shareSettings.AllSharesFromMyFamily != null)
                {
                    localShareBeforeUpdatingWithServerData = shareSettings.AllSharesFromMyFamily.FirstOrDefault(s => s.Id == serverShare.Id);
                }
                else if (!isAllSharesFromMyFamilyShare && shareSettings.MemberOfShares != null)
                {
                    localShareBeforeUpdatingWithServerData = shareSettings.MemberOfShares.FirstOrDefault(s => s.Id == serverShare.Id);
                }

                if (localShareBeforeUpdatingWithServerData != null)
                {
                    // Duration makes the one-second tolerance symmetric, but the check below also
                    // requires the local time to be no older than the server's. For example, local
                    // T+0.5s against server T is skipped, while local T against server T+0.5s is
                    // processed.
                    var differenceInModifiedOnBetweenLocalAndServer = serverShare.LastSyncedOn - localShareBeforeUpdatingWithServerData.LastSyncedOn;

                    // If the difference in time between the local last updatedOn and the server is less that a second, assume they're the same update
                    var isSameAsServerUpdatedOn = differenceInModifiedOnBetweenLocalAndServer.Duration() < TimeSpan.FromSeconds(1);

                    var needToUseFullSync = !(isSameAsServerUpdatedOn && localShareBeforeUpdatingWithServerData.LastSyncedOn >= serverShare.LastSyncedOn);
                    if (needToUseFullSync)
                    {
                        // The local member settings are copied onto the server object before it
                        // replaces the local share, so they are not lost when the server share is
                        // applied.
                        serverShare.MemberShareSettings = localShareBeforeUpdatingWithServerData.MemberShareSettings;
                    }
                    else
                    {
                        continue;
                    }
                }

                var shareStatus = serverShare.ShareStatus;

                if (isAllSharesFromMyFamilyShare)
                {
                    // A family's own share stays listed while it is pending or
                    // accepted. Every other status removes it. A share this user joined is kept
                    // only while it is accepted.
                    if (shareStatus == FamilyShareStatusEnum.Pending || shareStatus == FamilyShareStatusEnum.Accepted)
                    {
                        shareSettings.AddOrUpdateShareToMyFamily(serverShare);
                    }
                    else
                    {
                        shareSettings.RemoveShareFromMyFamily(serverShare);
                    }
                }
                else
                {
                    if (shareStatus == FamilyShareStatusEnum.Accepted)
                    {
                        shareSettings.AddOrUpdateMemberOfShare(serverShare);
                    }
                    else
                    {
                        shareSettings.RemoveMemberOfShare(serverShare);
                    }
                }

                // Advances the watermark to the newest share time seen, whatever order the shares
                // arrive in.
                if (serverShare.LastSyncedOn > shareSettings.FamilySharesLastSyncedOn)
                {
                    shareSettings.FamilySharesLastSyncedOn = serverShare.LastSyncedOn;
                }

                // Any share that got past the skip, including one that was removed, counts as a
                // local change.
                isLocalUpdated = true;
            }

            return isLocalUpdated;
        }

        /// <summary>
        /// Sends the share as given with false as the last argument. Accept and leave pass true.
        /// </summary>
        public Task SendFamilyShareToCloud(FamilyShare share)
        {
            var userId = _appSettings.UserAccount.UserId;
            return _syncService.AddOrUpdateFamilyShare(_userSessionId, userId, share, false);
        }

        /// <summary>
        /// Changes the caller's share object in place, setting the status and emptying both access
        /// lists before sending. The local object stays changed whether or not the returned task
        /// succeeds.
        /// </summary>
        public Task RevokeFamilyShare(FamilyShare share)
        {
            share.ShareStatus = FamilyShareStatusEnum.Revoked;

            share.ChildAccessList.Clear();
            share.FamilyActivityPermissions.Clear();

            var userId = _appSettings.UserAccount.UserId;
            return _syncService.AddOrUpdateFamilyShare(_userSessionId, userId, share, false);
        }

        /// <summary>
        /// Same pattern as revoking, but with the Removed status. The access lists are cleared on
        /// the local object too.
        /// </summary>
        public Task RemoveFamilyShare(FamilyShare share)
        {
            share.ShareStatus = FamilyShareStatusEnum.Removed;

            share.ChildAccessList.Clear();
            share.FamilyActivityPermissions.Clear();

            var userId = _appSettings.UserAccount.UserId;
            return _syncService.AddOrUpdateFamilyShare(_userSessionId, userId, share, false);
        }

        public Task<FamilyShare> GetFamilyShareByInviteCode(string inviteCode)
        {
            return _syncService.GetFamilyShareByInviteCode(_userSessionId, inviteCode);
        }

        /// <summary>
        /// Sets the share's user to the current user, which is what later places it in the
        /// member-of list during UpdateFamilySharesFromServer.
        /// </summary>
        public Task AcceptFamilyShare(FamilyShare share)
        {
            var userId = _appSettings.UserAccount.UserId;
            share.UserId = userId;
            share.ShareStatus = FamilyShareStatusEnum.Accepted;
            return _syncService.AddOrUpdateFamilyShare(_userSessionId, userId, share, true);
        }

        /// <summary>
        /// Marks the share as left. The next share sync then drops it from the member-of list,
        /// because only accepted shares are kept there.
        /// </summary>
        public Task LeaveFamilyShare(FamilyShare share)
        {
            share.ShareStatus = FamilyShareStatusEnum.Left;
            var userId = _appSettings.UserAccount.UserId;
            return _syncService.AddOrUpdateFamilyShare(_userSessionId, userId, share, true);
        }

        /// <summary>
        /// Returns false without a call when the member-of list is null. Otherwise the service's
        /// result is returned.
        /// </summary>
        private async Task<bool> SyncMemberSettings()
        {
            var fsList = _appSettings.ShareSettings.MemberOfShares;
            if (fsList == null)
            {
                return false;
            }

            return await _syncService.SyncMemberSettings(_userSessionId, fsList).ConfigureAwait(false);
        }
        #endregion Share Syncing

		#region Marketing Syncing

	    /// <summary>
	    /// Reuses the global entity query for marketing campaign states. The caller supplies the
	    /// watermark and handles the response.
	    /// </summary>
	    public Task<SyncQueryResponse<MarketingCampaignState>> GetMarketingCampaignStatesFromServer(DateTime? lastSyncedOn)
	    {
			var userId = _appSettings.UserAccount.UserId;
		    return _syncService.GetGlobalEntities<MarketingCampaignState>(_userSessionId, _instanceId, lastSyncedOn, userId);
		}

		#endregion Marketing Syncing

		#region InProcessActivities

		/// <summary>
		/// Runs three steps in order: send pending deletions, pull and merge server copies, then
		/// upload local copies. The result reports only whether the pull changed local data.
		/// Exceptions from these steps are not caught here.
		/// </summary>
		public async Task<bool> SyncInProcessActivities()
        {
            var localUpdatedFromServer = false;

            // Check to see if there is a network
            var deviceInfoService = _locator.Container.Resolve<IDeviceInfoService>();
            if (!deviceInfoService.IsNetworkAvailable)
            {
                return false;
            }

            // Sending deletions first means the server no longer returns those records during the
            // pull.
            await SendIPAsForDeletionToCloud().ConfigureAwait(false);
            localUpdatedFromServer = await UpdateIPAsFromCloud().ConfigureAwait(false);
            await SendIPAsToCloud().ConfigureAwait(false); // Intentionally slightly later to reduce the number of additional records returned from the server

            return localUpdatedFromServer;
        }

        private async Task SendIPAsForDeletionToCloud()
        {
            // Breast-feeding in-process records take part in deletion only while the interval
            // setting is off. Sleeping records always take part.
            if (!_appSettings.IsBreastFeedingIntervalEnabled)
            {
                await SendChildIPADeleteToCloud<Models.DailyActivity.BreastFeeding, Models.InProcessActivity.InProcessBreastFeeding>().ConfigureAwait(false);
            }
            await SendChildIPADeleteToCloud<Models.DailyActivity.Sleeping, Models.InProcessActivity.InProcessSleeping>().ConfigureAwait(false);
        }

        /// <summary>
        /// The in-process store is resolved without a child id. Unlike DeleteActivityInCloud, the
        /// response is not inspected: each pending id is cleared once the call returns, and an
        /// exception stops the loop and reaches the caller.
        /// </summary>
        private async Task SendChildIPADeleteToCloud<TActivity, TInProcessActivity>() where TActivity : IChildActivity where TInProcessActivity : InProcessActivityBase<TActivity>
        {
            var inProcessActivityStore = _locator.Container.Resolve<IInProcessChildActivityStore<TInProcessActivity, TActivity>>();

            var deleteActivityIds = inProcessActivityStore.GetDeleteActivityIdsToSync();
            if (deleteActivityIds != null)
            {
                foreach (var deleteActivityId in deleteActivityIds)
                {
                    await _syncService.DeleteEntity<TInProcessActivity>(_userSessionId, _instanceId, deleteActivityId).ConfigureAwait(false);
                    inProcessActivityStore.DeleteSyncRecordsById(deleteActivityId);
                }
            }
        }

        /// <summary>
        /// Visits every active child of every family whose children list is non-null. It pulls
        /// sleeping records and, with the interval setting off, breast-feeding records. It returns
        /// true if any child's data changed.
        /// </summary>
        private async Task<bool> UpdateIPAsFromCloud()
        {
            var isLocalUpdated = false;

            var allFamiliesWithChildren = _appSettings.UserAccount.Families.Where(f => f.Children != null);
            foreach (var family in allFamiliesWithChildren)
            {
                var children = family.Children.Where(c => !c.IsInactive);
                foreach (var child in children)
                {
                    if (!_appSettings.IsBreastFeedingIntervalEnabled)
                    {
                        var isUpdatedBreastFeeding = await UpdateChildInProcessActivitiesFromCloud<Models.DailyActivity.BreastFeeding, Models.InProcessActivity.InProcessBreastFeeding>(child.ChildId).ConfigureAwait(false);
                        if (isUpdatedBreastFeeding)
                        {
                            isLocalUpdated = true;
                        }
                    }

                    var isUpdatedSleeping = await UpdateChildInProcessActivitiesFromCloud<Models.DailyActivity.Sleeping, Models.InProcessActivity.InProcessSleeping>(child.ChildId).ConfigureAwait(false);
                    if (isUpdatedSleeping)
                    {
                        isLocalUpdated = true;
                    }
                }
            }

            return isLocalUpdated;
        }
                
        /// <summary>
        /// Reconciles the server's in-process records for one child with the single local one. A
        /// server record matching the local id and sync time is skipped. One with another id is
        /// merged into the local record when the local one is newer, and otherwise absorbs the
        /// local record and replaces it. Every other server record is saved locally unless it is
        /// queued for deletion. Finally, a previously synced local record missing from the server
        /// is removed.
        /// </summary>
        private async Task<bool> UpdateChildInProcessActivitiesFromCloud<T, TInProcessActivity>(Guid childId) where T : IChildActivity where TInProcessActivity : InProcessActivityBase<T>
        {
            var isLocalUpdated = false;
            var wasAnActivityMerged = false;

            var inProcessActivityStore = _locator.Container.Resolve<IInProcessChildActivityStore<TInProcessActivity, T>>();

            // Used to prevent 2 seperate devices from creating an in process activity locally and saving it to the server.
            // This way, the server will have 1 for each, which then are retrieved locally, then merged to create a single IPA activity.
            // Only the bare necessary data is downloaded for the activities
            var childActivitiesInProcess = await _syncService.GetChildInProcessActivities<T, TInProcessActivity>(_userSessionId, childId).ConfigureAwait(false);

            // The locally saved IPA for the specified child
            var existingLocalIpa = inProcessActivityStore.LoadByChildId(childId);

            // Nothing on the server and nothing local means there is nothing to reconcile.
            if (childActivitiesInProcess.Count == 0 && existingLocalIpa == null)
            {
                return false;
            }

            foreach (var childActivityInProcess in childActivitiesInProcess)
            {
                if (existingLocalIpa != null)
                {
                    if (existingLocalIpa.Id == childActivityInProcess.Id)
                    {
                        // If the IPA id and the lastSyncOn is the same as the existing, then this was a previously uploaded one
                        if (childActivityInProcess.LastSyncedOn != null && existingLocalIpa.LastSyncedOn != null)
                        {
                            var diff = childActivityInProcess.LastSyncedOn.Value - existingLocalIpa.LastSyncedOn.Value;
                            // A gap under 5 ms counts as the same sync. For example, server 12.003
                            // s against local 12.000 s is skipped. A larger gap, or a missing time
                            // on either side, lets the server copy overwrite the local one below.
                            var isSameLastSyncedOn = Math.Abs(diff.TotalMilliseconds) < 5;

                            if (isSameLastSyncedOn)
                            {
                                continue;
                            }
                        }
                    }
                    // Check for a server IPA based on the id for the local IPA that was deleted
                    else if (existingLocalIpa.LastUpdatedOn > childActivityInProcess.LastUpdatedOn)
                    {
                        // The local record is newer. The server copy is deleted remotely, its
                        // content is merged into the local record, and the local record is saved
                        // with false so it is uploaded again. Both the save below and the final
                        // cleanup are skipped for it.
                        await _syncService.DeleteEntity<TInProcessActivity>(_userSessionId, _instanceId, childActivityInProcess.Id).ConfigureAwait(false);

                        // Merge the non-deleted IPA into the existing local IPA and make sure to update it on the server
                        MergeInProcessActivities<T, TInProcessActivity>(childActivityInProcess, existingLocalIpa);

                        // The local ip activity should save back to the server after the merge
                        inProcessActivityStore.Save(existingLocalIpa, false);
                        wasAnActivityMerged = true;
                        continue;
                    }
                    else
                    {
                        // If merging, assume the server version is the most up to date, then merge all activity into it
                        MergeInProcessActivities<T, TInProcessActivity>(existingLocalIpa, childActivityInProcess);

                        // The server copy now holds the merged local content and is pushed at
                        // once. An unsuccessful response throws the response's exception, which
                        // ends this child's reconciliation and propagates out.
                        var syncResponse = await _syncService.UpdateEntity<TInProcessActivity>(_userSessionId, _instanceId, childActivityInProcess).ConfigureAwait(false);
                        if (!syncResponse.IsSuccess)
                        {
                            throw syncResponse.Exception;
                        }

                        // The returned sync time is copied so that the next comparison with this
                        // record matches within the 5 ms tolerance.
                        childActivityInProcess.LastSyncedOn = syncResponse.Entity.LastSyncedOn;

                        // Delete the old one from the store
                        inProcessActivityStore.Delete(existingLocalIpa, false);

                        // The new one gets saved below
                    }
                }

                // Only save if the id doesnt exist in the deleteSync
                var inProcessActivityDeleteIds = _locator.Container.Resolve<IInProcessChildActivityStore<TInProcessActivity, T>>().GetDeleteActivityIdsToSync();
                // A null delete list counts as not deleted. A record queued for deletion locally
                // is not brought back from the server.
                var isDeletedInProcessActivity = inProcessActivityDeleteIds?.Contains(childActivityInProcess.Id) == true;
                if (!isDeletedInProcessActivity)
                {
                    // Save the IPA from the server to the device
                    childActivityInProcess.SendToServer = false;
                    inProcessActivityStore.Save(childActivityInProcess, true);
                    isLocalUpdated = true;
                }
            }

            // Delete the existing locally saved IP activity that had not previously been sent to the server since it was not found in the server list
            if (existingLocalIpa != null && existingLocalIpa.LastSyncedOn != null && !wasAnActivityMerged && childActivitiesInProcess.All(s => s.Id != existingLocalIpa.Id))
            {
                inProcessActivityStore.Delete(existingLocalIpa, true);
                isLocalUpdated = true;
            }

            return isLocalUpdated;
        }

        /// <summary>
        /// Copies data from source into target in place, for in-process sleeping and breast feeding
        /// only. Other types are left unchanged. It returns without changes when either side has no
        /// activity, or when target is newer and clearly started after source.
        /// </summary>
        private void MergeInProcessActivities<T, TInProcessActivity>(TInProcessActivity source, TInProcessActivity target) where T : IChildActivity where TInProcessActivity : InProcessActivityBase<T>
        {
            var type = typeof (TInProcessActivity);

            if (type == typeof(Models.InProcessActivity.InProcessSleeping))
            {
                var inProcessActivity = source as Models.InProcessActivity.InProcessSleeping;
                var serverInProcessActivity = target as Models.InProcessActivity.InProcessSleeping;

                // Return if one of the activities doesnt exist
                if (inProcessActivity?.Activity == null || serverInProcessActivity?.Activity == null)
                {
                    return;
                }

                var serverSleeping = serverInProcessActivity.Activity;
				var inProcessActivitySleeping = inProcessActivity.Activity;

				// Skipped when target was updated later and started after source started, and
				// source either has no end time or ended before target started. For example,
				// source 13:00–14:00 against a newer target starting 14:30 is skipped, and one
				// starting 13:30 is merged. An EndedAt exactly at midnight also counts as no end
				// time.
				if (target.LastUpdatedOn > inProcessActivitySleeping.LastUpdatedOn && serverSleeping.OccurredDate > inProcessActivitySleeping.OccurredDate)
				{
					if (inProcessActivitySleeping.EndedAt.TimeOfDay.Ticks == 0 || serverSleeping.OccurredDate > inProcessActivitySleeping.EndedAt)
					{
						return;
					}
				}
				
				if (!String.IsNullOrWhiteSpace(inProcessActivitySleeping.Comment))
                {
					// Comments are joined with a blank line between them when both exist. For
					// example, "A" and "B" become "A", two newlines, then "B". A blank target
					// comment is replaced by the source comment.
					serverSleeping.Comment = serverSleeping.Comment + (!String.IsNullOrWhiteSpace(serverSleeping.Comment) ? Environment.NewLine + Environment.NewLine : String.Empty) + inProcessActivitySleeping.Comment;
                }

                var inProcessInterruptions = inProcessActivitySleeping.Interruptions;

                if (inProcessInterruptions.Count > 0)
                {
                    foreach (var interruption in inProcessInterruptions)
                    {
                        // Interruptions are appended without a duplicate check, so merging the
                        // same pair twice adds them twice.
                        serverSleeping.Interruptions.Add(interruption);
                    }
                }
            }
            else if (type == typeof(Models.InProcessActivity.InProcessBreastFeeding))
            {
                var inProcessActivity = source as Models.InProcessActivity.InProcessBreastFeeding;
                var serverInProcessActivity = target as Models.InProcessActivity.InProcessBreastFeeding;

                // Return if one of the activities doesnt exist
                if (inProcessActivity?.Activity == null || serverInProcessActivity?.Activity == null)
                {
                    return;
                }

                var serverBreastFeeding = serverInProcessActivity.Activity;
                var inProcessActivityBreastFeeding = inProcessActivity.Activity;

                // The two timers' previous session lengths together give how long the source
                // session has run. For example, 5 plus 7 minutes with a 10:00 start gives a window
                // to 10:12. A newer target starting at 10:20 is skipped, and one starting at 10:05
                // is merged. With zero total time, any newer target that starts later is skipped.
                var timeBetweenLocalStartOccurredAt = inProcessActivity.LeftBreastTimer.PreviousSessionLength + inProcessActivity.RightBreastTimer.PreviousSessionLength;

                if (target.LastUpdatedOn > inProcessActivityBreastFeeding.LastUpdatedOn && serverBreastFeeding.OccurredDate > inProcessActivityBreastFeeding.OccurredDate)
                {
                    if (timeBetweenLocalStartOccurredAt.Ticks == 0 || serverBreastFeeding.OccurredDate > inProcessActivityBreastFeeding.OccurredDate + timeBetweenLocalStartOccurredAt)
                    {
                        return;
                    }
                }

                // For breast feeding only the comments are merged. Intervals and timers stay as
                // they are on the target.
                if (!String.IsNullOrWhiteSpace(inProcessActivityBreastFeeding.Comment))
                {
					serverBreastFeeding.Comment = serverBreastFeeding.Comment + (!String.IsNullOrWhiteSpace(serverBreastFeeding.Comment) ? Environment.NewLine + Environment.NewLine : String.Empty) + inProcessActivityBreastFeeding.Comment;
                }
            }
        }

        /// <summary>
        /// Uploads each active child's in-process records. Families with a null children list and
        /// null children are skipped. Breast feeding is attempted whatever the interval setting,
        /// but SendChildInProcessActivitiesToCloud declines records that have intervals.
        /// SyncInProcessActivities does not use the result.
        /// </summary>
        private async Task<bool> SendIPAsToCloud()
        {
            var isLocalUpdated = false;
                        
            var families = _appSettings.UserAccount.Families.Where(f => f.Children != null).ToList();
            foreach (var family in families)
            {
                var children = family.Children.Where(c => c != null && !c.IsInactive).ToList();
                foreach (var child in children)
                {
                    var isUpdatedBreastFeeding = await SendChildInProcessActivitiesToCloud<Models.DailyActivity.BreastFeeding, Models.InProcessActivity.InProcessBreastFeeding>(child.ChildId).ConfigureAwait(false);
                    if (isUpdatedBreastFeeding)
                    {
                        isLocalUpdated = true;
                    }

					var isUpdatedSleeping = await SendChildInProcessActivitiesToCloud<Models.DailyActivity.Sleeping, Models.InProcessActivity.InProcessSleeping>(child.ChildId).ConfigureAwait(false);
                    if (isUpdatedSleeping)
                    {
                        isLocalUpdated = true;
                    }
                }
            }

            return isLocalUpdated;
        }

        /// <summary>
        /// Uploads the child's local in-process record while it is marked for sending. It creates
        /// the record on the server the first time and updates it afterwards. After each success it
        /// re-reads the store. If the record changed locally during the upload, it sends the newer
        /// copy. Otherwise it saves the server's returned entity and reports true.
        /// </summary>
        private async Task<bool> SendChildInProcessActivitiesToCloud<T, TInProcessActivity>(Guid childId) where T : IChildActivity where TInProcessActivity : InProcessActivityBase<T>
        {
            var ipaStore = _locator.Container.Resolve<IInProcessChildActivityStore<TInProcessActivity, T>>();
            var ipa = ipaStore.LoadByChildId(childId);
            if (ipa == null)
            {
                return false;
            }

            if (typeof (TInProcessActivity) == typeof (Models.InProcessActivity.InProcessBreastFeeding))
            {
                var breastFeedingIpa = ipa as Models.InProcessActivity.InProcessBreastFeeding;

                // A breast-feeding record with any intervals is not uploaded. A null activity
                // makes the comparison false, so such a record is still sent.
                if (breastFeedingIpa?.Activity?.Intervals.Count > 0)
                {
                    return false;
                }
            }
			
            while (ipa.SendToServer)
            {
                SyncResponse<TInProcessActivity> syncResponse;
                if (ipa.LastSyncedOn == null)
                {
                    // Creator and creation time are stamped only on the first upload, identified
                    // by the missing sync time.
                    ipa.CreatedBy = _appSettings.UserAccount.UserId;
                    ipa.CreatedDate = DateTime.Now;

                    syncResponse = await _syncService.AddEntity(_userSessionId, _instanceId, ipa).ConfigureAwait(false);
                }
                else
                {
                    syncResponse = await _syncService.UpdateEntity(_userSessionId, _instanceId, ipa).ConfigureAwait(false);
                }

                // A failed response ends the loop with SendToServer still set, so the next run
                // tries again. The service's exceptions are not caught here.
                if (!syncResponse.IsSuccess)
                {
                    break;
                }

                var latestIpa = ipaStore.LoadByChildId(childId);
                if (latestIpa == null)
                {
                    // The record was removed locally during the upload, so nothing is saved.
                    return false;
                }
				
				var differenceInLocalAndServerLastUpdateModified = latestIpa.LastUpdatedOn - ipa.LastUpdatedOn;
                // A local change newer than the sent snapshot by more than 50 ms triggers another
                // pass. For example, a snapshot at .000 and a stored record at .200 differ by 200
                // ms. The sync metadata is carried onto the newer copy before it is sent.
                if (differenceInLocalAndServerLastUpdateModified.TotalMilliseconds > 50)
                {
                    // ipa has been updated locally during the sendToCloud.  Loop through it again before copying store back to server
                    latestIpa.LastSyncedOn = ipa.LastSyncedOn;
                    latestIpa.CreatedDate = ipa.CreatedDate;
                    latestIpa.CreatedBy = ipa.CreatedBy;
                    ipa = latestIpa;
                }
                else
                {
                    // The store saves the entity the server returned, with true, not the local
                    // object.
                    ipa.SendToServer = false;
                    ipaStore.Save(syncResponse.Entity, true);
                    return true;
                }
            }
            return false;
        }

        #endregion InProcessActivities

		#region Unassigned Pumping

		/// <summary>
		/// Direct pass-through with the session id only. Errors reach the caller.
		/// </summary>
		public Task<bool> GetHasUnassignedPumpingActivitiesFromServer()
		{
			return _syncService.GetHasUnassignedPumpingActivitiesFromServer(_userSessionId);
		}

		public Task MigrateUnassignedPumpingToFamily(Guid familyId)
		{
			return _syncService.MigrateUnassignedPumpingToFamily(_userSessionId, familyId);
		}

		#endregion Unassigned Pumping

        /// <summary>
        /// Builds the settings that key child stores by both child id and family id.
        /// </summary>
        private ChildActivityStoreSettings CreateStoreSettingsForChild(Child child)
        {
            return new ChildActivityStoreSettings(child.ChildId, child.FamilyId);
        }

	    /// <summary>
	    /// Sends each queued marketing tag whose timestamp is within the last three days, and drops
	    /// any older tag. A failed send is logged and the tag stays queued for the next call. The
	    /// settings are saved only when the number of queued tags changed, and an emptied queue is
	    /// set to null.
	    /// </summary>
	    public async Task SyncMarketingTags()
	    {
		    if (_appSettings.MarketingAnalytics.MarketingTagsToSend?.Count > 0)
		    {
			    var utcNow = DateTime.UtcNow;
			    // Tags are removed from the live dictionary while the loop runs over this copy.
			    var copyOfTags = _appSettings.MarketingAnalytics.MarketingTagsToSend.ToDictionary(d => d.Key, d => d.Value); // Copy the dictionary so we can safely add/remove tags

			    foreach (var tag in copyOfTags)
			    {
					// If the tag is older than 3 days, then discard it
				    if (tag.Value < utcNow.AddDays(-3))
				    {
					    _appSettings.MarketingAnalytics.MarketingTagsToSend.Remove(tag.Key);
					    continue;
				    }

				    try
					{
						// No ConfigureAwait here, so execution resumes on the captured context
						// after each send.
						await _syncService.AddMarketingTag(_userSessionId, tag.Key);
						_appSettings.MarketingAnalytics.MarketingTagsToSend.Remove(tag.Key);
					}
					catch (Exception ex)
					{
						var analytics = _locator.Container.Resolve<IAnalytics>();
						// Without analytics the error is dropped, but the tag still stays queued.
						if (analytics == null) continue;

						analytics.TrackSyncingErrorEvent("SyncMarketingTags", ex, null);
					}				    
			    }

			    // For example, with three tags of which one expired, one sent and one failed, the
			    // count drops from three to one and the settings are saved.
			    if (copyOfTags.Count != _appSettings.MarketingAnalytics.MarketingTagsToSend.Count)
			    {
					// If all the tags were sent to the server, remove the entire entry and save it
					if (_appSettings.MarketingAnalytics.MarketingTagsToSend.Count == 0)
					{
						_appSettings.MarketingAnalytics.MarketingTagsToSend = null;
					}
					await _appSettings.SaveMarketingAnalytics();
				}				
		    }
	    }

	    /// <summary>
	    /// True only when the query succeeded and the response reports that local data changed. A
	    /// null response means the fetch threw.
	    /// </summary>
	    public async Task<bool> SyncLiveEvents()
	    {
			var store = _locator.Container.Resolve<IEntityStore<LiveEvent>>();

			var queryResponse = await GetAndProcessGlobalEntitiesFromServer(store).ConfigureAwait(false);
			// GetAndProcessGlobalEntitiesFromServer returns null when the fetch threw.
			if (queryResponse != null && queryResponse.IsSuccess && queryResponse.WasLocalUpdatedFromServer)
			{
				return true;
			}
			return false;
		}

		#region Push Notifications

	    /// <summary>
	    /// Creates and persists a push installation id on first use and hands it to the service. It
	    /// re-registers unless the same channel was registered under 30 days ago. For example, a
	    /// same-channel registration 12 days ago returns early, and one 31 days ago registers
	    /// again. The channel and UTC time are recorded only after the registration call returns.
	    /// </summary>
	    public async Task RegisterForPushNotifications(string platform, string pushChannel, Dictionary<string, MessageTemplate> templates)
	    {
			// Get or add the PushInstallationId so it's consistent across register and unregister
			var pushInstallationId = _appSettings.DeviceInfo.PushInstallationId;
			// An unset id always leads to registration, whatever channel was registered before.
			if (pushInstallationId == default(Guid))
			{
				pushInstallationId = Guid.NewGuid();
				_appSettings.DeviceInfo.PushInstallationId = pushInstallationId;
				_appSettings.SaveDeviceInfo();

				// Set the pushInstallationId so it's in the header to be read by the server
				_syncService.SetPushInstallationId(pushInstallationId);
			}
			else if (_appSettings.LastRegisteredPushNotificationChannel == pushChannel && _appSettings.LastRegisteredPushNotificationChannelOn.HasValue)
			{
				var daysSinceLastRegistration = DateTime.UtcNow - _appSettings.LastRegisteredPushNotificationChannelOn.Value;
				if (daysSinceLastRegistration.TotalDays < 30)
				{
					return;
				}
			}

			var settings = new PushRegistrationSettings { PushInstallationId = pushInstallationId, Platform = platform, PushChannel = pushChannel, Templates = templates };

			await _syncService.RegisterForPushNotifications(_userSessionId, settings).ConfigureAwait(false);
			_appSettings.LastRegisteredPushNotificationChannel = pushChannel;
			_appSettings.LastRegisteredPushNotificationChannelOn = DateTime.UtcNow;
	    }

	    /// <summary>
	    /// Does nothing when no installation id is set. Otherwise it unregisters, then clears and
	    /// persists the id and resets the service header. The cleared id means the next
	    /// registration takes the new-id branch, whatever time was recorded before.
	    /// </summary>
	    public async Task UnRegisterForPushNotifications()
	    {
			if (_appSettings.DeviceInfo.PushInstallationId == Guid.Empty)
			{
				return;
			}

			await _syncService.UnRegisterForPushNotifications(_userSessionId).ConfigureAwait(false);
			_appSettings.DeviceInfo.PushInstallationId = Guid.Empty;
			_appSettings.SaveDeviceInfo();

			// Set the pushInstallationId so it's in the header to be read by the server
			_syncService.SetPushInstallationId(Guid.Empty);

			// Only the channel is cleared. The last registration time is left as it was.
			_appSettings.LastRegisteredPushNotificationChannel = String.Empty;
		}
		#endregion Push Notifications
	}
}
