using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.Services;

namespace DalbeTro.Android.Services
{
    /// <summary>
    /// Logs once per install how the app was found: the attribution values of the install link
    /// (branchData) and the link the main activity was opened with, if any.
    /// </summary>
    public class StoreAttributionService : IStoreAttributionService
    {
        private const string ChannelKey = "~channel";
        private const string OrganicAttributionMethod = "Organic";

        private readonly IAnalytics _analytics;
        private readonly Func<MainActivity> _mainActivityFunc;

        public StoreAttributionService(IAnalytics analytics, Func<MainActivity> mainActivityFunc)
        {
            _analytics = analytics;
            _mainActivityFunc = mainActivityFunc;
        }

        public Task CheckAndLogAttribution(Dictionary<string, string> branchData)
        {
            var appSettings = GlobalSettings.AppSettings;
            // TrackAttributionInfo stays true until the attribution has been logged once.
            if (appSettings == null || !appSettings.TrackAttributionInfo)
                return Task.CompletedTask;

            var detail = branchData != null ? new Dictionary<string, string>(branchData) : new Dictionary<string, string>();
            var link = _mainActivityFunc()?.Intent?.Data?.ToString();
            if (!string.IsNullOrEmpty(link))
                detail["Link"] = link;

            // Without a channel from the install link the install counts as organic.
            string attributionMethod = null;
            if (branchData == null || !branchData.TryGetValue(ChannelKey, out attributionMethod) || string.IsNullOrWhiteSpace(attributionMethod))
                attributionMethod = OrganicAttributionMethod;

            _analytics.TrackAttributionMethod(attributionMethod, detail);
            appSettings.TrackAttributionInfo = false;
            return Task.CompletedTask;
        }
    }
}
