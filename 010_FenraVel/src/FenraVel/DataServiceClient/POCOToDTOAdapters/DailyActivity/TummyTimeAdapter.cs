/*
 * Converts tummy-time records between the server form and the local form. Apart from the shared
 * child-activity fields, it copies the id, the two session lengths, the push-up and rolling flags,
 * the mood and the comment in both directions. The mood goes from an integer on the server to
 * BabyMoodEnum locally. There are no collections, so the context passed to ToDTO goes unused
 * beyond the base call.
 */
namespace FenraVel.DataServiceClient.POCOToDTOAdapters.DailyActivity
{
    using Base;

    using global::FenraVel.Common.PCL.Contracts;

    using FenraVel.DataServiceClient.SyncService;
    using FenraVel.Models.Enums.BabyCare;

    public class TummyTimeAdapter : BaseChildActivityAdapter<TummyTime, Models.DailyActivity.TummyTime>
    {
        public override void ToPOCO(TummyTime fromValue, Models.DailyActivity.TummyTime toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.HeadUpSessionLengthInSeconds = fromValue.HeadUpSessionLengthInSeconds;
            toValue.PushedUpOnForearm = fromValue.PushedUpOnForearm;
            toValue.RolledLeft = fromValue.RolledLeft;
            toValue.RolledRight = fromValue.RolledRight;
            // The cast maps by numeric value, so a server integer with no named BabyMoodEnum
            // member is kept as is and not rejected.
            toValue.BabyMood = (BabyMoodEnum)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
        }

        public override void ToDTO(Models.DailyActivity.TummyTime fromValue, TummyTime toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.HeadUpSessionLengthInSeconds = fromValue.HeadUpSessionLengthInSeconds;
            toValue.PushedUpOnForearm = fromValue.PushedUpOnForearm;
            toValue.RolledLeft = fromValue.RolledLeft;
            toValue.RolledRight = fromValue.RolledRight;
            toValue.BabyMood = (int)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
        }
    }
}
