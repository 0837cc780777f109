/*
 * Copies a milestone's id, description and comment both ways after the base child-activity
 * mapping.
 */
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Common.PCL.Contracts;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Health
{
    public class MilestoneAdapter : BaseChildActivityAdapter<Milestone, FenraVel.Models.Health.Milestone>
    {
        public override void ToPOCO(Milestone fromValue, FenraVel.Models.Health.Milestone toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.Description = fromValue.Description;
            toValue.Comment = fromValue.Comment;
        }

        public override void ToDTO(FenraVel.Models.Health.Milestone fromValue, Milestone toValue, FenraVelEntities context)
        {
            // The base call runs first; this class then sets its own fields, including Id.
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.Description = fromValue.Description;
            toValue.Comment = fromValue.Comment;
        }
    }
}
