/*
 * Holds the app's shared service instances as public static settable properties, each null until
 * assigned, and any code reads the current instance from here. ErrorNotificationService, for
 * example, calls NotificationService, CommunicationService and Analytics without null checks, so
 * those have to be assigned before any caller reaches it.
 */
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Marketing;
using FenraVel.Common.PCL.Common.Services.Marketplace;
using FenraVel.Common.PCL.Common.Services.Security;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.Authentication;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.LocaleDateTime;
using FenraVel.Common.PCL.Contracts.Services.LongRunningTask;
using FenraVel.Common.PCL.Contracts.Services.MarketingNotification;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.Contracts.Services.Dispatcher;
using FenraVel.Contracts.Services.Email;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Contracts.Services.Notification;
using FenraVel.DataServiceClient;

using IDevicePermissionService = FenraVel.Common.PCL.Contracts.Services.Notification.IDevicePermissionService;
using ISecurityAccessService = FenraVel.Common.PCL.Common.Services.Security.ISecurityAccessService;


namespace FenraVel.Common.Services
{
    /// <summary>
    /// Any property can be replaced at any time, and code that kept a reference to the earlier
    /// instance goes on using the old one.
    /// </summary>
    public static class GlobalServices
    {
        public static IAnalytics Analytics { get; set; }
        /// <summary>
        /// The using alias at the top decides which ISecurityAccessService this is;
        /// IDevicePermissionService below is pinned the same way.
        /// </summary>
        public static ISecurityAccessService SecurityAccessService { get; set; }
        public static INotificationService NotificationService { get; set; }
        public static IPopupNotificationService PopupNotificationService { get; set; }
        public static IFileStore FileStore { get; set; }
        public static IInProcessIndicatorService InProcessIndicatorService { get; set; }
        public static IDeviceNotificationService DeviceNotificationService { get; set; }
        public static IRegistrationEngine RegistrationService { get; set; }
        /// <summary>
        /// SyncEngine and MarketingEngine are typed as concrete classes rather than interfaces, so
        /// only those classes or their subclasses can be assigned.
        /// </summary>
        public static SyncEngine SyncEngine { get; set; }
        public static IDeviceInfoService DeviceInfoService { get; set; }
        public static ICommunicationService CommunicationService { get; set; }
        public static IMarketplaceService MarketplaceService { get; set; }
        public static IPurchaseLevelManager PurchaseLevelManager { get; set; }
        public static IDispatcherService DispatcherService { get; set; }
        public static ILongRunningTaskService LongRunningTaskService { get; set; }
        public static IReminderEngine ReminderEngine { get; set; }
        public static MarketingEngine MarketingEngine { get; set; }
        public static ILocaleDateTimeService LocaleDateTimeService { get; set; }

        public static IAuthenticationService AuthenticationService { get; set; }
        public static IMarketingNotificationService MarketingNotificationService { get; set; }
        public static IDevicePermissionService DevicePermissionService { get; set; }
    }
}
