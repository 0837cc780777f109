namespace FenraVel.Models.Enums
{
    /// <summary>
    /// Specifies different diaper change types
    /// </summary>
    public enum DiaperChangeTypeEnum
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Wet
        /// </summary>
        Wet = 1,
        /// <summary>
        /// Dirty
        /// </summary>
        Dirty = 2,
        /// <summary>
        /// Wet And Dirty
        /// </summary>
        WetAndDirty = 3,
        /// <summary>
        /// Dry
        /// </summary>
        Dry = 4
    }
}
