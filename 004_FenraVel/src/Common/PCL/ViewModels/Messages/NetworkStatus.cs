/*
 * Lists network reachability: none, carrier data network, or Wi-Fi network.
 */
using GalaSoft.MvvmLight.Messaging;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }
}
