/*
 * Loads settings by key synchronously and saves them by key asynchronously, with the type chosen
 * by the caller.
 */
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using System.Threading.Tasks;

namespace FenraVel.Contracts.Services.Stores.ApplicationSettings
{
    public interface IApplicationSettingsStore
    {
        T LoadSettings<T>(string key);

        Task SaveSettings<T>(string key, T itemsToSave);
    }
}
