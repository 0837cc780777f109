using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Setting.Background
{
	/// <summary>
	/// Specifies options for the background type
	/// </summary>
	[DataContract(Name = "BackgroundTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum BackgroundTypeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,
		/// <summary>
		/// None
		/// </summary>
		[EnumMember(Value = "1")]
		None = 1,
		/// <summary>
		/// Gradient
		/// </summary>
		[EnumMember(Value = "2")]
		Gradient = 2,
		/// <summary>
		/// Standard Theme Image
		/// </summary>
		[EnumMember(Value = "3")]
		DefaultImage = 3,
		/// <summary>
		/// Custom Image
		/// </summary>
		[EnumMember(Value = "4")]
		CustomImage = 4
	}
}
