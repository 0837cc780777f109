using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting
{
    [DataContract(Name = "AddOnFeatures", Namespace = "http://FenraVel.example/FenraVel")]
    public class AddOnFeatures : CustomModelBase
    {
    }
}
