using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Reporting
{
	/// <summary>
	/// Specifies options for calculating average for statistical measurements and other values
	/// </summary>
	[DataContract(Name = "CalculationMethodEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum CalculationMethodEnum
	{
		/// <summary>
		/// Average
		/// </summary>
		[EnumMember(Value = "0")]
		Average = 0,

		/// <summary>
		/// Median
		/// </summary>
		[EnumMember(Value = "1")]
		Median = 1

	}
}
