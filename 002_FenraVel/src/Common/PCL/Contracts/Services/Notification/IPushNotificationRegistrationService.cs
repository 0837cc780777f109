/*
 * Registers and unregisters the push notification services; both calls are synchronous.
 */
namespace FenraVel.Common.PCL.Contracts.Services.Notification
{
    public interface IPushNotificationRegistrationService
    {
        void RegisterPushNotificationServices();

        void UnRegisterPushNotificationServices();
    }
}
