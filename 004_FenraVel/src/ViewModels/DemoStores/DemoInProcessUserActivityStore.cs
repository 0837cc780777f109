using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    /// <see cref="IInProcessUserActivityStore{T,TB}" />
    /// </summary>
    public class DemoInProcessUserActivityStore<T, TB> : DemoInProcessActivityStore<T, TB>, IInProcessUserActivityStore<T, TB> where T : IInProcessActivity<TB> where TB : IUserActivity
    {
    }
}
