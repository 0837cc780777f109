using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.Activity;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    /// <see cref="IChildActivityStore{T}" />
    /// </summary>
    public class DemoChildActivityStore<T> : DemoActivityStore<T>, IChildActivityStore<T> where T : IChildActivity
    {
    }
}
