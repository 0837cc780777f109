using FenraVel.Contracts.Services.Suspending;
using Xamarin.Forms;

namespace DalbeTro.Services
{
    /// <summary>
    /// Provides a simple service for persisting and retrieving values or navigation history
    /// across app suspend and termination. For example, see
    /// https://github.com/Microsoft/Windows-appsample-suspending-and-resuming.
    /// </summary>
    public class SuspendingService : ISuspendingService
    {
        #region Methods

        /// <summary>
        /// Saves a given value to the local application store for when the app is
        /// resumed.
        /// </summary>
        public void Save<T>(string key, T value)
        {
            // Properties is a dictionary and Add throws on an existing key, so any old value is
            // removed first.
            if (Application.Current.Properties.ContainsKey(key))
            {
                Application.Current.Properties.Remove(key);
            }
            Application.Current.Properties.Add(key, value);
        }

        /// <summary>
        /// Loads a value from the local application store after the app has been resumed.
        /// </summary>
        public T Load<T>(string key)
        {
            object value = null;
            if (Application.Current != null)
            {
                // A stored value is handed out once and then removed, so a second Load of the same
                // key gets default(T).
                if (!Application.Current.Properties.TryGetValue(key, out value))
                {
                    value = default(T);
                }
                else
                {
                    Application.Current.Properties.Remove(key);
                }
            }

            // When Application.Current is null, value stays null, so a value type T throws here
            // instead of returning its default.
            return (T)value;
        }

        /// <summary>
        /// Deletes a value in the local application store after the app has been resumed.
        /// </summary>
        /// <param name="key">The name of the value to delete.</param>
        public void Remove(string key)
        {
            // Removing a key that is not stored does nothing.
            Application.Current.Properties.Remove(key);
        } 

        #endregion Methods
    }
}
