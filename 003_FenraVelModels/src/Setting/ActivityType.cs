namespace FenraVel.Models.Setting
{
    /// <summary>
    /// Specifies different activity types
    /// </summary>
    public enum ActivityType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Child
        /// </summary>
        Child = 1,
        /// <summary>
        /// Family
        /// </summary>
        Family = 2,
        /// <summary>
        /// User
        /// </summary>
        User = 3
    }
}
