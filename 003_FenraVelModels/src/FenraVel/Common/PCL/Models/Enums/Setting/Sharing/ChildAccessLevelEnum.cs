using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Models.Enums.Setting.Sharing
{
	/// <summary>
	/// Represents the different access levels to a child for a shared family member
	/// </summary>
	[DataContract( Name = "ChildAccessLevelEnum", Namespace = "http://FenraVel.example/FenraVel" )]
	public enum ChildAccessLevelEnum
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
		/// CustomAccess
		/// </summary>
		[EnumMember( Value = "3" )]
		CustomAccess = 3
	}
}
