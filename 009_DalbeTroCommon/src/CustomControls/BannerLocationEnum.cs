namespace DalbeTro.Common.CustomControls
{
    /// <summary>
    /// Values are implicit, so insert new locations at the end to keep the existing numbers.
    /// </summary>
    public enum BannerLocationEnum
    {
        Favorites,
        Glance,
        Journal,
        Stats,
        StatsAndTrends,
        // Ad unit shapes the Android ad providers pick their unit ids by.
        Medium_Top,
        Landscape_Bottom,
        Large,
        LargeAdaptive_Top,
        MediumAdaptive_Top_Square,
        Left,
        Bottom,
        Right,
    }
}
