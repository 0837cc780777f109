using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Event
{
	/// <summary>
	/// Represents options for Event Visibility
	/// </summary>
	[DataContract(Name = "EventVisibility", Namespace = "http://FenraVel.example/FenraVel")]
	public enum EventVisibility
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Just Me
		/// </summary>
		[EnumMember(Value = "1")]
		JustMe = 1,

		/// <summary>
		/// Everyone in the Circle
		/// </summary>
		[EnumMember(Value = "2")]
		Everyone = 2,

		/// <summary>
		/// Custom circle group
		/// </summary>
		[EnumMember(Value = "3")]
		Custom = 3
	}
}
