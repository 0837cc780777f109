namespace FenraVel.Models.Enums
{
    /// <summary>
    /// Specifies different pumping types
    /// </summary>
    public enum PumpingTypeEnum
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
        Right = 2,
        /// <summary>
        /// Both
        /// </summary>
        Both = 3
    }
}
