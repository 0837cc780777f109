/*
 * Decides when to show an app-open ad and asks an ad provider to load or show one. The manager
 * registers itself for the application's activity lifecycle callbacks. Each activity resume starts
 * a background check of the ad settings and purchase levels, but only once startup data is ready
 * and no ad is loading or showing. The provider is created on first use and reused after that.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Models.Setting;
using FenraVel.Contracts.Enums;


namespace DalbeTro.Android.Services.Android
{
    public class AppOpenAdManager : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        private AppOpenAdProvider _adProvider;

        private readonly Application          _application;
        private readonly Func<MainActivity>   _mainActivityFunc;

        /// <summary>
        /// Starts at construction time, so resumes within the first three seconds after
        /// construction are also ignored.
        /// </summary>
        private DateTime _resumeLastCalledUtc = DateTime.UtcNow;

        public AppOpenAdManager(Application application, Func<MainActivity> mainActivityFunc)
        {
            _application = application;
            _mainActivityFunc = mainActivityFunc;

            application.RegisterActivityLifecycleCallbacks(this);
        }

        public bool ShouldDisplayAd()
        {
            ApplicationSettings appSettings = GlobalSettings.AppSettings;

            AppOpenAdSettings adSettings = appSettings.AppOpenAdSettings;

            // An ad needs an accepted prompt. It also needs the device purchase level and the
            // add-on purchase level to include none of the ad-free, pro-family or in-app pro
            // levels.
            if (adSettings.AcceptedPrompt &&
                !appSettings.DeviceInfo.AppPurchaseLevel.Has(AppPurchaseLevelEnum.AdFree) &&
                !appSettings.DeviceInfo.AppPurchaseLevel.Has(AppPurchaseLevelEnum.ProFamily) &&
                !appSettings.DeviceInfo.AppPurchaseLevel.Has(AppPurchaseLevelEnum.IAPPro)    &&
                !GlobalSettings.AddOnFeatures.EffectivePurchaseLevel.Has(AppPurchaseLevelEnum.AdFree) &&
                !GlobalSettings.AddOnFeatures.EffectivePurchaseLevel.Has(AppPurchaseLevelEnum.ProFamily) &&
                !GlobalSettings.AddOnFeatures.EffectivePurchaseLevel.Has(AppPurchaseLevelEnum.IAPPro))
            {
                if (DateTime.Now > adSettings.NextDisplayAfter)
                {
                    return true;
                }
                else
                {
                    // A next-display time more than four days away in either direction is reset to
                    // tomorrow at the configured hour and saved; hour 9, for example, gives
                    // tomorrow at 09:00. False is still returned in this case.
                    if (Math.Abs((adSettings.NextDisplayAfter - DateTime.UtcNow).TotalDays) > 4)
                    {
                        adSettings.NextDisplayAfter = DateTime.Today.AddDays(1).AddHours(adSettings.DisplayAdAfterHourOfDay);

                        appSettings.SaveAppOpenAdSettings();
                    }
                }
            }

            return false;
        }

        public void DisplayAd()
        {
            if (_adProvider == null)
            {
                _adProvider = new AppOpenAdProvider(_application, _mainActivityFunc);
            }

            if (_adProvider.IsAdAvailable)
            {
                _adProvider.LoadAd(true);
            }
            else
            {
                _adProvider.DisplayAd();
            }
        }

        #region Implementation of IActivityCallbacks / IActivityLifecycleCallbacks

        /// <summary>
        /// Both report false until the provider exists.
        /// </summary>
        public bool IsLoadingAd => _adProvider?.IsLoadingAd ?? false;
        public bool IsShowingAd => _adProvider?.IsShowingAd ?? false;

        public void OnActivityResumed(Activity activity)
        {
            if (!GlobalSettings.AppSettings.IsStartUpDataPrepped)
                return;

            if (IsLoadingAd || IsShowingAd)
                return;

            // Resumes are debounced: a call within three seconds of the last accepted one is
            // dropped.
            if (_resumeLastCalledUtc.AddSeconds(3) > DateTime.UtcNow)
                return;

            _resumeLastCalledUtc = DateTime.UtcNow;

            // The check runs on a pool thread and is not awaited, so the resume callback returns
            // at once.
            var task = Task.Run(() =>
            {
                if (ShouldDisplayAd())
                {
                    DisplayAd();
                }
            });
        }

        public void OnActivityCreated(Activity activity, Bundle? savedInstanceState) { }
        public void OnActivityDestroyed(Activity activity) { }
        public void OnActivityPaused(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle? outState) { }
        public void OnActivityStarted(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }

        #endregion
    }
}
