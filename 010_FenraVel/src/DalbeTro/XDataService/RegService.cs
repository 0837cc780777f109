/*
 * Client for a remote OData registration service that adds, updates, reads and syncs users,
 * families, children and device records, and also handles purchase validation and profile
 * deletion. Each public method builds its context through CreateContext, and most attach identity
 * headers through one of the Add…ToContext helpers. Each then runs a query, a service operation or
 * a batched SaveChanges inside Task.Run, and maps between service DTOs and local models through
 * the adapter classes. Add and update methods copy the saved DTO back into the caller's object, so
 * that object picks up values set by the server. SyncUserFamilyAndChild loads the server user and
 * families, reconciles each record by LastUpdatedOn with a one-second tolerance and by family
 * ownership, queues server changes in the same context, and saves them in one batch. The
 * purchase-list methods report failure through the response object instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.DataServiceClient.Common;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Settings;
using FenraVel.DataServiceClient.RegistrationService;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.Contracts.Models.Authentication;

using User = FenraVel.Models.Setting.User;
using Family = FenraVel.Models.Setting.Family;
using Child = FenraVel.Models.Setting.Child;
using DeviceInfo = FenraVel.Models.Setting.DeviceInfo;
using FenraVel.Contracts.Enums;

using ParAssistReg = FenraVel.DataServiceClient.RegistrationService;
using System.Data.Services.Client;

namespace DalbeTro.XDataService
{
    /// <summary>
    /// Every method builds its own FenraVelEntities context, so no tracked entities or request
    /// headers carry over from one call to the next.
    /// </summary>
    public class RegService : IRegistrationService
    {
        /// <summary>
        /// Serializes the purchase header payload, the LastSyncedOn header and the user sent with
        /// delete requests, and deserializes the JSON answers to delete requests.
        /// </summary>
        private readonly ISerializer _serializer;
        /// <summary>
        /// Base address for every context and for the relative service-operation URIs. Its last
        /// path segment is RegistrationService.svc with no trailing slash, so resolving
        /// "RegistrationService.svc/Name" against it replaces that segment. The result is the
        /// service root followed by /Name, not a doubled segment.
        /// </summary>
        private readonly Uri _serviceURI;

        public RegService(ISerializer serializer)
        {
            _serializer = serializer;
            _serviceURI = new Uri("https://data.service.example/RegistrationService.svc");
        }        

        #region User Methods        
        /// <summary>
        /// Adds User entity on the server. If add is successful assigns all the server generated
        /// fields of local 'user' entity to preserve local user<->server user identity
        /// </summary>
        /// <param name="user"></param>
        /// <param name="authResult"></param>
        /// <returns></returns> 
        public async Task<User> AddUser(User user, AuthResult authResult)
        {
            // This method is authenticated by the auth provider and token headers, not by a user
            // session id like the methods below. The headers are added to every request this
            // context sends.
            FenraVelEntities context = CreateContext();
            AddSecurityTokenToContext(context, authResult);

            var userToAdd = new ParAssistReg.User();
            // Unlike the family and child adapters, UserAdapter.ToDTO is given the context as well
            // as the two objects.
            UserAdapter.ToDTO(user, userToAdd, context);

            context.AddToUsers(userToAdd);
            // If SaveChanges throws, the exception surfaces at this await and ToPOCO below is
            // never reached, so the caller's user object stays unchanged.
            await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);

            //To set back the server generated ids. In future if we make changes to SaveChanges, the server side object updation
            //may not be true. So we make sure if add is successfull this call is made.
            UserAdapter.ToPOCO(userToAdd, user);

            return user;
        }

        /// <summary>
        /// Calls server for update user.
        /// </summary>        
        /// <param name="userSessionId"></param>
        /// <param name="user"></param>
        /// <param name="onlySimpleFields"></param>
        /// <returns></returns>
        public async Task<User> UpdateUser(string userSessionId, User user, bool onlySimpleFields)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            // The Users query has no filter. The UserSessionId header is the only thing that tells
            // the server whose record to return, and the first entry in the result is used.
            var userCollection = new DataServiceCollection<ParAssistReg.User>();
            await Task.Run(() => userCollection.Load(context.Users)).ConfigureAwait(false);
            if (userCollection.Count == 0)
            {
                // An update with no matching server row fails instead of creating one.
                // GetUserFromToken returns null in the same situation.
                throw new Exception("User Not Found. UserId:" + user.UserId);
            }

            ParAssistReg.User userToUpdate = userCollection.First();            
            // With onlySimpleFields set, only these five fields are overwritten and every other
            // field of the server row keeps its loaded value. Otherwise the adapter copies the
            // whole local user into the DTO.
            if (!onlySimpleFields)
            {
                UserAdapter.ToDTO(user, userToUpdate, context);
            }
            else
            {
                userToUpdate.Name = user.Name;
                userToUpdate.Email = user.Email;
                userToUpdate.UseMetric = user.UseMetric;
                userToUpdate.LastUpdatedOn = user.LastUpdatedOn;
                userToUpdate.IsAppReviewed = user.IsAppReviewed;
            }

            // The entity was loaded through the context and is tracked by it, so the changes made
            // above are sent when the batch is saved.
            await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);

            // Copies the saved server row back, so any server-side values replace the caller's
            // values before the same object is returned.
            UserAdapter.ToPOCO(userToUpdate, user);

            return user;
        }        

        public async Task<string> GetAuthTokenFromSessionId(string sessionId)
        {
            FenraVelEntities context = CreateContext();
            AddAuthSessionIdToContext(context, sessionId);

            // Runs a service operation by name, and the auth session id header selects the result.
            // FirstOrDefault returns null when the operation yields no strings.
            var query = context.CreateQuery<string>("GetAuthTokenFromSessionId");
            IEnumerable<string> results = await Task.Run(() => query.Execute()).ConfigureAwait(false);
            return results.FirstOrDefault();
        }

        public async Task<string> GetUserSessionId(AuthResult authResult)
        {
            FenraVelEntities context = CreateContext();
            AddSecurityTokenToContext(context, authResult);

            // Same pattern as above, but identified by provider and token headers. The first
            // string returned is taken as the session id, or null if none is returned.
            var query = context.CreateQuery<string>("GetUserWithSessionId");
            IEnumerable<string> results = await Task.Run(() => query.Execute()).ConfigureAwait(false);
            return results.FirstOrDefault();
        }

        public async Task<User> GetUserFromToken(AuthResult authResult)
        {
            FenraVelEntities context = CreateContext();
            AddSecurityTokenToContext(context, authResult);

            var userCollection = new DataServiceCollection<ParAssistReg.User>();
            // Expanding IAPTrials pulls the user's trial records into the same response, so ToPOCO
            // can map them without another request.
            await Task.Run(() => userCollection.Load(context.Users.Expand("IAPTrials"))).ConfigureAwait(false);

            // A missing user is reported as null here, not as an exception.
            if (userCollection.Count == 0)
            {
                return null;
            }

            var serverUser = userCollection.First();
            var user = new User();
            UserAdapter.ToPOCO(serverUser, user);

            return user;
        }
        #endregion

        #region Family and Children Methods
        public async Task<IEnumerable<Family>> GetFamiliesForCurrentUser(string userSessionId)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            // Binding the collection to this context lets the continuation loop below keep
            // appending pages to the same collection.
            var familyCollection = new DataServiceCollection<ParAssistReg.Family>(context);
            // The nested expand brings each family's children and each child's BirthVitalStat back
            // in one response.
            var query = context.Families.Expand("Children/BirthVitalStat");
            await Task.Run(() => familyCollection.Load(query));
            // The server may page the result. Each Continuation link is loaded into the same
            // collection until none remains, so a result split into three pages ends with all
            // three pages in familyCollection.
            while (familyCollection.Continuation != null)
            {
                await Task.Run(() => familyCollection.Load(context.Execute<ParAssistReg.Family>(familyCollection.Continuation.NextLinkUri))).ConfigureAwait(false);
            }

            var families = new List<Family>();
            // Every server family is mapped into a new local Family, so the returned list shares
            // no objects with the context.
            foreach (var serverFamily in familyCollection)
            {
                var clientFamily = new Family();
                FamilyAdapter.ToPOCO(serverFamily, clientFamily);
                families.Add(clientFamily);
            }

            return families;
        }

        public async Task<Family> AddFamily(string userSessionId, Family family)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            var familyToAdd = new ParAssistReg.Family();
            FamilyAdapter.ToDTO(family, familyToAdd);

            context.AddToFamilies(familyToAdd);
            // A UserFamily row is queued with the family so both are saved in the same batch. It
            // references the family object rather than an id, and takes its UserId from the
            // family's OwnerId.
            context.AddToUserFamilies(
                new ParAssistReg.UserFamily
                {
                    Family = familyToAdd,
                    UserId = family.OwnerId,
                });

            await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);

            // After the batch succeeds, values the server set on familyToAdd are copied back onto
            // the caller's family.
            FamilyAdapter.ToPOCO(familyToAdd, family);
            return family;
        }

        public async Task<Family> UpdateFamily(string userSessionId, Family family, bool onlySimpleFields)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            var familyCollection = new DataServiceCollection<ParAssistReg.Family>(context);
            // Unlike UpdateUser, the row is selected by an Id filter in the query itself, using
            // the local FamilyId.
            await Task.Run(() => familyCollection.Load(context.Families.Where(f => f.Id == family.FamilyId))).ConfigureAwait(false);
            if (familyCollection.Count == 0)
            {
                throw new Exception("No family found");
            }

            ParAssistReg.Family resultingFamily = familyCollection.First();
            // The simple-field path copies only Name and LastUpdatedOn. The full path lets the
            // adapter overwrite the DTO from the local family.
            if (!onlySimpleFields)
            {
                FamilyAdapter.ToDTO(family, resultingFamily);
            }
            else
            {
                resultingFamily.Name = family.Name;
                resultingFamily.LastUpdatedOn = family.LastUpdatedOn;
            }

            await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);

            FamilyAdapter.ToPOCO(resultingFamily, family);
            return family;
        }

        public async Task<Child> AddChild(string userSessionId, Child child)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            var childToAdd = new ParAssistReg.Child();
            ChildAdapter.ToDTO(child, childToAdd);

            // The child and its BirthVitalStat are queued separately. The vital-stat object
            // attached by ChildAdapter.ToDTO is added to its own entity set so the same batch
            // saves both.
            context.AddToChildren(childToAdd);
            context.AddToVitalStats(childToAdd.BirthVitalStat);

            await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);

            ChildAdapter.ToPOCO(childToAdd, child);
            return child;
        }

        public async Task<Child> UpdateChild(string userSessionId, Child child)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            var childCollection = new DataServiceCollection<ParAssistReg.Child>(context);
            // Loads only the child whose Id equals the local ChildId. An empty result throws
            // instead of adding a new child.
            await Task.Run(() => childCollection.Load(context.Children.Where(c => c.Id == child.ChildId))).ConfigureAwait(false);
            if (childCollection.Count == 0)
            {
                throw new Exception("No child found");
            }
            var childToUpdate = childCollection.First();

            // Child updates have no simple-field mode: the adapter always copies the whole local
            // child onto the loaded DTO.
            ChildAdapter.ToDTO(child, childToUpdate);
            await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);

            ChildAdapter.ToPOCO(childToUpdate, child);
            return child;

        }
        #endregion

        #region DeviceInfo Methods        
        /// <summary>
        /// Adds DeviceInfo entity on the server. If add is successful assigns all the server generated
        /// fields of local 'deviceInfo' entity.
        /// </summary>
        public async Task<DeviceInfo> AddDeviceInfo(string userSessionId, DeviceInfo deviceInfo, bool isAnalyticsOn, Guid userId)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            var deviceInfoToAdd = new ParAssistReg.DeviceInfo();
            DeviceInfoAdapter.ToDTO(deviceInfo, deviceInfoToAdd);
            // UserId and IsAnalyticsOn are set after ToDTO, so the parameters take precedence over
            // anything the adapter copied into those fields.
            deviceInfoToAdd.UserId = userId;
            deviceInfoToAdd.IsAnalyticsOn = isAnalyticsOn;

            context.AddToDeviceInfoes(deviceInfoToAdd);
            await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);

            //To set back the server generated ids. In future if we make changes to SaveChanges, the server side object updation
            //may not be true. So we make sure if add is successfull this call is made.
            DeviceInfoAdapter.ToPOCO(deviceInfoToAdd, deviceInfo);

            return deviceInfo;
        }

        /// <summary>
        /// Updates DeviceInfo entity on the server.
        /// </summary> 
        public async Task<DeviceInfo> UpdateDeviceInfo(string userSessionId, DeviceInfo deviceInfo, bool isAnalyticsOn)
        {
            FenraVelEntities context = CreateContext();
            // The DeviceInfoId travels as a request header next to the session id. The unfiltered
            // DeviceInfoes query below depends on that header to return the intended record.
            AddUserSessionAndDeviceInfoIdToContext(context, userSessionId, deviceInfo.DeviceInfoId);

            var deviceInfos = new DataServiceCollection<ParAssistReg.DeviceInfo>(context);
            await Task.Run(() => deviceInfos.Load(context.DeviceInfoes)).ConfigureAwait(false);
            if (deviceInfos.Count == 0)
            {
                throw new Exception("No DeviceInfo found");
            }

            ParAssistReg.DeviceInfo resultingDeviceInfo = deviceInfos.First();

            // The adapter overwrites the loaded record first, and only then is IsAnalyticsOn set
            // from the parameter, so the parameter wins.
            DeviceInfoAdapter.ToDTO(deviceInfo, resultingDeviceInfo);
            resultingDeviceInfo.IsAnalyticsOn = isAnalyticsOn;

            await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);

            DeviceInfoAdapter.ToPOCO(resultingDeviceInfo, deviceInfo);
            return deviceInfo;
            
        }
        #endregion

        #region Sync Methods.

        /// <summary>
        /// Two-way sync of the user, families and children. Client-side changes are made directly
        /// on clientUser and flagged with SaveClientObject. Server-side changes are queued in one
        /// context and flagged with SaveServerObject, then saved together at the end.
        /// </summary>
        public async Task<RegistrationSyncResponse> SyncUserFamilyAndChild(string userSessionId, User clientUser)
        {
            var response = new RegistrationSyncResponse();

            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            var userCollection = new DataServiceCollection<ParAssistReg.User>();
            var familyCollection = new DataServiceCollection<ParAssistReg.Family>();

            // Both collections are loaded before any comparison is made. Families are paged in the
            // same way as in GetFamiliesForCurrentUser.
            await Task.Run(() => userCollection.Load(context.Users.Expand("IAPTrials"))).ConfigureAwait(false);
            await Task.Run(() => familyCollection.Load(context.Families.Expand("Children/BirthVitalStat"))).ConfigureAwait(false);
            while (familyCollection.Continuation != null)
            {
                await Task.Run(() => familyCollection.Load(context.Execute<ParAssistReg.Family>(familyCollection.Continuation.NextLinkUri))).ConfigureAwait(false);
            }

            //Server should always have a user
            if (userCollection.Count == 0)
            {
                throw new Exception("No user found to sync");
            }

            var serverUser = userCollection.First();
            // The user is reconciled first. Any server change it makes is only queued in the
            // context, and is saved only if execution reaches the SaveChanges below.
            SyncUserInternal(clientUser, serverUser, context, response);            

            //Server data can be empty, as user could managing a family(with children) with only one familyshare on his device. 
            //At that point user can delete all the data and server context will be empty.
            if (familyCollection.Count == 0)
            {
                // With no server families and some local ones, the local list is emptied and the
                // method returns at once. Anything SyncUserInternal queued for the server is not
                // saved on this path. With neither side having families, the call throws.
                if (clientUser.Families != null && clientUser.Families.Count > 0)
                {
                    clientUser.Families.Clear();
                    response.SaveClientObject = true;
                    return response;
                }
                else
                {
                    throw new Exception("No families found to sync");
                }
            }

            SyncFamilyAndChildrenInternal(clientUser.UserId, clientUser.Families, familyCollection, context, response);

            // The reload after saving runs only when something was queued for the server.
            // context.Users.First() issues a fresh query, and OverwriteChanges makes the returned
            // values replace the tracked ones.
            if (response.SaveServerObject)
            {
                await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);

                var user = new User();
                ParAssistReg.User updatedServerUser = context.Users.First();
                UserAdapter.ToPOCO(updatedServerUser, user);

                // ToList executes the Families query, so the MasterUserId match and the children
                // filter below run in memory on the loaded rows.
                var serverOwnerFamily = context.Families.ToList().FirstOrDefault(f => f.MasterUserId == updatedServerUser.Id);
                if (serverOwnerFamily != null)
                {
                    var localOwnerOfFamily = new Family();
                    FamilyAdapter.ToPOCO(serverOwnerFamily, localOwnerOfFamily);
                    user.Families = new ObservableCollection<Family> { localOwnerOfFamily };
                    localOwnerOfFamily.Children = new ObservableCollection<Child>();
                    foreach (var c in context.Children.ToList().Where(c => c.FamilyId == localOwnerOfFamily.FamilyId))
                    {
                        var newLocalChild = new Child();
                        ChildAdapter.ToPOCO(c, newLocalChild);
                        localOwnerOfFamily.Children.Add(newLocalChild);
                    }
                    // response.User is set only when the family owned by this user has at least
                    // one child. An owned family with no children leaves it null.
                    if (localOwnerOfFamily.Children.Count > 0)
                    {
                        response.User = user;
                    }
                }
            }
            return response;
        }

        private void SyncUserInternal(User clientUser, ParAssistReg.User serverUser, FenraVelEntities context, RegistrationSyncResponse response)
        {
            // CreatedOn always follows the server. It is only rewritten when the two values differ
            // by more than one second, so small clock or precision differences do not flag a
            // client save.
            if ((clientUser.CreatedOn - serverUser.CreatedOn.ToLocalTimeFromServerUtc()).Duration() > TimeSpan.FromSeconds(1))
            {
                clientUser.CreatedOn = serverUser.CreatedOn.ToLocalTimeFromServerUtc();
                response.SaveClientObject = true;
            }

            // LicenseKey always follows the server and is compared as plain equality.
            if (clientUser.LicenseKey != serverUser.LicenseKey)
            {
                clientUser.LicenseKey = serverUser.LicenseKey;
                response.SaveClientObject = true;
            }

            // A server user with no LastUpdatedOn is treated as DateTime.MinValue. Any real client
            // timestamp is then newer, so the client user is pushed to the server.
            DateTime serverLastUpdatedOnInLocal = serverUser.LastUpdatedOn.HasValue ? serverUser.LastUpdatedOn.Value.ToLocalTimeFromServerUtc() : DateTime.MinValue;
            // Timestamps within one second count as equal, and nothing more is synced for the
            // user. For example, client 12:00:00.2 and server 12:00:00.9 differ by 0.7 s, so the
            // method returns here.
            if ((serverLastUpdatedOnInLocal - clientUser.LastUpdatedOn).Duration() < TimeSpan.FromSeconds(1))
            {
                return;
            }

            // Otherwise the newer side wins: a newer client queues an explicit update of the
            // server row, and a newer server overwrites the client user.
            if (clientUser.LastUpdatedOn > serverLastUpdatedOnInLocal)
            {
                UserAdapter.ToDTO(clientUser, serverUser, context);
                context.UpdateObject(serverUser);
                response.SaveServerObject = true;
            }
            else if (serverLastUpdatedOnInLocal > clientUser.LastUpdatedOn)
            {
                UserAdapter.ToPOCO(serverUser, clientUser);
                response.SaveClientObject = true;
            }
        }

        private void SyncFamilyAndChildrenInternal(Guid userId, ObservableCollection<Family> clientFamilies, DataServiceCollection<ParAssistReg.Family> serverFamilies,
            FenraVelEntities context, RegistrationSyncResponse response)
        {
            // First pass, from server to client: families missing locally are added, and existing
            // ones are replaced when the server copy is newer by more than one second. A server
            // family with a null LastUpdatedOn never overwrites the client.
            foreach (var serverFamily in serverFamilies)
            {
                var refFamily = serverFamily;
                Family clientFamily = clientFamilies.FirstOrDefault(f => f.FamilyId == refFamily.Id);
                if (clientFamily == null)
                {
                    var newClientFamily = new Family();
                    FamilyAdapter.ToPOCO(serverFamily, newClientFamily);
                    clientFamilies.Add(newClientFamily);
                    response.SaveClientObject = true;
                }
                else
                {
                    //downlink
                    if (serverFamily.LastUpdatedOn != null)
                    {
                        var serverFamilyLastUpdatedInThisTimeZone = serverFamily.LastUpdatedOn.Value.ToLocalTimeFromServerUtc();
                        if ((serverFamilyLastUpdatedInThisTimeZone - clientFamily.LastUpdatedOn).Duration() > TimeSpan.FromSeconds(1)
                            && (serverFamilyLastUpdatedInThisTimeZone > clientFamily.LastUpdatedOn))
                        {
                            FamilyAdapter.ToPOCO(serverFamily, clientFamily);
                            response.SaveClientObject = true;
                        }
                    }
                }
            }

            // Second pass, from client to server. It iterates over a snapshot because families may
            // be removed from clientFamilies inside the loop, and a live enumeration would then
            // throw.
            foreach (var clientFamily in clientFamilies.ToList())
            {
                // Ownership decides direction. Only families whose OwnerId equals the syncing user
                // are created or updated on the server.
                var clientFamilyOwnedByDevice = clientFamily.OwnerId == userId;
                var refFamily = clientFamily;
                var serverFamily = serverFamilies.FirstOrDefault(f => f.Id == refFamily.FamilyId);

                if (clientFamilyOwnedByDevice)
                {
                    // An owned family with no server row is queued as a new server family. It is
                    // then used as serverFamily so its children are synced into it below.
                    if (serverFamily == null)
                    {
                        var newServerFamily = new ParAssistReg.Family();
                        FamilyAdapter.ToDTO(clientFamily, newServerFamily);
                        context.AddToFamilies(newServerFamily);
                        response.SaveServerObject = true;
                        serverFamily = newServerFamily;
                    }
                    //uplink
                    else if (serverFamily.LastUpdatedOn != null)
                    {
                        // Uplink needs the client to be newer by more than one second. For
                        // example, client 12:00:05 against server 12:00:03 is 2 s newer, so the
                        // server row is overwritten and marked for update.
                        var serverFamilyLastUpdatedInThisTimeZone = serverFamily.LastUpdatedOn.Value.ToLocalTimeFromServerUtc();
                        if ((clientFamily.LastUpdatedOn - serverFamilyLastUpdatedInThisTimeZone).Duration() > TimeSpan.FromSeconds(1)
                            && (clientFamily.LastUpdatedOn > serverFamilyLastUpdatedInThisTimeZone))
                        {
                            FamilyAdapter.ToDTO(clientFamily, serverFamily);
                            context.UpdateObject(serverFamily);
                            response.SaveServerObject = true;
                        }
                    }
                }

                // A family that is not owned and is missing on the server ends up here with
                // serverFamily null, and is removed from the client together with its children.
                if (serverFamily != null)
                {
                    SyncChildrenInternal(clientFamily.Children, serverFamily.Children, clientFamilyOwnedByDevice, context, response);
                }
                else
                {
                    //Delete of the non owner is achived here
                    clientFamily.Children.Clear();
                    clientFamilies.Remove(clientFamily);
                    response.SaveClientObject = true;
                }
            }
        }

        private void SyncChildrenInternal(ObservableCollection<Child> clientChildren, DataServiceCollection<ParAssistReg.Child> serverChildren, bool ownerOfFamily,
            FenraVelEntities context, RegistrationSyncResponse response)
        {
            // Downlink for children mirrors the family pass: missing children are added locally,
            // and children that are newer on the server by more than one second overwrite the
            // local copy.
            foreach (var serverChild in serverChildren)
            {
                var refServerChild = serverChild;
                Child clientChild = clientChildren.FirstOrDefault(c => c.ChildId == refServerChild.Id);
                if (clientChild == null)
                {
                    var newClientChild = new Child();
                    ChildAdapter.ToPOCO(serverChild, newClientChild);
                    clientChildren.Add(newClientChild);
                    response.SaveClientObject = true;
                }
                else
                {
                    //Perform downlink
                    if (serverChild.LastUpdatedOn != null)
                    {
                        var serverChildUpdatedOnInThisTimezone = serverChild.LastUpdatedOn.Value.ToLocalTimeFromServerUtc();
                        if ((serverChildUpdatedOnInThisTimezone - clientChild.LastUpdatedOn).Duration() > TimeSpan.FromSeconds(1)
                            && (serverChildUpdatedOnInThisTimezone > clientChild.LastUpdatedOn))
                        {
                            ChildAdapter.ToPOCO(serverChild, clientChild);
                            response.SaveClientObject = true;
                        }
                    }
                }
            }

            // Owners push local children to the server. Non-owners only drop local children that
            // the server no longer lists.
            if (ownerOfFamily)
            {
                foreach (var clientChild in clientChildren)
                {
                    var cc = clientChild;
                    var serverChildTeam = serverChildren.FirstOrDefault(c => c.Id == cc.ChildId);

                    //Add a create object in here
                    if (serverChildTeam == null)
                    {
                        // A local child absent on the server is created there together with its
                        // BirthVitalStat, so the owner's client side wins over a missing server
                        // row.
                        var newServerChild = new ParAssistReg.Child();
                        ChildAdapter.ToDTO(clientChild, newServerChild);
                        context.AddToChildren(newServerChild);
                        context.AddToVitalStats(newServerChild.BirthVitalStat);
                        response.SaveServerObject = true;
                    }
                    //Perform uplink
                    else if (serverChildTeam.LastUpdatedOn != null)
                    {
                        var serverTeamUpdatedOnInThisTimezone = serverChildTeam.LastUpdatedOn.Value.ToLocalTimeFromServerUtc();
                        // When the client child is newer by more than one second, both the child
                        // and its BirthVitalStat are marked as updated, so the vital-stat edits
                        // are saved along with the child.
                        if ((clientChild.LastUpdatedOn - serverTeamUpdatedOnInThisTimezone).Duration() > TimeSpan.FromSeconds(1)
                            && (clientChild.LastUpdatedOn > serverTeamUpdatedOnInThisTimezone))
                        {
                            ChildAdapter.ToDTO(clientChild, serverChildTeam);
                            context.UpdateObject(serverChildTeam);
                            context.UpdateObject(serverChildTeam.BirthVitalStat);
                            response.SaveServerObject = true;
                        }
                    }
                }
            }
            else
            {
                // The ToList snapshot lets the loop remove items from clientChildren while
                // iterating. Any local child whose id is not among the server children is removed.
                foreach (var clientChild in clientChildren.Where(c => !serverChildren.Any(s => s.Id == c.ChildId)).ToList())
                {
                    clientChildren.Remove(clientChild);
                    response.SaveClientObject = true;
                }
            }
        }

        public async Task<string> GetInviterUserName(string userSessionId, Guid shareId)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            // The share id is sent as a header on this context's requests in addition to the
            // session id.
            context.SendingRequest += (sender, args) =>
            {
                args.RequestHeaders["ShareFamilyUserId"] = shareId.ToString("D", CultureInfo.InvariantCulture);
            };

            // The relative path resolves to the GetInviterUserName operation under the service
            // root, as described for _serviceURI.
            var serverResponse = await Task.Run(() =>
                context.Execute<ParAssistReg.User>(new Uri(_serviceURI, "RegistrationService.svc/GetInviterUserName"))).ConfigureAwait(false);
            // First throws InvalidOperationException when the operation returns no user, so an
            // empty answer surfaces as an exception rather than null.
            return serverResponse.First().Name;
        }
        #endregion

        #region IAP Methods        
        public async Task<FenraVel.Models.Setting.Marketplace.PurchaseDetail> ValidatePurchase(string userSessionId, string instanceId,
            PurchaseResultFromQuery purchase, Guid familyId)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            // The purchase result is serialized, then passed through
            // SyncService.CompressForTransfer so it can travel as one header value.
            string purchaseResultToSend = SyncService.CompressForTransfer(_serializer.Serialize(purchase));
            string familyIdToSend = familyId.ToString("D", CultureInfo.InvariantCulture);
            context.SendingRequest += (sender, args) =>
            {
                args.RequestHeaders["PurchaseResult"] = purchaseResultToSend;
                args.RequestHeaders["FamilyId"] = familyIdToSend;
                args.RequestHeaders["InstanceId"] = instanceId;
            };

            var uri = new Uri(_serviceURI, "RegistrationService.svc/ProcessTransaction");
            IEnumerable<PurchaseDetail> serverResponse =
                await Task.Run(() => context.Execute<PurchaseDetail>(uri)).ConfigureAwait(false);
            PurchaseDetail serverDetail = serverResponse.FirstOrDefault();

            // No detail from the server yields null rather than an exception.
            if (serverDetail == null)
                return null;

            FenraVel.Models.Setting.Marketplace.PurchaseDetail clientPurchaseDetail =
                CreateLocalDetailFromServerDetail(instanceId, serverDetail);
            return clientPurchaseDetail;
        }

        public async Task<SyncQueryResponse<FenraVel.Models.Setting.Marketplace.PurchaseDetail>> GetPurchaseDetails(
            string userSessionId, string instanceId, DateTime? lastSyncedOn)
        {
            var response = new SyncQueryResponse<FenraVel.Models.Setting.Marketplace.PurchaseDetail>();
            try
            {
                FenraVelEntities context = CreateContext();

                AddUserSessionIdToContext(context, userSessionId);
                // The header is added only when a last-sync time is given. The time is converted
                // to UTC and serialized first. Without it, the request carries no LastSyncedOn
                // header.
                context.SendingRequest += (sender, args) =>
                {
                    if (lastSyncedOn != null)
                    {
                        args.RequestHeaders["LastSyncedOn"] = _serializer.Serialize(((DateTime)lastSyncedOn).ToUniversalTime());
                    }
                };

                var uri = new Uri(_serviceURI, "RegistrationService.svc/GetPurchaseDetails");
                IEnumerable<PurchaseDetail> serverResponse = await Task.Run(() =>
                    context.Execute<PurchaseDetail>(uri)).ConfigureAwait(false);
                var purchases = serverResponse.ToList();

                // Returned rows are split by IsDeleted: live rows become local details and deleted
                // rows contribute only their ids.
                response.Entities = (from serverDetail in purchases.Where(s => !s.IsDeleted)
                                     select CreateLocalDetailFromServerDetail(instanceId, serverDetail)).ToList();

                response.DeletedIds = (from serverDetail in purchases.Where(s => s.IsDeleted)
                                       select serverDetail.Id).ToList();

                // The count check keeps Max from running on an empty list. With no rows,
                // LastSyncedOn on the response is left as it was.
                if (purchases.Count > 0)
                {
                    //Automapper causes crash here. Manually doing.
                    response.LastSyncedOn = purchases.Max(p => p.LastSyncedOn);
                }

                // IsSuccess is set only after every step above has completed. Any exception skips
                // it, and the exception is stored on the response.
                response.IsSuccess = true;
            }
            catch (Exception ex)
            {
                response.Exception = ex;
            }

            return response;
        }

        public async Task<SyncQueryResponse<FenraVel.Models.Setting.Marketplace.PurchaseDetail>> ReassignFamilyOnPurchaseDetail(
            string userSessionId, string instanceId, FenraVel.Models.Setting.Marketplace.PurchaseDetail purchase, Guid familyId)
        {
            var response = new SyncQueryResponse<FenraVel.Models.Setting.Marketplace.PurchaseDetail>();
            try
            {
                FenraVelEntities context = CreateContext();

                AddUserSessionIdToContext(context, userSessionId);
                // Identifies the purchase to move and the target family by headers. Both Guids are
                // sent in "D" format with invariant culture.
                context.SendingRequest += (sender, args) =>
                {
                    args.RequestHeaders["PurchaseDetailId"] = purchase.Id.ToString("D", CultureInfo.InvariantCulture);
                    args.RequestHeaders["FamilyId"] = familyId.ToString("D", CultureInfo.InvariantCulture);
                    args.RequestHeaders["InstanceId"] = instanceId;
                };

                var uri = new Uri(_serviceURI, "RegistrationService.svc/ReassignFamilyOnPurchaseDetail");
                IEnumerable<PurchaseDetail> serverResponse = await Task.Run(() =>
                    context.Execute<PurchaseDetail>(uri)).ConfigureAwait(false);
                var purchases = serverResponse.ToList();

                response.Entities = (from serverDetail in purchases.Where(s => !s.IsDeleted)
                                     select CreateLocalDetailFromServerDetail(instanceId, serverDetail)).ToList();

                response.DeletedIds = (from serverDetail in purchases.Where(s => s.IsDeleted)
                                       select serverDetail.Id).ToList();

                if (purchases.Count > 0)
                {
                    //Automapper causes crash here. Manually doing.
                    response.LastSyncedOn = purchases.Max(p => p.LastSyncedOn.ToLocalTimeFromServerUtc());
                }

                response.IsSuccess = true;
            }
            catch (Exception ex)
            {
                response.Exception = ex;
            }

            return response;
        }
        #endregion

        #region Delete

        /// <summary>
        /// Passes User object to serialize with the request header, so that server can send back to yes/no response. If server responds back with can delete = true     
        /// it means, its possible to delete the user. Once this call returns true, the PerformDeleteProfileAndData can be called controller knows user consents.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public async Task<DeleteProfileResponse> CanDeleteProfile(User user, string userSessionId, string instanceId)
        {
            // The context already carries the session, instance and serialized user headers, so
            // the service operation needs no parameters of its own.
            FenraVelEntities context = GetContextForDeleteRequest(user, userSessionId, instanceId);
            var query = context.CreateQuery<string>("CanPerformDeleteProfileAndData");
            IEnumerable<string> deleteResponses = await Task.Run(() => query.Execute()).ConfigureAwait(false);
            //.asynqueryable.firstordefaultasync coudnt be used as this doesnt use the above calls serializedrequestheaders with the context :(
            var deleteResponseAsList = deleteResponses == null ? null : deleteResponses.ToList();
            var responseInJSON = deleteResponseAsList == null ? null : deleteResponseAsList.FirstOrDefault();
            var response = _serializer.Deserialize<DeleteProfileResponse>(responseInJSON);
            return response;
        }

        /// <summary>
        /// Passes User object to serialize with the request header, so that server can send back to yes/no response. After this call returns the profile and data related to that profile is deleted form the system.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public async Task<DeleteProfileResponse> PerformDeleteProfileAndData(User user, string userSessionId, string instanceId)
        {
            // Uses the same headers as CanDeleteProfile. Only the operation name differs.
            FenraVelEntities context = GetContextForDeleteRequest(user, userSessionId, instanceId);
            var query = context.CreateQuery<string>("PerformDeleteProfileAndData");

            IEnumerable<string> deleteResponses = await Task.Run(() => query.Execute()).ConfigureAwait(false);

            //.asynqueryable.firstordefaultasync coudnt be used as this doesnt use the above calls serializedrequestheaders with the context :(
            var deleteResponseAsList = deleteResponses == null ? null : deleteResponses.ToList();
            var responseInJSON = deleteResponseAsList == null ? null : deleteResponseAsList.FirstOrDefault();
            var response = _serializer.Deserialize<DeleteProfileResponse>(responseInJSON);

            return response;
        }

        private FenraVelEntities GetContextForDeleteRequest(User user, string userSessionId, string instanceId)
        {
            // This context gets its headers here, not through AddUserSessionIdToContext, so its
            // MergeOption is left at the value CreateContext gives it.
            var context = CreateContext();
            //ignoring child list and family manager for now
            var serverUserToSend = new ParAssistReg.User
            {
                Id = user.UserId,
                Name = user.Name,
                Email = user.Email,
                IdentityProviderId = user.IdentityProviderId,
                UseMetric = user.UseMetric,
                SessionId = user.SessionId,
                LastUpdatedOn = user.LastUpdatedOn.ToUniversalTime(),
                IsAppReviewed = user.IsAppReviewed,
            };

            // Only the scalar fields listed above are sent. LastUpdatedOn is converted to UTC
            // before serializing, and the serialized user is compressed like the purchase header.
            context.SendingRequest += (sender, args) =>
            {
                args.RequestHeaders["UserSessionId"] = userSessionId;
                args.RequestHeaders["InstanceId"] = instanceId;
                args.RequestHeaders["User"] = SyncService.CompressForTransfer(_serializer.Serialize(serverUserToSend));
            };
            return context;
        }

        private static FenraVel.Models.Setting.Marketplace.PurchaseDetail CreateLocalDetailFromServerDetail(string instanceId, ParAssistReg.PurchaseDetail serverDetail)
        {
            // Enum fields are converted through their integer values, so a value maps by its
            // number, not its name. InstanceId comes from the caller rather than from the server
            // row.
            var purchaseDetail = new FenraVel.Models.Setting.Marketplace.PurchaseDetail
                {
                    Id = serverDetail.Id,
                    InstanceId = instanceId,
                    UserId = serverDetail.UserId,
                    FamilyId = serverDetail.FamilyId,
                    AppPurchaseLevel = (AppPurchaseLevelEnum)((int)serverDetail.AppPurchaseLevel), //Check. defect prone
                    TransactionId = serverDetail.TransactionId,
                    State = (FenraVel.Common.PCL.Contracts.Enums.PurchaseStateEnum)((int)serverDetail.State) //Check. defect prone
                };
            return purchaseDetail;
        }

        public async Task<List<string>> GetChildrenForFamilyShare(string userSessionId, Guid shareId)
        {
            FenraVelEntities context = CreateContext();
            AddUserSessionIdToContext(context, userSessionId);

            context.SendingRequest += (sender, args) =>
            {
                args.RequestHeaders["ShareFamilyUserId"] = shareId.ToString("D", CultureInfo.InvariantCulture);
            };

            IEnumerable<ParAssistReg.Child> children = await Task.Run(() =>
                context.Execute<ParAssistReg.Child>(new Uri(_serviceURI, "RegistrationService.svc/GetChildrenForFamilyShare"))).ConfigureAwait(false);

            // Only the child names are returned, in the order the service returned the children.
            return children.Select(c => c.Name).ToList();
        }
        #endregion
        #region Common Methods
        private FenraVelEntities CreateContext()
        {
            // IgnoreMissingProperties lets responses carry properties the client types lack
            // without materialization failing.
            var context = new FenraVelEntities(_serviceURI);
            context.IgnoreMissingProperties = true;
            return context;
        }

        private void AddAuthSessionIdToContext(DataServiceContext context, string authSessionId)
        {
            // OverwriteChanges makes values read from the server replace those of entities the
            // context already tracks.
            context.MergeOption = MergeOption.OverwriteChanges;
            context.SendingRequest += (sender, args) =>
            {
                args.RequestHeaders["AuthSessionId"] = authSessionId;
            };
        }

        private void AddSecurityTokenToContext(DataServiceContext context, AuthResult authResult)
        {
            context.MergeOption = MergeOption.OverwriteChanges;
            context.SendingRequest += (sender, args) =>
            {
                // The provider type is sent in the form ToServerString gives, next to the raw
                // token.
                args.RequestHeaders["AuthProvider"] = authResult.AuthProviderType.ToServerString();
                args.RequestHeaders["AuthToken"] = authResult.Token;
            };
        }

        private void AddUserSessionAndDeviceInfoIdToContext(DataServiceContext context, string userSessionId, Guid deviceInfoId)
        {
            context.MergeOption = MergeOption.OverwriteChanges;
            context.SendingRequest += (sender, args) =>
            {
                args.RequestHeaders["UserSessionId"] = userSessionId;
                // The device id is sent in "D" format with invariant culture, the same Guid format
                // used by the other headers in this class.
                args.RequestHeaders["DeviceInfoId"] = deviceInfoId.ToString("D", CultureInfo.InvariantCulture); ;
            };
        }

        private void AddUserSessionIdToContext(DataServiceContext context, string userSessionId)
        {
            // Every request made by the context, including SaveChanges batches and continuation
            // loads, carries this header.
            context.MergeOption = MergeOption.OverwriteChanges;
            context.SendingRequest += (sender, args) =>
            {
                args.RequestHeaders["UserSessionId"] = userSessionId;
            };
        }
        #endregion
    }
}
