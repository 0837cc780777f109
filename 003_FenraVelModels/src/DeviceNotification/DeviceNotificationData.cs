/*
 * Plain serializable carrier for a device notification, exposed through IDeviceNotificationData: a
 * key, a notification type, an extended-data string and an IsInsistent flag. It has
 * auto-properties only, with no change notification or validation, and each of the four properties
 * is a data member.
 */
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Models.DeviceNotification;

namespace FenraVel.Models.DeviceNotification
{
    [DataContract(Name = nameof(DeviceNotificationData), Namespace = "http://FenraVel.Me/FenraVel")]
    public class DeviceNotificationData : IDeviceNotificationData
    {
        #region Key

        [DataMember]
        public string Key { get; set; }

        #endregion

        #region NotificationType

        [DataMember]
        public DeviceNotificationTypeEnum NotificationType { get; set; }

        #endregion

        #region ExtendedData

        [DataMember]
        public string ExtendedData { get; set; }

        #endregion

        #region IsInsistent

        [DataMember]
        public bool IsInsistent { get; set; }

        #endregion
    }
}
