/*
 * Serializable payload holding only a family id, a child id and a menu item, as auto-properties
 * with no logic, defaults or validation.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Models.DeviceNotification
{
    [DataContract(Name = nameof(InProcessNotificationData), Namespace = "http://FenraVel.Me/FenraVel")]
    public class InProcessNotificationData
    {
        [DataMember]
        public Guid FamilyId { get; set; }

        [DataMember]
        public Guid ChildId { get; set; }

        [DataMember]
        public ValidMenuItems MenuItem { get; set; }
    }
}
