using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.BabyCare
{
	/// <summary>
	/// Specifies different bath time methods
	/// </summary>
	[DataContract(Name = "BathTimeMethodEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum BathTimeMethodEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,
		/// <summary>
		/// Sponge
		/// </summary>
		[EnumMember(Value = "1")]
		Sponge = 1,
		/// <summary>
		/// Tub
		/// </summary>
		[EnumMember(Value = "2")]
		Tub = 2,
		/// <summary>
		/// Shower
		/// </summary>
		[EnumMember(Value = "3")]
		Shower = 3
	}
}
