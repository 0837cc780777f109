/*
 * Holds one notification scheduled for a set time: its caption, message, key, request code and
 * extra notification data. Every property is a data member, so the whole object serializes as a
 * data contract and is stored as an entity with an id and an update time.
 */
using System;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Models.DeviceNotification;
using System.Runtime.Serialization;


namespace DalbeTro.Android.Models
{
    [DataContract(Namespace = "http://FenraVel.Me/FenraVel",
                    Name = "ScheduledNotification")]
    public class ScheduledNotification : IEntity
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public DateTime LastUpdatedOn { get; set; }

        [DataMember]
        public DateTime RunAt { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public int RequestCode { get; set; }

        [DataMember]
        public DeviceNotificationData Data { get; set; }
    }
}
