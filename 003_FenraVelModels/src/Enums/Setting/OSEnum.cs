namespace FenraVel.Models.Enums.Setting
{
	/// <summary>
	/// Specifies different operating system types
	/// </summary>
	public enum OSEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// iOS
		/// </summary>
		iOS = 1,
		/// <summary>
		/// Android
		/// </summary>
		Android = 2
	}
}
