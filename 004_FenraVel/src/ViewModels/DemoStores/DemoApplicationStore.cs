/*
 * Keeps settings in memory in a dictionary keyed by string, so they last only as long as this
 * object; saving overwrites any value under the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    /// <see cref="IApplicationSettingsStore"/>
    /// </summary>
    public class DemoApplicationStore : IApplicationSettingsStore
    {
        private Dictionary<string, object> _settings = new Dictionary<string, object>();

        /// <summary>
        /// <see cref="IApplicationSettingsStore"/>
        /// </summary>
        public T LoadSettings<T>(string key)
        {
            var setting = _settings.FirstOrDefault(i => i.Key == key).Value;
            // A missing key or a stored null gives default(T); otherwise the stored runtime type
            // must equal T, or T's underlying type when T is nullable. Saving int 5 then loading
            // int? gives 5, but loading long gives 0.
            return (setting == null || setting.GetType() != (Nullable.GetUnderlyingType(typeof (T)) ?? typeof (T)))
                ? default(T)
                : (T) setting;
        }

        /// <summary>
        /// <see cref="IApplicationSettingsStore"/>
        /// </summary>
        public Task SaveSettings<T>(string key, T itemsToSave)
        {
            _settings[key] = itemsToSave;
            return Task.FromResult(true);
        }
    }
}
