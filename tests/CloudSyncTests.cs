/*
 * Registers an account, a family and a child through RegService, opens a second session for the
 * same sign-in, then runs two SyncService instances as two devices of that family. A bath added by
 * the first device is pulled in full by the second, edited there, and pulled again by the first.
 * Each incremental pull passes the LastSyncedOn from that same device's earlier pull, so
 * reordering the steps changes what counts as new.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalbeTro.Android.Services.Data;
using DalbeTro.XDataService;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Health;
using FenraVel.Models.Setting;
using Xunit;

namespace DalbeTro.Tests
{
    /// <summary>
    /// The cloud client (RegService, SyncService) against the cloud service stand-in: two devices of
    /// one family share their records through it.
    /// </summary>
    public class CloudSyncTests
    {
        [Fact]
        public async Task ActivityAddedOnOneDeviceReachesTheOtherAndItsChangeComesBack()
        {
            var serializer = new SerializerService();
            var registration = new RegService(serializer);
            // A new account each run, so rows kept from earlier runs are not the caller's.
            var auth = new AuthResult(AuthProviderTypeEnum.Google) { IsSuccess = true, Token = "token-" + Guid.NewGuid() };

            // The SessionId returned here is the first device's session, and every later call for
            // that device passes it.
            var user = await registration.AddUser(new User { UserId = Guid.NewGuid(), Name = "Ann", LastUpdatedOn = DateTime.Now }, auth);
            Assert.False(string.IsNullOrEmpty(user.SessionId));
            // The family's OwnerId and the child's FamilyId tie the three rows together, so the
            // child is reachable through the family's sessions.
            var family = await registration.AddFamily(user.SessionId,
                new Family { FamilyId = Guid.NewGuid(), Name = "Ann's family", OwnerId = user.UserId, LastUpdatedOn = DateTime.Now });
            var child = await registration.AddChild(user.SessionId,
                new Child { ChildId = Guid.NewGuid(), FamilyId = family.FamilyId, Name = "Kid", BirthVitalStat = new VitalStat(), LastUpdatedOn = DateTime.Now });

            // The second device signs in with the same account and gets a session of its own.
            var secondSession = await registration.GetUserSessionId(auth);
            // These are two sessions for one account. The family lookup through the second session
            // shows that it sees the family created through the first.
            Assert.NotEqual(user.SessionId, secondSession);
            Assert.Equal(family.FamilyId, (await registration.GetFamiliesForCurrentUser(secondSession)).Single().FamilyId);

            var firstDevice = new SyncService(serializer);
            var secondDevice = new SyncService(serializer);
            var bath = new BathTime
            {
                Id = Guid.NewGuid(),
                ChildId = child.ChildId,
                CreatedBy = user.UserId,
                OccurredDate = DateTime.Now,
                CreatedDate = DateTime.Now,
                Comment = "warm water",
            };
            Assert.True((await firstDevice.AddEntity(user.SessionId, "device-1", bath)).IsSuccess);
            // This pull is taken right after the add, so its LastSyncedOn lies after the bath. The
            // later pull from it then carries only the other device's edit.
            var firstPull = await firstDevice.GetChildActivities<BathTime>(user.SessionId, "device-1", null, child.ChildId);

            // A null last-synced value asks for everything, so the second device receives the bath
            // the first device added.
            var secondPull = await secondDevice.GetChildActivities<BathTime>(secondSession, "device-2", null, child.ChildId);
            var copy = Assert.Single(secondPull.Entities);
            Assert.Equal("warm water", copy.Comment);

            copy.Comment = "short bath";
            Assert.True((await secondDevice.UpdateEntity(secondSession, "device-2", copy)).IsSuccess);

            // Passing firstPull.LastSyncedOn limits the result to changes after that pull, which
            // here is only the edited bath.
            var changes = await firstDevice.GetChildActivities<BathTime>(user.SessionId, "device-1", firstPull.LastSyncedOn, child.ChildId);
            Assert.Equal("short bath", Assert.Single(changes.Entities).Comment);
            // The device that made the change is not sent it back.
            var own = await secondDevice.GetChildActivities<BathTime>(secondSession, "device-2", secondPull.LastSyncedOn, child.ChildId);
            // Either a null list or an empty one counts as no changes.
            Assert.True(own.Entities == null || own.Entities.Count == 0);
        }
    }
}
