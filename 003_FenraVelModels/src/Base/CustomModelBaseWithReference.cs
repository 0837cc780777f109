using System.Runtime.Serialization;

namespace FenraVel.Models.Base
{
    /// <summary>
    /// Base of the models serialized with object references kept (IsReference), so one instance
    /// shared by several lists is written once.
    /// </summary>
    [DataContract(Namespace = "http://FenraVel.example/FenraVel", IsReference = true)]
    public abstract class CustomModelBaseWithReference : CustomModelBase
    {
    }
}
