using System.Runtime.Serialization;

namespace FenraVel.Models.Enums
{
	/// <summary>
	/// Specifies different gender types
	/// </summary>
	[DataContract(Name = "GenderEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum GenderEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,
		/// <summary>
		/// Male
		/// </summary>
		[EnumMember(Value = "1")]
		Male = 1,
		/// <summary>
		/// Female
		/// </summary>
		[EnumMember(Value = "2")]
		Female = 2,
		/// <summary>
		/// NotYetKnown
		/// </summary>
		[EnumMember(Value = "3")]
		NotYetKnown = 3,
		/// <summary>
		/// Unspecified
		/// </summary>
		[EnumMember(Value = "4")]
		Unspecified = 4
	}
}
