/*
 * Exercises ChildActivityStore and InProcessChildActivityStore directly over a FileStoreService
 * with a SerializerService, with no app running. Persistence is checked by building a second store
 * over the same file store and reading back, and sync by asking which ids are queued for create,
 * update or delete. Each class instance makes new family and child ids, and xUnit builds one per
 * test, so records of different tests stay apart.
 */
using System;
using System.Linq;
using DalbeTro.Android.Services.Data;
using DalbeTro.Services.Data.Activity;
using DalbeTro.Services.Data.InProcessActivity;
using FenraVel.Contracts.Enums;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.InProcessActivity;
using FenraVel.Models.Setting.DataStore;
using Xunit;

namespace DalbeTro.Tests.Spine
{
    /// <summary>
    /// Records kept through the app's own stores on the app's own file store: each test works in
    /// a family and child of its own, so the tests share no files.
    /// </summary>
    public class ActivityStoreTests
    {
        private readonly FileStoreService _fileStore = new FileStoreService(new SerializerService());
        private readonly ChildActivityStoreSettings _settings = new ChildActivityStoreSettings(Guid.NewGuid(), Guid.NewGuid());

        /// <summary>
        /// Each call makes a new store on the same settings and file store, so what it returns was
        /// not held by the store object that saved it.
        /// </summary>
        private ChildActivityStore<BottleFeeding> NewBottleFeedingStore() => new ChildActivityStore<BottleFeeding>(nameof(BottleFeeding), _settings, _fileStore);

        [Fact]
        public void ASavedActivityIsReadBackByANewStoreOnTheSameFiles()
        {
            var feeding = new BottleFeeding { ChildId = _settings.ChildId, OccurredDate = new DateTime(2026, 3, 4, 7, 30, 0), Amount = 120m, Comment = "first" };

            // SaveActivity returns the id of the saved record, which must not be empty.
            var id = NewBottleFeedingStore().SaveActivity(feeding);

            var store = NewBottleFeedingStore();
            var loaded = store.LoadActivity(id);
            Assert.NotEqual(Guid.Empty, id);
            Assert.Equal(120m, loaded.Amount);
            Assert.Equal("first", loaded.Comment);
            // With one record, the first occurrence is its date.
            Assert.Equal(feeding.OccurredDate, store.GetFirstOccurrence());
            // A first local save is queued as a create.
            Assert.Equal(new[] { id }, store.GetCreateOrUpdateActivitiesToSync(SyncActionEnum.Create).Select(a => a.Id));
        }

        [Fact]
        public void SavingAgainUnderANewDateReplacesTheRecordAndQueuesAnUpdate()
        {
            var store = NewBottleFeedingStore();
            var feeding = new BottleFeeding { ChildId = _settings.ChildId, OccurredDate = new DateTime(2026, 3, 4, 7, 30, 0), Amount = 90m };
            var id = store.SaveActivity(feeding);

            feeding.OccurredDate = new DateTime(2026, 3, 5, 8, 0, 0);
            feeding.Amount = 100m;
            // The second save keeps the id, so the record is replaced: the count stays 1, the
            // first occurrence follows the new date and an update is queued.
            store.SaveActivity(feeding);

            Assert.Equal(1, store.GetActivityCount());
            Assert.Equal(feeding.OccurredDate, store.GetFirstOccurrence());
            Assert.Equal(100m, NewBottleFeedingStore().LoadActivity(id).Amount);
            Assert.Equal(new[] { id }, store.GetCreateOrUpdateActivitiesToSync(SyncActionEnum.Update).Select(a => a.Id));
        }

        [Fact]
        public void ASaveFromTheServerQueuesNothing()
        {
            var store = NewBottleFeedingStore();
            // doNotStoreSyncRecord marks a save coming from the server, with the id already set.
            store.SaveActivity(new BottleFeeding { Id = Guid.NewGuid(), ChildId = _settings.ChildId, OccurredDate = DateTime.Today }, doNotStoreSyncRecord: true);

            Assert.Equal(1, store.GetActivityCount());
            // With nothing queued, the create list is null rather than empty.
            Assert.Null(store.GetCreateOrUpdateActivitiesToSync(SyncActionEnum.Create));
        }

        [Fact]
        public void ARunningActivityIsKeptOncePerChildAndItsServerDeleteIsQueued()
        {
            var childId = Guid.NewGuid();
            // The in-process store takes only the file store, with no per-child settings.
            var store = new InProcessChildActivityStore<InProcessSleeping, Sleeping>(_fileStore);

            // A local start is saved, then reloaded and saved again as the server's copy: synced
            // at a set time and not to be sent.
            store.Save(new InProcessSleeping { Activity = new Sleeping { ChildId = childId } });
            var fromServer = store.LoadByChildId(childId);
            fromServer.LastSyncedOn = new DateTime(2026, 3, 4, 9, 0, 0);
            fromServer.SendToServer = false;
            store.Save(fromServer, doNotStoreSyncRecord: true);

            // A second new running sleep for the same child replaces the first: one record
            // remains, marked to send again, while the earlier LastSyncedOn is kept.
            store.Save(new InProcessSleeping { Activity = new Sleeping { ChildId = childId } });

            var reloaded = new InProcessChildActivityStore<InProcessSleeping, Sleeping>(_fileStore);
            var running = reloaded.LoadAll().Where(i => i.Activity.ChildId == childId).ToList();
            Assert.Single(running);
            Assert.True(running[0].SendToServer);
            Assert.Equal(fromServer.LastSyncedOn, running[0].LastSyncedOn);

            // Delete reports success, and the removed record's id is queued as a server delete
            // until DeleteSyncRecordsById clears it.
            Assert.True(reloaded.Delete(running[0]));
            Assert.Null(reloaded.LoadByChildId(childId));
            Assert.Contains(running[0].Id, reloaded.GetDeleteActivityIdsToSync());
            reloaded.DeleteSyncRecordsById(running[0].Id);
            Assert.DoesNotContain(running[0].Id, reloaded.GetDeleteActivityIdsToSync());
        }
    }
}
