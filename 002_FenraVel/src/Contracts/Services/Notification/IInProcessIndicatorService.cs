/*
 * Refreshes or removes in-process notification indicators and reports whether the device supports
 * them.
 */
using System.Threading.Tasks;

namespace FenraVel.Contracts.Services.Notification
{
    public interface IInProcessIndicatorService
    {
        Task RefreshIndicators();

        Task RemoveAllInProcessNotifications();

        bool IsInProcessNotificationSupported();
    }
}
