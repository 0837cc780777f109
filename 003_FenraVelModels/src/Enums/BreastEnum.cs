namespace FenraVel.Models.Enums
{
    /// <summary>
    /// Specifies different breast options
    /// </summary>
    public enum BreastEnum
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Left
        /// </summary>
        Left = 1,
        /// <summary>
        /// Right
        /// </summary>
        Right = 2
    }
}
