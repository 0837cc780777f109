using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Setting.Sharing
{
	/// <summary>
	/// Represents the different access levels to the milk bank for a shared family member
	/// </summary>
	[DataContract( Name = "MilkBankAccessLevelEnum", Namespace = "http://FenraVel.example/FenraVel" )]
	public enum MilkBankAccessLevelEnum
	{
		/// <summary>
		/// Unknown type
		/// </summary>
		[EnumMember( Value = "0" )]
		Unknown = 0,
		/// <summary>
		/// NoAccess
		/// </summary>
		[EnumMember( Value = "1" )]
		NoAccess = 1,
		/// <summary>
		/// FullAccess
		/// </summary>
		[EnumMember( Value = "2" )]
		FullAccess = 2,
		/// <summary>
		/// ViewOnly
		/// </summary>
		[EnumMember( Value = "3" )]
		ViewOnly = 3
	}
}
