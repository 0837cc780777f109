using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Reporting
{
	/// <summary>
	/// Represents the different methods for calculating duration of overnight sleep session in reports
	/// </summary>
	[DataContract(Name = "CalculateOvernightSleepSessionMethodEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum CalculateOvernightSleepSessionMethodEnum
	{
		/// <summary>
		/// Accumulate duration on the day of sleep session end time
		/// </summary>
		[EnumMember(Value = "0")]
		EndDayTotal = 0,
        /// <summary>
        /// Accumulate duration on the day of sleep session start time
        /// </summary>
        [EnumMember(Value = "1")]
		StartDayTotal = 1
	}
}
