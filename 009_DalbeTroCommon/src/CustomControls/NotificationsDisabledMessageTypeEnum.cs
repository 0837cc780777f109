/*
 * Kinds of notifications-disabled message; None comes first and is the zero value.
 */
namespace DalbeTro.Common.CustomControls
{
    public enum NotificationsDisabledMessageTypeEnum
    {
        None,
        Reminder,
        PumpingStopTimer,
        Sharing,
        InProcessActivity,
    }
}
