namespace FenraVel.Models.Enums.Marketing
{
	/// <summary>
	/// Represents the different Marketing Button types
	/// </summary>
	public enum ButtonTypeEnum
    {
		/// <summary>
		/// None
		/// </summary>
		None = 0,
		/// <summary>
		/// Review App button
		/// </summary>
		ReviewApp = 1,
		/// <summary>
		/// Email Us button
		/// </summary>
		EmailUs = 2,
		/// <summary>
		/// Navigate to Url button
		/// </summary>
		NavigateToUrl = 3,
		/// <summary>
		/// View Upgrades button
		/// </summary>
		ViewUpgrades
	}
}
