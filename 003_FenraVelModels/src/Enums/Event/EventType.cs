using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Event
{
	/// <summary>
	/// Represents the different Event Types
	/// </summary>
	[DataContract(Name = "EventType", Namespace = "http://FenraVel.example/FenraVel")]
	public enum EventType
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// One-time
		/// </summary>
		[EnumMember(Value = "1")]
		OneTime = 1,

		/// <summary>
		/// Daily
		/// </summary>
		[EnumMember(Value = "2")]
		Daily = 2,

		/// <summary>
		/// Recurring
		/// </summary>
		[EnumMember(Value = "3")]
		Recurring = 3
	}
}
