/*
 * Processes one device notification payload asynchronously, with the same shape as the reminder
 * and marketing processors.
 */
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Models.DeviceNotification;

namespace FenraVel.Common.PCL.Contracts.Services.Notification
{
    public interface IInProcessDataProcessor
    {
        Task Process(IDeviceNotificationData data);
    }
}
