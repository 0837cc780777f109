/*
 * Payload attached to a device notification and handed to the notification processors;
 * NotificationType selects the kind and Key names it.
 */
using FenraVel.Common.PCL.Contracts.Enums;

namespace FenraVel.Common.PCL.Contracts.Models.DeviceNotification
{
    public interface IDeviceNotificationData
    {
        string ExtendedData { get; set; }
        string Key { get; set; }
        DeviceNotificationTypeEnum NotificationType { get; set; }
        bool IsInsistent { get; set; }
    }
}
