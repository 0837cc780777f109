namespace FenraVel.Contracts.Services.Suspending
{
    /// <summary>
    /// Keeps values across app suspend and termination.
    /// </summary>
    public interface ISuspendingService
    {
        void Save<T>(string key, T value);
        T Load<T>(string key);
        void Remove(string key);
    }
}
