/*
 * Declares a two-way copy between a server entity T and a local model TA; only ToDTO also gets the
 * data service context.
 */
namespace FenraVel.DataServiceClient
{
    using global::FenraVel.Common.PCL.Contracts.Models.Activity;

    using SyncService;
    using SyncService.Contracts;

    public interface IPOCOToDTOConverter<T, TA>
        where T : IServerEntity
        where TA : IEntity
    {
        void ToPOCO(T fromValue, TA toValue);
        void ToDTO(TA fromValue, T toValue, FenraVelEntities context);
    }
}
