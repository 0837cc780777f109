using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.NightMode
{
	/// <summary>
	/// Represents the different night mode types
	/// </summary>
	[DataContract(Name = "NightModeTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
    public enum NightModeTypeEnum
	{
		/// <summary>
		/// Use Phone Settings
		/// </summary>
		[EnumMember(Value = "0")]
		UsePhoneSettings = 0,
		/// <summary>
		/// Use Custom Settings
		/// </summary>
		[EnumMember(Value = "1")]
        CustomSettings = 1
	}
}
