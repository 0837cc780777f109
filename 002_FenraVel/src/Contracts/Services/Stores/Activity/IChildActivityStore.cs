using FenraVel.Contracts.Models.Activity;

namespace FenraVel.Contracts.Services.Stores.Activity
{
    /// <summary>
    /// Activity store keyed by one child.
    /// </summary>
    public interface IChildActivityStore<T> : IActivityStore<T> where T : IChildActivity
    {
    }

    /// <summary>
    /// Activity store keyed by one family.
    /// </summary>
    public interface IFamilyActivityStore<T> : IActivityStore<T> where T : IFamilyActivity
    {
    }

    /// <summary>
    /// Activity store of the signed-in user.
    /// </summary>
    public interface IUserActivityStore<T> : IActivityStore<T> where T : IUserActivity
    {
    }
}
