using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.DataServiceClient.Common;

namespace FenraVel.DataServiceClient
{
	public partial class SyncEngine
	{
        /// <summary>
        /// Applies one store's download: server deletes first, then server saves, each clearing the
        /// local pending sync record for that id (server state wins over unsent local edits, as for
        /// entities). Saved activities feed the family's suggestion lists. The store's LastSyncedOn
        /// only moves forward, and only when the server sent something.
        /// </summary>
        private void ProcessActivitiesFromServer<T>(SyncQueryResponse<T> response, IActivityStore<T> store) where T : IActivity
        {
            if (response.DeletedIds != null)
            {
                foreach (var id in response.DeletedIds)
                {
                    store.DeleteActivityById(id, true);
                    store.DeleteSyncRecordsById(id);
                }
            }
            if (response.Entities != null)
            {
                foreach (var activity in response.Entities)
                {
                    store.SaveActivity(activity, true);
                    store.DeleteSyncRecordsById(activity.Id);
                    UpdateReferenceDataPostSaveActivity(activity);
                }
            }

            if (response.WasLocalUpdatedFromServer)
            {
                _newActivityDataRecieved = true;
            }

            if (response.LastSyncedOn > (store.LastSyncedOn ?? default(System.DateTime)))
            {
                store.LastSyncedOn = response.LastSyncedOn;
            }
        }
	}
}
