/*
 * A server entity that carries an IsDeleted flag for soft deletion.
 */
namespace FenraVel.DataServiceClient.SyncService.Contracts
{
    public interface ISoftDeleteServerEntity : IServerEntity
    {
        bool IsDeleted { get; set; }
    }
}
