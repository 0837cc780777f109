/*
 * Converts an in-progress sleep record between its sync DTO and the app model. It uses the same
 * scheme as the breastfeeding adapter: columns carry id, child, creator and times, and the
 * serialized model carries the sleep timer and activity.
 */
using FenraVel.Common.PCL.Contracts;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Models.DailyActivity;
using POCOInProcessSleeping = FenraVel.Models.InProcessActivity.InProcessSleeping;
using FenraVel.Models.Base;


namespace DalbeTro.XDataService.POCOToDTOAdapters.InProcessActivity {
    public class InProcessSleepingAdapter : IPOCOToDTOConverter<InProcessSleeping, POCOInProcessSleeping> {
        ISerializer _serializer;

        public InProcessSleepingAdapter(ISerializer serializer) {
            _serializer = serializer;
        }

        #region IPOCOToDTOConverter implementation

        /// <summary>
        /// Only SleepTimer and Activity are taken from the deserialized payload; the column values
        /// are used for Id and the timestamps.
        /// </summary>
        public void ToPOCO (InProcessSleeping fromValue, POCOInProcessSleeping toValue)
        {
            toValue.Id = fromValue.Id;
            toValue.CreatedBy = fromValue.CreatedByUserId;
            toValue.CreatedDate = fromValue.CreatedOn.ToLocalTimeFromServerUtc ();
            // Tagged as UTC without shifting, unlike the local conversions around it.
            toValue.LastSyncedOn = System.DateTime.SpecifyKind (fromValue.LastSyncedOn, System.DateTimeKind.Utc);
            toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToLocalTimeFromServerUtc ();

			var inprogressObject = _serializer.Deserialize<POCOInProcessSleeping> (fromValue.InProcessActivity);
            toValue.SleepTimer = inprogressObject.SleepTimer;
			toValue.Activity = inprogressObject.Activity;
        }

        public void ToDTO (POCOInProcessSleeping fromValue, InProcessSleeping toValue, FenraVelEntities context)
        {
			// A model with an empty Id gets a new Guid on the DTO only.
			if (fromValue.Id == System.Guid.Empty)
				toValue.Id = System.Guid.NewGuid ();
			else
				toValue.Id = fromValue.Id;

			// Filled in on the model before serializing, so the stored payload matches the column.
			// DateTime.Now is local time, and ToUniversalTime below shifts it to UTC.
			if (fromValue.LastUpdatedOn == default(System.DateTime))
				fromValue.LastUpdatedOn = System.DateTime.Now;

			// Throws if Activity is null.
			toValue.ChildId = fromValue.Activity.ChildId;
			toValue.CreatedByUserId = fromValue.CreatedBy;
			toValue.CreatedOn = fromValue.CreatedDate.ToUniversalTime();
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToUniversalTime();

            toValue.InProcessActivity = _serializer.Serialize (fromValue);
        }

        #endregion
    }
}
