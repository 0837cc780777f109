using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Setting
{
	/// <summary>
	/// Specifies options for the measurement scale variables available on the Activity display
	/// </summary>
	[DataContract(Name = "MeasurementScaleEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum MeasurementScaleEnum
	{
		/// <summary>
		/// English
		/// </summary>
		[EnumMember(Value = "0")]
		English = 0,

		/// <summary>
		/// Metric
		/// </summary>
		[EnumMember(Value = "1")]
		Metric = 1
	}
}
