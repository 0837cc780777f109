using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Reporting
{
	/// <summary>
	/// Specifies options for valid time spans
	/// </summary>
	[DataContract(Name = "TimeSpanEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum TimeSpanEnum
	{
		/// <summary>
		/// 0-4 weeks
		/// </summary>
		[EnumMember(Value = "0")]
		ZeroTo4Weeks = 0,

		/// <summary>
		/// 0-8 weeks
		/// </summary>
		[EnumMember(Value = "1")]
		ZeroTo8Weeks = 1,

		/// <summary>
		/// 0-13 weeks
		/// </summary>
		[EnumMember(Value = "2")]
		ZeroTo13Weeks = 2,

		/// <summary>
		/// 0-6 Months
		/// </summary>
		[EnumMember(Value = "3")]
		ZeroTo6Months = 3,

		/// <summary>
		/// 0-9 Months
		/// </summary>
		[EnumMember(Value = "4")]
		ZeroTo9Months = 4,

		/// <summary>
		/// 0-12 Months
		/// </summary>
		[EnumMember(Value = "5")]
		ZeroTo12Months = 5,

		/// <summary>
		/// 0-18 Months
		/// </summary>
		[EnumMember(Value = "6")]
		ZeroTo18Months = 6,

		/// <summary>
		/// 0-24 Months
		/// </summary>
		[EnumMember(Value = "7")]
		ZeroTo24Months = 7
	}
}
