using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Models.Enums.Setting.Sharing
{
	/// <summary>
	/// Represents the different access levels to activities for a shared family member
	/// </summary>
	[DataContract( Name = "ActivityAccessLevelEnum", Namespace = "http://FenraVel.example/FenraVel" )]
	public enum ActivityAccessLevelEnum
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
		ViewOnly = 3,
		/// <summary>
		/// Add
		/// </summary>
		[EnumMember( Value = "4" )]
		Add = 4,
		/// <summary>
		/// Edit
		/// </summary>
		[EnumMember( Value = "5" )]
		Edit = 5
	}
}
