using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.NightMode
{
	/// <summary>
	/// Represents the different custom night mode scheduling options for night mode
	/// </summary>
	[DataContract(Name = "NightModeCustomSettingsTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
    public enum NightModeCustomSettingsTypeEnum
	{
		/// <summary>
		/// Always Off
		/// </summary>
		[EnumMember(Value = "0")]
		AlwaysOff = 0,
		/// <summary>
		/// Always On
		/// </summary>
		[EnumMember(Value = "1")]
		AlwaysOn = 1,
		/// <summary>
		/// Custom Schedule
		/// </summary>
		[EnumMember(Value = "2")]
        CustomSchedule = 2
	}
}
