namespace FenraVel.Models.Enums
{
    /// <summary>
    /// Specifies menu item types
    /// </summary>
    public enum MenuItemTypes
    {
        /// <summary>
        /// DailyActivity
        /// </summary>
        DailyActivity = 0,
        /// <summary>
        /// Milestone
        /// </summary>
        Milestone = 1,
        /// <summary>
        /// Health
        /// </summary>
        Health = 2,
        /// <summary>
        /// BabyCare
        /// </summary>
        BabyCare = 3,
        /// <summary>
        /// Events
        /// </summary>
        Events = 4,
        /// <summary>
        /// Charts &amp; Reports
        /// </summary>
        ChartsReports = 5,
        /// <summary>
        /// Tools
        /// </summary>
        Tools = 6,
        /// <summary>
        /// Settings
        /// </summary>
        Setting = 7
    }
}
