/*
 * Adds ChildId to the shared activity copy in both directions, for activities that belong to one
 * child. Base fields are copied first, so a subclass gets both by calling base.
 */
namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Base
{
    using SyncService;
    using SyncService.Contracts;

    using global::FenraVel.Contracts.Models.Activity;

    public abstract class BaseChildActivityAdapter<T, TA> : BaseActivityAdapter<T, TA>
        where T : IChildServerActivity
        where TA : IChildActivity
    {

        public override void ToPOCO(T fromValue, TA toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.ChildId = fromValue.ChildId;
        }

        public override void ToDTO(TA fromValue, T toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.ChildId = fromValue.ChildId;
        }
    }
}
