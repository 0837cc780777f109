using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Controls
{
    [DataContract(Name = "SleepTimer", Namespace = "http://FenraVel.example/FenraVel")]
    public class SleepTimer : CustomModelBase
    {
    }
}
