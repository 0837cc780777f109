/*
 * Adds FamilyId to the shared activity copy in both directions, for activities that belong to one
 * family. Base fields are copied first, so a subclass gets both by calling base.
 */
namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Base
{
    using global::FenraVel.Contracts.Models.Activity;

    using SyncService;
    using SyncService.Contracts;

    public abstract class BaseFamilyActivityAdapter<T, TA> : BaseActivityAdapter<T, TA>
        where T : IFamilyServerActivity
        where TA : IFamilyActivity
    {
        public override void ToPOCO(T fromValue, TA toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.FamilyId = fromValue.FamilyId;
        }

        public override void ToDTO(TA fromValue, T toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.FamilyId = fromValue.FamilyId;
        }
    }
}
