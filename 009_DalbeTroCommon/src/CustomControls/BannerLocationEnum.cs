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
    }
}
