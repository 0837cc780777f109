/*
 * Holds the Funq dependency container and registers data stores, demo stores or the device
 * notification service.
 */
using Funq;

namespace FenraVel.Contracts.Services
{
    public interface IContainerLocator
    {
        Container Container { get; }

        void Dispose();

        void RegisterDataStores();
        void RegisterDemoDataStores();
        void RegisterDeviceNotificationService();
    }
}
