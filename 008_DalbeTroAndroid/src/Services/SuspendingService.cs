/*
 * Implements ISuspendingService without storing anything: Save and Remove do nothing, and Load
 * returns default(T).
 */
using FenraVel.Contracts.Services.Suspending;

namespace DalbeTro.Android.Services
{
    public class SuspendingService : ISuspendingService
    {
        public void Save<T>(string key, T value)
        {
        }

        public T Load<T>(string key)
        {
            return default(T);
        }

        public void Remove(string key)
        {
        }
    }
}
