/*
 * Runs the app's sync engine against the cloud service and checks that records go up, come down,
 * get deleted and wait while refused. Each test instance starts its own app, settles it in the
 * constructor and stops it in Dispose. SignInAsync then registers an account with one family and
 * one child. Records are saved through child or family activity stores resolved from the running
 * app's Funq container, and ViewModelLocator.CreateSyncEngine builds GlobalServices.SyncEngine
 * after sign-in; the tests build it again after changing the session. A record counts as pending
 * while its store still lists it among the Create actions to sync. A separate SyncService with its
 * own device id reads and changes the same server data to act as a second device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DalbeTro.XDataService;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Health;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.DataStore;
using FenraVel.ViewModels;
using Xunit;

namespace DalbeTro.Tests.Android
{
    /// <summary>
    /// The sync engine's cycle (download, then upload) as the app runs it, against the cloud
    /// service stand-in: the app started as Android starts it, signed in to a new account of its
    /// own with one family and child.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class SyncEngineTests : IDisposable
    {
        private readonly global::DalbeTro.Android.MainActivity _activity = AndroidHost.StartApp();
        /// <summary>
        /// One AuthResult per test; the second-device test reuses it to open another session for
        /// the same account.
        /// </summary>
        private readonly AuthResult _auth = new AuthResult(AuthProviderTypeEnum.Google) { IsSuccess = true, Token = "token-" + Guid.NewGuid() };
        private User _user;
        private Child _child;

        public SyncEngineTests()
        {
            // The start flow has run (the welcome page is up) before the account signs in.
            AndroidHost.Settle(_activity);
        }

        public void Dispose() => AndroidHost.Stop(_activity);

        /// <summary>
        /// The container is resolved on every use, so it always belongs to the app started for the
        /// current test.
        /// </summary>
        private static Funq.Container Container => ViewModelLocator.ContainerLocator.Container;

        /// <summary>Registers the account, its family and child, and keeps it as the app's signed-in account.</summary>
        private async Task SignInAsync()
        {
            var registration = Container.Resolve<IRegistrationService>();
            // AddUser returns the account with the SessionId that every later registration and
            // sync call uses.
            _user = await registration.AddUser(new User { UserId = Guid.NewGuid(), Name = "Ann", LastUpdatedOn = DateTime.Now }, _auth);
            var family = await registration.AddFamily(_user.SessionId,
                new Family { FamilyId = Guid.NewGuid(), Name = "Ann's family", OwnerId = _user.UserId, LastUpdatedOn = DateTime.Now });
            _child = await registration.AddChild(_user.SessionId,
                new Child { ChildId = Guid.NewGuid(), FamilyId = family.FamilyId, Name = "Kid", BirthVitalStat = new VitalStat(), LastUpdatedOn = DateTime.Now });
            // The child is linked into the family and the family into the user, so the signed-in
            // account reaches both through UserAccount.
            family.Children = new ObservableCollection<Child> { _child };
            _user.Families = new ObservableCollection<Family> { family };
            GlobalSettings.AppSettings.UserAccount = _user;
            // As the start view model does for a signed-in account.
            GlobalSettings.AppSettings.DeviceInfo.InstanceId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The store is keyed by child and family ids; each call resolves a new store over the same
        /// saved data, so a record saved through one is seen by the next.
        /// </summary>
        private IChildActivityStore<BathTime> BathTimeStore() =>
            Container.Resolve<IChildActivityStore<BathTime>, ChildActivityStoreSettings>(new ChildActivityStoreSettings(_child.ChildId, _child.FamilyId));

        private Guid SaveBath(string comment) =>
            BathTimeStore().SaveActivity(new BathTime { ChildId = _child.ChildId, CreatedBy = _user.UserId, OccurredDate = DateTime.Now, Comment = comment });

        /// <summary>
        /// A null pending list counts as not pending; comparing with true turns null into false.
        /// </summary>
        private bool IsPending(Guid id) =>
            BathTimeStore().GetCreateOrUpdateActivitiesToSync(SyncActionEnum.Create)?.Any(a => a.Id == id) == true;

        [Fact]
        public async Task ARecordGoesUpAndASecondDevicesChangeComesDown()
        {
            await SignInAsync();
            var id = SaveBath("warm water");

            // The engine is created only after sign-in, so it works with the signed-in account.
            ViewModelLocator.CreateSyncEngine();
            await GlobalServices.SyncEngine.SyncActivities();
            // After the sync the record is no longer waiting to be created.
            Assert.False(IsPending(id));

            // A second device of the account reads the record and changes it.
            var secondSession = await Container.Resolve<IRegistrationService>().GetUserSessionId(_auth);
            // This goes straight to the service, with no engine and no local stores in between.
            var secondDevice = new SyncService(Container.Resolve<ISerializer>());
            // Single proves the server holds exactly the one bath that was uploaded.
            var copy = Assert.Single((await secondDevice.GetChildActivities<BathTime>(secondSession, "device-2", null, _child.ChildId)).Entities);
            Assert.Equal("warm water", copy.Comment);
            copy.Comment = "short bath";
            // The server accepts the change made under the second device's session.
            Assert.True((await secondDevice.UpdateEntity(secondSession, "device-2", copy)).IsSuccess);

            // The second sync downloads that change and overwrites the local comment.
            Assert.True(await GlobalServices.SyncEngine.SyncActivities());
            Assert.Equal("short bath", BathTimeStore().LoadActivity(id).Comment);
        }

        [Fact]
        public async Task AMedicineOfAFamilyWithNoChildYetGoesUp()
        {
            await SignInAsync();
            // A second family is added with no child yet.
            var second = await Container.Resolve<IRegistrationService>().AddFamily(_user.SessionId,
                new Family { FamilyId = Guid.NewGuid(), Name = "Grandma's", OwnerId = _user.UserId, LastUpdatedOn = DateTime.Now });
            // An empty children collection, not null.
            second.Children = new ObservableCollection<Child>();
            _user.Families.Add(second);
            // A family store is keyed by the family id alone, so it works without any child.
            var store = Container.Resolve<IFamilyActivityStore<MedicineCabinet>, Guid>(second.FamilyId);
            var id = store.SaveActivity(new MedicineCabinet { FamilyId = second.FamilyId, CreatedBy = _user.UserId, Medication = "Ibuprofen" });

            ViewModelLocator.CreateSyncEngine();
            await GlobalServices.SyncEngine.SyncActivities();
            // The pending list may be null, which is treated as empty.
            Assert.DoesNotContain(store.GetCreateOrUpdateActivitiesToSync(SyncActionEnum.Create) ?? new List<MedicineCabinet>(), a => a.Id == id);
        }

        [Fact]
        public async Task ADeleteGoesUpAndClears()
        {
            await SignInAsync();
            var id = SaveBath("warm water");
            ViewModelLocator.CreateSyncEngine();
            await GlobalServices.SyncEngine.SyncActivities();

            // The delete succeeds and puts the id in the queue of deletes to sync.
            Assert.True(BathTimeStore().DeleteActivityById(id));
            Assert.Contains(id, BathTimeStore().GetDeleteActivityIdsToSync());
            await GlobalServices.SyncEngine.SyncActivities();

            // After the sync the id is no longer queued; a null list is treated as empty.
            Assert.DoesNotContain(id, BathTimeStore().GetDeleteActivityIdsToSync() ?? new List<Guid>());
            // Reading the child's records afresh from the server shows the delete reached it.
            var onServer = await new SyncService(Container.Resolve<ISerializer>()).GetChildActivities<BathTime>(_user.SessionId, "device-2", null, _child.ChildId);
            Assert.Empty(onServer.Entities);
        }

        [Fact]
        public async Task ARecordTheServerRefusesStaysPendingUntilItIsTaken()
        {
            await SignInAsync();
            var id = SaveBath("warm water");
            var session = _user.SessionId;

            // A session the server does not know: every call is refused.
            _user.SessionId = "expired-session";
            // The engine is built again after the session changes.
            ViewModelLocator.CreateSyncEngine();
            await GlobalServices.SyncEngine.SyncActivities();
            // A refused upload leaves the record pending rather than dropping it.
            Assert.True(IsPending(id));

            // Restores the account's real session.
            _user.SessionId = session;
            ViewModelLocator.CreateSyncEngine();
            await GlobalServices.SyncEngine.SyncActivities();
            // With a valid session the same record now uploads and is cleared.
            Assert.False(IsPending(id));
        }
    }
}
