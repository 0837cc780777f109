using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Models.Enums.Setting.Sharing
{
	/// <summary>
	/// Represents the different statuses of a family share
	/// </summary>
	[DataContract( Name = "FamilyShareStatusEnum", Namespace = "http://FenraVel.example/FenraVel" )]
	public enum FamilyShareStatusEnum
	{
		/// <summary>
		/// Unknown type
		/// </summary>
		[EnumMember( Value = "0" )]
		Unknown = 0,
		/// <summary>
		/// Pending
		/// </summary>
		[EnumMember( Value = "1" )]
		Pending = 1,
		/// <summary>
		/// Accepted
		/// </summary>
		[EnumMember( Value = "2" )]
		Accepted = 2,
		/// <summary>
		/// Revoked
		/// </summary>
		[EnumMember( Value = "3" )]
		Revoked = 3,
		/// <summary>
		/// Removed
		/// </summary>
		[EnumMember( Value = "4" )]
		Removed = 4,
		/// <summary>
		/// Left
		/// </summary>
		[EnumMember( Value = "5" )]
		Left = 5,
		/// <summary>
		/// Requested: a member asked to join and waits for the owner
		/// </summary>
		[EnumMember( Value = "6" )]
		Requested = 6
	}
}
