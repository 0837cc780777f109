using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Setting
{
	/// <summary>
	/// Holds the different types for family settings
	/// </summary>
	[DataContract(Name = "FamilySettingTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum FamilySettingTypeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Reporting Setting
		/// </summary>
		[EnumMember(Value = "1")]
		Reporting = 1,

		/// <summary>
		/// Calculation Setting
		/// </summary>
		[EnumMember(Value = "2")]
		Calc = 2

	}
}
