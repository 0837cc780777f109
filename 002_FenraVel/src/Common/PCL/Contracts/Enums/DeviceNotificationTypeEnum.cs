/*
 * Kinds of device notification, carried in IDeviceNotificationData.NotificationType; each
 * serializes as its numeric string, so renumbering a member changes its serialized form.
 */
using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Contracts.Enums
{
    [DataContract(Name = "DeviceNotificationTypeEnum", Namespace = "http://schemas.example/FenraVel")]
    public enum DeviceNotificationTypeEnum
    {
        [EnumMember(Value = "0")] PumpingStopTimer = 0,
        [EnumMember(Value = "1")] EventReminder = 1,
        [EnumMember(Value = "2")] InProcessActivity = 2,
        [EnumMember(Value = "3")] Marketing = 3,
    }
}
