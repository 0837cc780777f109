using System;
using Android.App;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;
using Android.Gms.Ads;
using Xamarin.Forms;
using System.Globalization;
using Android.Gms.Ads.AppOpen;
using System.Collections.Generic;

namespace DalbeTro.Android
{
    /// <summary>
    /// Loads and shows a single app-open ad, keeps state for whether it is loading or showing, and
    /// reports to analytics.
    /// </summary>
    public class AppOpenAdProvider
    {
        const string AdUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

        readonly global::Android.App.Application _application;
        readonly Func<MainActivity> _mainActivityFunc;

        public AppOpenAdProvider(global::Android.App.Application application, Func<MainActivity> mainActivityFunc)
        {
            _application = application;
            _mainActivityFunc = mainActivityFunc;

            // The static flag makes sure the Mobile Ads SDK is set up only once, whichever of this
            // provider or the banner renderer gets there first.
            if (CustomRenderers.AdBanner.AdMobAd._isFirstLoad) //mus be intialised on main thread. Renderers may not have been initialised at this point (bootstrapper too late, app open ad too early)
            {
                CustomRenderers.AdBanner.AdMobAd._isFirstLoad = false; //Started moving this down to boostrapper, but we want the app open ad to ready fast. So makes sense where it is right now.
                global::Android.Gms.Ads.MobileAds.Initialize(application);

                //Do not auto play a video in the background, without being deliberate words like "Play" in the landscape orientation (so user knows what they are getting into)
                MobileAds.SetAppVolume(0.0f); 
                MobileAds.SetAppMuted(true);
            }
        }

        public bool IsAdAvailable
        {
            get
            {
                // A loaded ad counts as usable for 4 hours only; after that LoadAd fetches a new
                // one.
                return AdToDisplay != null
                    && _adToDisplayLoadedAtUtc > DateTime.UtcNow.AddHours(-4);
            }
        }

        public AppOpenAd AdToDisplay
        {
            get => _adToDisplay;
            set
            {
                _adToDisplay = value;
                // Setting the ad also records its load time; clearing it resets the time to
                // MinValue, which the 4-hour check always rejects.
                if (AdToDisplay == null) _adToDisplayLoadedAtUtc = DateTime.MinValue;
                else _adToDisplayLoadedAtUtc = DateTime.UtcNow;
            }
        }
        AppOpenAd _adToDisplay = null;
        DateTime _adToDisplayLoadedAtUtc;


        public bool IsShowingAd { get; set; }
        public bool IsLoadingAd { get; set; }


        public void LoadAd(bool displayAdAfterLoad)
        {
            // A fresh ad is reused, so no second request goes out.
            if (IsAdAvailable)
            {
                if (displayAdAfterLoad) DisplayAd();
                return;
            }

            IsLoadingAd = true;
            AdRequest request = new AdRequest.Builder().Build();
            // The start time is recorded here, so the callback can skip showing the ad if loading
            // took too long.
            var callback = new MyAdLoadCallback(this, displayAdAfterLoad, DateTime.UtcNow);
            
            Device.BeginInvokeOnMainThread(() =>
            {
                // AppOpenAd.Load is called on the main thread.
                AppOpenAd.Load(_application, AdUnitId, request, 1, callback); //1 == AppOpenAd.AppOpenAdOrientationPortrait
            });
        }

        public void DisplayAd()
        {
            // Stops a second Show while an ad is already full screen.
            if (IsShowingAd) return;
            if (!IsAdAvailable)
            {
                // With no usable ad, a load is started that shows the ad when it arrives.
                LoadAd(true);
                return;
            }
            
            //Copy the ad to display as local variable, so that we are 100% sure to track the same ad throughout the execution (incase we load another ad simultaneously)
            var adToDisplay = AdToDisplay;
            var activity = _mainActivityFunc();
            // No activity to show on; the ad is kept for a later call.
            if (activity == null) return;
            
            // The callback is attached before Show, so the show and dismiss events reach this
            // provider.
            adToDisplay.FullScreenContentCallback = new MyFullScreenContentCallback(this);
            Device.BeginInvokeOnMainThread(() =>
            {
                adToDisplay.Show(activity);
            });
        }

        /// <summary>
        /// Adds usage and purchase context to every app-open ad event; a passed dictionary is
        /// changed in place, and any of these keys it already holds makes Add throw.
        /// </summary>
        public void TrackAnalytics(string detail, Dictionary<string,string> properties = null)
        {
            var appSettings = GlobalSettings.AppSettings;
            if (properties == null) properties = new Dictionary<string, string>();
            properties.Add("ActivityCount", appSettings.MarketingAnalytics.ActivitiesRecordedCount.ToString());
            // Whole days since the account was created, written in invariant culture.
            properties.Add("DaysOfUsage", (DateTime.Now - appSettings.UserAccount.CreatedOn).Days.ToString(CultureInfo.InvariantCulture));
            properties.Add("LastPurchaseLevel", appSettings.DeviceInfo.AppPurchaseLevel.ToString());
            properties.Add("EffectivePurchaseLevel", GlobalSettings.AddOnFeatures.EffectivePurchaseLevel.ToString());
            GlobalServices.Analytics.TrackEvent("AppOpenAd", detail, properties);
        }
    }

    /// <summary>
    /// Derives from the hand-bound load callback so OnAdLoaded can be overridden with an AppOpenAd
    /// parameter.
    /// </summary>
    public class MyAdLoadCallback : HackAppOpenAdLoadCallback //extends global::Android.Gms // com.google.android.gms.ads.appopen.AppOpenAd$AppOpenAdLoadCallback
	{
        private AppOpenAdProvider _appOpenAdProvider;
        readonly bool _displayAdAfterLoad;
        readonly DateTime _startedLoadingAtUtc;

