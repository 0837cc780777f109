/*
 * Copies the fields shared by every activity between the server form and the local form: the
 * creator id, the occurred date and the created date. Incoming dates go through
 * ToLocalTimeFromServerUtc and outgoing ones through ToUniversalTime. Subclasses override both
 * methods and call base first, then copy their own fields.
 */
namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Base
{
    using global::FenraVel.Common.PCL.Contracts;

    using SyncService;
    using SyncService.Contracts;

    using global::FenraVel.Contracts.Models.Activity;

    public abstract class BaseActivityAdapter<T, TA> : IPOCOToDTOConverter<T, TA>
        where T : IServerActivity
        where TA : IActivity
    {
        public virtual void ToPOCO(T fromValue, TA toValue)
        {
            toValue.CreatedBy = fromValue.CreatedByUserId;

            toValue.OccurredDate = fromValue.OccurredDate.ToLocalTimeFromServerUtc();
            toValue.CreatedDate = fromValue.CreatedOn.ToLocalTimeFromServerUtc();
        }

        public virtual void ToDTO(TA fromValue, T toValue, FenraVelEntities context)
        {
            toValue.CreatedByUserId = fromValue.CreatedBy;

            // ToUniversalTime converts according to DateTime.Kind: a Utc value is returned
            // unchanged, and both Local and Unspecified values are shifted from local time.
            toValue.OccurredDate = fromValue.OccurredDate.ToUniversalTime();
            toValue.CreatedOn = fromValue.CreatedDate.ToUniversalTime();
        }
    }
}
