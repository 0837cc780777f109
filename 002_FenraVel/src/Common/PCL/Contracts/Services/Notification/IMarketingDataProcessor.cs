/*
 * Processes one device notification payload asynchronously; same signature as the in-process and
 * reminder processors.
 */
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Models.DeviceNotification;

namespace FenraVel.Common.PCL.Contracts.Services.Notification
{
    public interface IMarketingDataProcessor
    {
        Task Process(IDeviceNotificationData data);
    }
}
