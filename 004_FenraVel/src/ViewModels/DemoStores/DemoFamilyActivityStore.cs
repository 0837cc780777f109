using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.Activity;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    /// <see cref="IFamilyActivityStore{T}" />
    /// </summary>
    public class DemoFamilyActivityStore<T> : DemoActivityStore<T>, IFamilyActivityStore<T> where T : IFamilyActivity
    {
    }
}
