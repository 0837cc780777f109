using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Messages;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.ViewModels.Messages;

namespace FenraVel.ViewModels
{
    public partial class ViewModelLocator : INotifyPropertyChanged
    {
        #region Member

        private static Dictionary<Guid, IMilkBankStateManager> _milkBankStateManagers = new Dictionary<Guid, IMilkBankStateManager>();

        #endregion

        #region Reminder Engine               

        public static Task RefreshReminderEngineAsNeeded()
        {
           return GlobalServices.ReminderEngine.RefreshReminderNotificationsAsync();
        }

        public int GetActivityCountForChild(Guid childId, Guid familyId)
        {
            var menuItems = GetAllAvailableMenuItems();

            int count = 0;
            // Only log-type items backed by a store are counted; with no matching items the result
            // is 0.
            foreach (var menuItem in menuItems.Where(i => i.IsActivityWithStore && i.ActivityType == ActivityType.Child))
            {
                var iGenericActivityStoreType = typeof(IChildActivityStore<>).MakeGenericType(menuItem.TypeOfActivity);
                // Each store is resolved with settings for this child and family, so the sum
                // covers that pair only, e.g. stores reporting 3 and 5 give 8.
                var settings = new ChildActivityStoreSettings(childId, familyId);
                // Container.Resolve has two type parameters, so the open generic definition is
                // taken from a delegate and closed over IChildActivityStore of this item's type
                // and ChildActivityStoreSettings.
                var resolveMethod = new Func<object, object>(ContainerLocator.Container.Resolve<object, object>).GetMethodInfo().GetGenericMethodDefinition().MakeGenericMethod(iGenericActivityStoreType, typeof(ChildActivityStoreSettings));
                
                var store = resolveMethod.Invoke(ContainerLocator.Container, new object[] { settings });
                // GetActivityCount is found by name on the runtime store type, so a store lacking
                // a parameterless GetActivityCount makes this null and the Invoke below throws.
                var getActivityCountMethod = store.GetType().GetRuntimeMethod("GetActivityCount", new Type[] { });
                var result = getActivityCountMethod.Invoke(store, null);
                count += (int)result;
            }

            return count;
        }

        #endregion

        #region Busy Syncing

