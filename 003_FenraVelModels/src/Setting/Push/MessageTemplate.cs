using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Models.Setting
{
    /// <summary>
    /// The body the cloud's push hub fills in ($(Name) placeholders) for one kind of push message.
    /// </summary>
    [DataContract(Name = "MessageTemplate", Namespace = "http://FenraVel.example/FenraVel")]
    public class MessageTemplate
    {
        [DataMember]
        public string Body { get; set; }
    }
}
