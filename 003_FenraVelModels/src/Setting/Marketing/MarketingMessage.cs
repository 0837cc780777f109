using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Marketing
{
    [DataContract(Name = "MarketingMessage", Namespace = "http://FenraVel.example/FenraVel")]
    public class MarketingMessage : CustomModelBase
    {
    }
}
