using System;
using System.Collections.Generic;

namespace FenraVel.Common.PCL.Models.Setting
{
    /// <summary>
    /// What the sync service needs to register this installation for push messages: sent
    /// serialized in the PushRegistrationSettings request header.
    /// </summary>
    public class PushRegistrationSettings
    {
        public Guid PushInstallationId { get; set; }
        public string Platform { get; set; }
        public string PushChannel { get; set; }
        public Dictionary<string, MessageTemplate> Templates { get; set; }
    }

    /// <summary>
    /// A push message body with $(Name) placeholders that the service fills in per message.
    /// </summary>
    public class MessageTemplate
    {
        public string Body { get; set; }
    }
}
