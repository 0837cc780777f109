namespace FenraVel.Models.Enums
{
    /// <summary>
    /// Specifies different sleep types
    /// </summary>
    public enum SleepTypeEnum
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Nap
        /// </summary>
        Nap = 1,
        /// <summary>
        /// NightSleep
        /// </summary>
        NightSleep = 2
    }
}
