using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Reporting
{
	/// <summary>
	/// Represents the different methods for calculating activity intervals in reports
	/// </summary>
	[DataContract(Name = "CalculateActivityIntervalMethodEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum CalculateActivityIntervalMethodEnum
	{
		/// <summary>
		/// From Activity Start Time to Next Activity Start Time
		/// </summary>
		[EnumMember(Value = "0")]
		PreviousStartToNextStart = 0,
		/// <summary>
		/// From Activity End Time to Next Activity Start Time
		/// </summary>
		[EnumMember(Value = "1")]
		PreviousEndToNextStart = 1
	}
}
