using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.Notification
{
    /// <summary>
    /// The device's notification set-up: permission prompts, the exact-alarm setting and push registration.
    /// </summary>
    public interface INotificationConfigService : IPushNotificationRegistrationService
    {
        Task<bool> WasInitialPromptForNotificationDisplayed();

        Task<bool> IsNotificationsEnabled();

        Task<bool> IsSchedulingOfNotificationsEnabled(bool exactTimeAllowed);

        Task RequestNotificationPermission();

        bool AllowMarketingNotificationMessages();
    }
}
