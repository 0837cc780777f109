using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Setting.Background
{
	/// <summary>
	/// Specifies options for the background Theme
	/// </summary>
	[DataContract(Name = "BackgroundThemeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum BackgroundThemeEnum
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
		/// Dark
		/// </summary>
		[EnumMember(Value = "2")]
		Dark = 2
	}
}
