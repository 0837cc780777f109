/*
 * Wraps an activity still in progress with a server-send flag and a nullable last-synced time, and
 * is itself an entity.
 */
using FenraVel.Contracts.Models.Activity;

namespace FenraVel.Contracts.Models.InProcessActivity
{
    public interface IInProcessActivity<T> : Common.PCL.Contracts.Models.Activity.IEntity where T : IActivity
    {
        T Activity { get; set; }
        bool SendToServer { get; set; }
        System.DateTime? LastSyncedOn { get; set; }
    }
}