        public async static Task CheckAndPerformInitialSyncing(bool displayError, bool doNotSyncActivityData)
        {
            // Every exit path below clears this flag again, including the early returns after a
            // failed sync or a lost selection.
            SetIsBusySyncingFlag(true);

            var clientUpdatedObjects = false;
            var clientUser = GlobalSettings.AppSettings.UserAccount;

            try
            {
                // load the clientUserInfo
                var response = await GlobalServices.RegistrationService.SyncUserFamilyAndChild(clientUser).ConfigureAwait(false);

                // just check to see if the client object was updated, regardless of the server object we want to maintain the 
                // invariant that if the client object was updated that we save the settings
                clientUpdatedObjects = response.SaveClientObject;

                // When only the server copy changed, client children still carrying
                // DateTime.MinValue take their CreatedOn from the matching server child by
                // ChildId.
                if (!response.SaveClientObject && response.SaveServerObject)
                {
                    // the response updated the server object, check for children created on the client without a creation date
                    var newlyCreatedChildrenOnClient = clientUser.Families.Where(f => f.Children != null)
                                                                         .SelectMany(f => f.Children)
                                                                         .Where(c => c != null && c.CreatedOn == DateTime.MinValue).ToList();

                    if (newlyCreatedChildrenOnClient.Count > 0)
                    {
                        if (response.User != null && response.User.Families != null && response.User.Families.Count > 0)
                        {
                            // hmm a user is found and we do have families, so let's check these families, since we already found the newly
                            // appeared children on client, this logic here is to update their createdOn dates by using the pre-existing content
                            //  found on the server payload.
                            var newlyCreatedChildrenFoundOnServerPayload = false;
                            foreach (var clientChild in newlyCreatedChildrenOnClient)
                            {
                                var serverChild = response.User.Families.Where(f => f.Children != null && f.Children.Count > 0).SelectMany(f => f.Children).FirstOrDefault(c => c?.ChildId == clientChild.ChildId);
                                if (serverChild != null && clientChild.CreatedOn != serverChild.CreatedOn)
                                {
                                    newlyCreatedChildrenFoundOnServerPayload = true;
                                    clientChild.CreatedOn = serverChild.CreatedOn;
                                }
                            }

                            // The account is saved here only if at least one CreatedOn actually
                            // changed.
                            if (newlyCreatedChildrenFoundOnServerPayload)
                            {
                                // ok we did update the createdOn dates, let's save them
                                GlobalSettings.AppSettings.SaveUserAccount();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed user, family and child sync stops start-up syncing entirely: purchases,
                // device info and activity data are all skipped.
                TrackSyncingError("CheckAndPerformInitialSyncing_LongRunningLogic", ex);

                if (displayError)
                {
                    DisplaySyncError(ex);
                }

                // set the flag and return
                SetIsBusySyncingFlag(false);
                return;
            }

            // Set from SaveClientObject before any branch, so the account is saved whenever the
            // server changed the client object.
            if (clientUpdatedObjects)
            {
                GlobalSettings.AppSettings.SaveUserAccount();

                // now that we perform a full replace merge, notify add-on status has been refreshed
                Messenger.Default.Send(new RefreshAddOnStatusMessage(false));

                // check that the selected child and family still exist in the user account
                var fullReplaceMergeRefreshSelectedChildAndFamilyState = false;
                var selectedFamilyFoundInUserAccount = false;

                var appSettings = GlobalSettings.AppSettings;
                var selectedChildId = appSettings?.SelectedChild?.ChildId;
                var selectedFamilyId = appSettings?.SelectedFamily?.FamilyId;

                // The ids are nullable, so a missing selection gives null, which still passes this
                // test; it then fails the lookups below and clears the selection.
                if ((selectedChildId != Guid.Empty) && (selectedFamilyId != Guid.Empty))
                {
                    // so we need to check if these child/family account objects match the user appsettings
                    if (appSettings.UserAccount.Families != null && appSettings.UserAccount.Families.Count > 0)
                    {
                        // The selected child must exist and be active in some family; an inactive
                        // child counts as gone.
                        fullReplaceMergeRefreshSelectedChildAndFamilyState = appSettings.UserAccount.Families.Any(f => f.Children.Any(c => c.ChildId == selectedChildId && !c.IsInactive));
                        selectedFamilyFoundInUserAccount = appSettings.UserAccount.Families.Any(f => f.FamilyId == selectedFamilyId);
                    }
                }

                // If either the family or the active child is missing, the selection is cleared
                // and syncing ends without refreshing purchases, device info or activity data.
                if ((!selectedFamilyFoundInUserAccount) || (!fullReplaceMergeRefreshSelectedChildAndFamilyState))
                {
                    // so this full merge resulted in selected child and family not found in the user account anymore,
                    // we will clear the state of the appSettings, and ask everyone to verify the selection
                    // so that everyone knows there is nothing selected now
                    appSettings.SelectedFamily = null;
                    appSettings.SelectedChild = null;

                    Messenger.Default.Send(new VerifySelectedFamilyAndChildMessage());

                    SetIsBusySyncingFlag(false);
                    return;
                }
            }

            var deviceInfo = GlobalSettings.AppSettings.DeviceInfo;

            // try and get the latest purchases from the server...
            var refreshAddOn = await GlobalServices.PurchaseLevelManager.GetLatestPurchasesFromServer(deviceInfo.InstanceId)
                                                                        .ConfigureAwait(false);
            // Add-on status is broadcast again only when the purchase refresh reports a change.
            if (refreshAddOn)
            {
                Messenger.Default.Send(new RefreshAddOnStatusMessage(false));
            }

            await CreateUpdateDeviceInfo().ConfigureAwait(false);

            // Activity data is synced last, after account, purchases and device info.
            if (!doNotSyncActivityData)
            {
                await CreateSyncEngineAndPerformSync().ConfigureAwait(false);
            }

            SetIsBusySyncingFlag(false);
        }

        #endregion

        #region In-Process Activity Syncing

        public async static Task SyncInProcessActivitiesWithUpdateInProcessActivityContainer(bool isCalledFromResume = false)
        {
            var anySyncing = await GlobalServices.SyncEngine.SyncInProcessActivities().ConfigureAwait(false);
            // Nothing is dispatched when no in-process activities were synced.
            if (anySyncing)
            {
                // perform a begin invoke here
                var dispatcher = GlobalServices.DispatcherService;
                // Messages, indicator refresh and list update run through the dispatcher, so this
                // method returns before they finish.
                dispatcher.BeginInvoke(async () =>
                {
                    // send message so that other view models know about incoming data from server.
                    Messenger.Default.Send<NewIPAReceivedFromServerMessage>(new NewIPAReceivedFromServerMessage());

                    // publish new data from server message
                    if (!isCalledFromResume)
                    {
                        // Skipped on resume so that only the in-process message goes out.
                        Messenger.Default.Send<NewDataReceivedFromServerMessage>(new NewDataReceivedFromServerMessage());
                    }

                    // refresh the in-process indicators
                    await GlobalServices.InProcessIndicatorService.RefreshIndicators();

                    // Update in-progress activity data
                    InProcessActivityContainer.UpdateInProcessActivityList();
                });
            }
        }

        #endregion
    }
}
