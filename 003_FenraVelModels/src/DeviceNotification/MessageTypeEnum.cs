using System.Runtime.Serialization;

namespace FenraVel.Models.DeviceNotification
{
	/// <summary>
	/// Holds the different types of messages that can be saved on the client device for later display
	/// </summary>
	[DataContract(Name = "MessageTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum MessageTypeEnum
	{
		/// <summary>
		/// Activation
		/// </summary>
		[EnumMember(Value = "0")]
		Activation = 0,

		/// <summary>
		/// Record notification
		/// </summary>
		[EnumMember(Value = "1")]
		RecordActivity = 1
	}
}
