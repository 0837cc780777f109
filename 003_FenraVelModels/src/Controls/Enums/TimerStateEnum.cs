namespace FenraVel.Models.Controls.Enums
{
    /// <summary>
    /// Represents the different Timer states
    /// </summary>
    public enum TimerStateEnum
    {
        /// <summary>
        /// Ready to start a new counting session
        /// </summary>
        New = 0,

        /// <summary>
        /// Counting session in progress
        /// </summary>
        Running = 1,

        /// <summary>
        /// Counting sessions stopped
        /// </summary>
        Stopped = 2,

        /// <summary>
        /// Counting session paused; starting again goes on from the time counted so far
        /// </summary>
        Paused = 3
    }
}
