namespace FenraVel.Common.PCL.Models.Enums.Setting.Sharing
{
	/// <summary>
	/// Represents the different notification levels for activity changes of a shared family member
	/// </summary>
	public enum ActivityNotificationLevelEnum
	{
		/// <summary>
		/// Unknown type
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Silent
		/// </summary>
		Silent = 1,
		/// <summary>
		/// AllChanges
		/// </summary>
		AllChanges = 2,
		/// <summary>
		/// Custom
		/// </summary>
		Custom = 3
	}
}
