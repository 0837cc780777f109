/*
 * Adds no members beyond the constructor, so loading, saving and sync-time handling all come from
 * InProcessActivityStore, for activities limited to IUserActivity.
 */
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;

namespace DalbeTro.Services.Data.InProcessActivity
{
    public class InProcessUserActivityStore<T, TB> : InProcessActivityStore<T, TB>, IInProcessUserActivityStore<T, TB>, IInProcessActivityStore<T, TB>  where T : IInProcessActivity<TB> where TB : IUserActivity
    {
        public InProcessUserActivityStore(IFileStore fileStore) : base(fileStore)
        {
        }
    }
}
