using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Models.Setting
{
    /// <summary>
    /// What the device registers with the cloud to receive push messages: its installation, the
    /// platform's channel and the message templates.
    /// </summary>
    [DataContract(Name = "PushRegistrationSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class PushRegistrationSettings
    {
        [DataMember]
        public Guid PushInstallationId { get; set; }

        [DataMember]
        public string Platform { get; set; }

        [DataMember]
        public string PushChannel { get; set; }

        [DataMember]
        public Dictionary<string, MessageTemplate> Templates { get; set; }
    }
}
