/*
 * Converts an in-progress breastfeeding record between its sync DTO and the app model. The DTO
 * holds identity, creator and timestamps in columns, and the whole model, timers and activity
 * included, as one serialized string. ToPOCO reads both parts. ToDTO writes both after filling in
 * a missing Id and update time.
 */
using FenraVel.Common.PCL.Contracts;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Models.DailyActivity;
using POCOInProcessBreastFeeding = FenraVel.Models.InProcessActivity.InProcessBreastFeeding;
using FenraVel.Models.Base;

namespace DalbeTro.XDataService.POCOToDTOAdapters.InProcessActivity {
    public class InProcessBreastFeedingAdapter : IPOCOToDTOConverter<InProcessBreastFeeding, POCOInProcessBreastFeeding> {
        ISerializer _serializer;

        public InProcessBreastFeedingAdapter(ISerializer serializer) {
            _serializer = serializer;
        }

        #region IPOCOToDTOConverter implementation

        /// <summary>
        /// Id, creator and timestamps come from the DTO columns, while the two timers and Activity
        /// come from the serialized payload. Other members of the deserialized copy are dropped.
        /// </summary>
        public void ToPOCO (InProcessBreastFeeding fromValue, POCOInProcessBreastFeeding toValue)
        {
            toValue.Id = fromValue.Id;
            toValue.CreatedBy = fromValue.CreatedByUserId;
            toValue.CreatedDate = fromValue.CreatedOn.ToLocalTimeFromServerUtc ();
            // LastSyncedOn is only tagged as UTC and keeps its clock value, whereas the other
            // times are converted to local time.
            toValue.LastSyncedOn = System.DateTime.SpecifyKind (fromValue.LastSyncedOn, System.DateTimeKind.Utc);
            toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToLocalTimeFromServerUtc ();

			var inprogressObject = _serializer.Deserialize<POCOInProcessBreastFeeding> (fromValue.InProcessActivity);
            toValue.LeftBreastTimer = inprogressObject.LeftBreastTimer;
            toValue.RightBreastTimer = inprogressObject.RightBreastTimer;
			toValue.Activity = inprogressObject.Activity;
        }

        public void ToDTO (POCOInProcessBreastFeeding fromValue, InProcessBreastFeeding toValue, FenraVelEntities context)
        {
            // An empty Id marks a record that has not been stored yet, so the DTO gets a fresh
            // Guid; the model's own Id is left as it is.
            if (fromValue.Id == System.Guid.Empty)
            {
				toValue.Id = System.Guid.NewGuid(); // this is a new InProcess object
            }
			else
				toValue.Id = fromValue.Id;

			// This writes into the model itself before Serialize runs, so the payload and the
			// LastUpdatedOn column carry the same filled-in time.
			if (fromValue.LastUpdatedOn == default(System.DateTime))
				fromValue.LastUpdatedOn = System.DateTime.Now;

            // Activity must be set, since its ChildId is read without a null check.
            toValue.ChildId = fromValue.Activity.ChildId;
            toValue.CreatedByUserId = fromValue.CreatedBy;
			toValue.CreatedOn = fromValue.CreatedDate.ToUniversalTime();
			toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToUniversalTime();

            toValue.InProcessActivity = _serializer.Serialize (fromValue);
        }

        #endregion
    }
}
