using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Event
{
	/// <summary>
	/// Represents options for Interval Start Method
	/// </summary>
	[DataContract(Name = "IntervalStartMethod", Namespace = "http://FenraVel.example/FenraVel")]
	public enum IntervalStartMethod
	{
		/// <summary>
		/// Based on start time of last activity
		/// </summary>
		[EnumMember(Value = "0")]
		ActivityStartedAt = 0,

		/// <summary>
		/// Based on end time of last activity
		/// </summary>
		[EnumMember(Value = "1")]
		ActivityEndedAt = 1,

		/// <summary>
		/// Based on the start time of in-process activity
		/// </summary>
		[EnumMember(Value = "2")]
		InProcessStartedAt = 2
	}
}
