/*
 * Battery charge states reported by the device; Charging, not Unknown, is the zero default.
 */
namespace FenraVel.Common.PCL.Contracts.Enums
{
    public enum DeviceBatteryStatus
    {
        Charging,
        Discharging,
        Full,
        NotCharging,
        Unknown
    }
}
