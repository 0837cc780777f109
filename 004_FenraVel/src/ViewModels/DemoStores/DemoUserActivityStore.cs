using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.Activity;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    /// <see cref="IUserActivityStore{T}" />
    /// </summary>
    public class DemoUserActivityStore<T> : DemoActivityStore<T>, IUserActivityStore<T> where T : IUserActivity
    {
    }
}
