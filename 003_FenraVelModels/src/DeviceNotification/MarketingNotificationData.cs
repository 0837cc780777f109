/*
 * Serializable payload holding a child id, a message type and a menu item. Unlike
 * InProcessNotificationData it carries no family id, and it has no logic.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Models.DeviceNotification
{
    [DataContract(Name = nameof(MarketingNotificationData), Namespace = "http://FenraVel.Me/FenraVel")]
    public class MarketingNotificationData
    {
        [DataMember]
        public Guid ChildId { get; set; }

        [DataMember]
        public MessageTypeEnum MessageType { get; set; }
        
        [DataMember]
        public ValidMenuItems MenuItem { get; set; }
    }
}
