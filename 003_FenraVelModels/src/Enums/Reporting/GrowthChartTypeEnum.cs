using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Reporting
{
	/// <summary>
	/// Represents options for the Types of Growth Charts Supported
	/// </summary>
	[DataContract(Name = "GrowthChartTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum GrowthChartTypeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Length for Age
		/// </summary>
		[EnumMember(Value = "1")]
		LengthForAge = 1,

		/// <summary>
		/// Weight for Age
		/// </summary>
		[EnumMember(Value = "2")]
		WeightForAge = 2,

		/// <summary>
		/// Head Circumference for Age
		/// </summary>
		[EnumMember(Value = "3")]
		HeadForAge = 3
	}
}
