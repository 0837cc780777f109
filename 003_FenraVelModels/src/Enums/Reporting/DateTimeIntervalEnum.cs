using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Reporting
{
	/// <summary>
	/// Specifies valid time intervals for displaying DateTime intervals along the X-Axis of a graph
	/// </summary>
	[DataContract(Name = "DateTimeIntervalEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum DateTimeIntervalEnum
	{
		/// <summary>
		/// Daily
		/// </summary>
		[EnumMember(Value = "0")]
		Daily = 0,

		/// <summary>
		/// Weekly
		/// </summary>
		[EnumMember(Value = "1")]
		Weekly = 1,

		/// <summary>
		/// Monthly
		/// </summary>
		[EnumMember(Value = "2")]
		Monthly = 2
	}
}
