/*
 * Two background modes, day and night, with Day as the default.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.Main.Parts
{
    public enum BackgroundModeEnum
    {
        Day,
        Night
    }
}
