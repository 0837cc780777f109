/*
 * Carries a NetworkStatus value to subscribers; the property stays settable after construction.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DeviceNetworkStatusChangedMessage
    {
        public NetworkStatus NetworkStatus { get; set; }

        public DeviceNetworkStatusChangedMessage(NetworkStatus networkStatus)
        {
            NetworkStatus = networkStatus;
        }
    }
}
