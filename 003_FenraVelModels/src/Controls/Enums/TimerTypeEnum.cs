namespace FenraVel.Models.Controls.Enums
{
    /// <summary>
    /// Represents the different countdown timer types
    /// </summary>
    public enum TimerTypeEnum
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Left breast feeding
        /// </summary>
        LeftBreastFeeding = 1,

        /// <summary>
        /// Right Breast feeding
        /// </summary>
        RightBreastFeeding = 2,

        /// <summary>
        /// Pumping
        /// </summary>
        Pumping = 3,

        /// <summary>
        /// Sleeping
        /// </summary>
        Sleeping = 5,

        /// <summary>
        /// Tummy Time
        /// </summary>
        TummyTime = 6,

        /// <summary>
        /// TummyTimeHeadUp
        /// </summary>
        TummyTimeHeadUp = 7,

        /// <summary>
        /// Playtime
        /// </summary>
        Playtime = 8,

        /// <summary>
        /// Oral Care
        /// </summary>
        OralCare = 9,

        /// <summary>
        /// Outdoor
        /// </summary>
        Outdoor = 10,

        /// <summary>
        /// Reading
        /// </summary>
        Reading = 11,

        /// <summary>
        /// Crying
        /// </summary>
        Crying = 12
    }
}
