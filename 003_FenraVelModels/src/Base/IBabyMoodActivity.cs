using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.Models.Base
{
    /// <summary>
    /// Defines the contract for all baby activity models that contain a BabyMood property
    /// </summary>
    public interface IBabyMoodActivity
    {
        /// <summary>
        /// Gets or sets BabyMood
        /// </summary>
        BabyMoodEnum BabyMood { get; set; }
    }
}
