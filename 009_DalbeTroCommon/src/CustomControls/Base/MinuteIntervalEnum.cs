/*
 * Minute step choice with fixed numbers: Default zero, Every1Min one.
 */
namespace DalbeTro.Common.CustomControls.Base
{
    public enum MinuteIntervalEnum
    {
        Default = 0,
        Every1Min = 1,
    }
}
