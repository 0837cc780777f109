namespace DalbeTro.ThemeResources
{
    /// <summary>
    /// The colour themes of the app; Dark is used at night, Light by day.
    /// </summary>
    public enum ThemeEnum
    {
        Light,
        Dark,
        Cobalt
    }
}
