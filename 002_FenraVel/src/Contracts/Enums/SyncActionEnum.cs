/*
 * Kind of change to sync; Unknown is the zero default.
 */
namespace FenraVel.Contracts.Enums
{
    public enum SyncActionEnum
    {
        Unknown,
        Create,
        Update,
        Delete,
    }
}
