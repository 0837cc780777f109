using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.DailyActivities
{
	/// <summary>
	/// Represents options for Crying Intensities
	/// </summary>
	[DataContract(Name = "CryingIntensityEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum CryingIntensityEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Light
		/// </summary>
		[EnumMember(Value = "1")]
		Light = 1,

		/// <summary>
		/// Medium
		/// </summary>
		[EnumMember(Value = "2")]
		Medium = 2,

		/// <summary>
		/// Intense
		/// </summary>
		[EnumMember(Value = "3")]
		Intense = 3,

		/// <summary>
		/// Desperate
		/// </summary>
		[EnumMember(Value = "4")]
		Desperate = 4
	}
}