        public MyAdLoadCallback(AppOpenAdProvider appOpenAdProvider, bool displayAdAfterLoad, DateTime startedLoadingAtUtc)
        {
            _appOpenAdProvider = appOpenAdProvider;
            _displayAdAfterLoad = displayAdAfterLoad;
            _startedLoadingAtUtc = startedLoadingAtUtc;
        }

        public override void OnAdLoaded(AppOpenAd appOpenAd)
        {
            base.OnAdLoaded(appOpenAd);

            //We might have switched pages in the meanwhile, just because we don't DISPLAY the Ad does not mean we don't need to TrackAnalytics on it
            if (_appOpenAdProvider == null) return;
            _appOpenAdProvider.AdToDisplay = appOpenAd;
            // The ad is shown only if it was asked for and the load took under 3 seconds; a slower
            // ad is kept for a later DisplayAd.
            if (_displayAdAfterLoad && _startedLoadingAtUtc > DateTime.UtcNow.AddSeconds(-3))
            {
                _appOpenAdProvider.DisplayAd();
            }
            // IsLoadingAd is cleared only after DisplayAd, so it stays true while that call runs.
            _appOpenAdProvider.IsLoadingAd = false;
            _appOpenAdProvider = null;
        }

        public override void OnAdFailedToLoad(LoadAdError error)
        {
            base.OnAdFailedToLoad(error);
            if (_appOpenAdProvider == null) return;
            _appOpenAdProvider.IsLoadingAd = false;

            string errorString = string.Empty;
            if(error != null)
            {
                // The error text is only logged, never branched on.
                errorString = $"{error.Message} | Code: {error.Code} | Domain: {error.Domain}"; //doc says: Do not implement logic that is based on these values, these are subject to change, added only for debugging reasons.
                if (error.Cause != null) errorString += $" | Cause: {error.Cause}";
            }

            _appOpenAdProvider.TrackAnalytics("Ad-FailedToLoad", new Dictionary<string, string>() { { "Error", errorString } });
            _appOpenAdProvider = null;
        }
    }



    public class MyFullScreenContentCallback : FullScreenContentCallback //extends global::Android.Gms // com.google.android.gms.ads.FullScreenContentCallback
    {
        AppOpenAdProvider _appOpenAdProvider;

        public MyFullScreenContentCallback(AppOpenAdProvider appOpenAdProvider)
        {
            _appOpenAdProvider = appOpenAdProvider;
        }

        /// <summary>
        /// Showing also stores the display time, which spaces out later app-open ads.
        /// </summary>
        public override void OnAdShowedFullScreenContent()
        {
            //We might have switched pages in the meanwhile, just because we don't DISPLAY the Ad does not mean we don't need to TrackAnalytics on it
            if (_appOpenAdProvider == null)
            {
                base.OnAdShowedFullScreenContent();
                return;
            }
            _appOpenAdProvider.IsShowingAd = true;
            base.OnAdShowedFullScreenContent();

            //We purposely space out AdOpen ads to give the user some ad free time, to reduce any negative word of mouth we are afraid of.
            var appSettings = GlobalSettings.AppSettings;
            appSettings.AppOpenAdSettings.LastDisplayedAtUtc = DateTime.UtcNow;
            appSettings.SaveAppOpenAdSettings();
            
            _appOpenAdProvider.TrackAnalytics("Ad-Displayed");
        }

        public override void OnAdDismissedFullScreenContent()
        {
            base.OnAdDismissedFullScreenContent();
            
            if (_appOpenAdProvider == null) return;
            // Each ad is shown once; clearing it makes the next DisplayAd load a new one.
            _appOpenAdProvider.AdToDisplay = null;
            _appOpenAdProvider.IsShowingAd = false;

            var appSettings = GlobalSettings.AppSettings;
            // The next display is set for tomorrow at the configured hour, local time; for example
            // with hour 10, dismissing on any day allows the next ad from 10:00 the following day.
            appSettings.AppOpenAdSettings.NextDisplayAfter = DateTime.Now.Date.AddDays(1).AddHours(appSettings.AppOpenAdSettings.DisplayAdAfterHourOfDay); //Every day after the user closes the ad. Else user will see the same ad again if they close the app during display of the ad. That may be taken as coercion.
            appSettings.SaveAppOpenAdSettings();

            _appOpenAdProvider.TrackAnalytics("Ad-Dismissed");
            _appOpenAdProvider = null;
        }

        public override void OnAdFailedToShowFullScreenContent(AdError error)
        {
            base.OnAdFailedToShowFullScreenContent(error);

            if (_appOpenAdProvider == null) return;
            // A failed ad is dropped so the next attempt loads a new one rather than retrying this
            // one.
            _appOpenAdProvider.AdToDisplay = null;
            _appOpenAdProvider.IsShowingAd = false;
            string errorString = string.Empty;
            if (error != null)
            {
                errorString = $"{error.Message} | Code: {error.Code} | Domain: {error.Domain}"; //doc says: Do not implement logic that is based on these values, these are subject to change, added only for debugging reasons.
                if (error.Cause != null) errorString += $" | Cause: {error.Cause}";
            }

            _appOpenAdProvider.TrackAnalytics("Ad-FailedToShow", new Dictionary<string, string>() { { "Error", errorString } });
            _appOpenAdProvider = null;
        }
    }
}
