/*
 * Shows a Google Mobile Ads banner for an AdBanner control. The constructor starts the SDK once
 * per process and subscribes to the app's sleep and resume messages. LoadAd waits until no
 * app-open ad is loading or showing, then builds an adaptive-width AdView and sends a request. A
 * CustomAdListener reports the result, and on success SetAdMobAdView hands the native view and its
 * height to the base class before AdLoaded is set. CleanUp detaches the view and listener at once
 * and destroys the view later on the main thread, while Dispose ends the message subscriptions.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Xamarin.Forms;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using DalbeTro.Common.Messages;

namespace DalbeTro.Android.CustomRenderers.AdBanner
{
    public class AdMobAd : AdProviderAndroid
    {
        /// <summary>
        /// Static, so the SDK setup below runs only for the first AdMobAd created in the process;
        /// later instances skip it.
        /// </summary>
        public static bool _isFirstLoad = true;

        private readonly Context _context;
        private CustomAdListener _customAdListener;
        private AdView _adView;

        public AdMobAd(Context context, Common.CustomControls.AdBanner adModel, Action<global::Android.Views.View, double> setViewAction) : base(context, adModel, setViewAction)
        {
            _context = context;
            // Subscribing here means sleep and resume messages reach this instance until Dispose
            // unregisters it.
            RegisterMessages();
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                MobileAds.Initialize(context);
                MobileAds.SetAppVolume(0);
                MobileAds.SetAppMuted(true);
            }
        }

        private void RegisterMessages()
        {
            Messenger.Default.Register<ApplicationSleepingMessage>(this, (m) =>
            {
                PauseResumeAd(true);
            });

            Messenger.Default.Register<ApplicationResumingMessage>(this, (m) =>
            {
                PauseResumeAd(false);
            });
        }

        /// <summary>
        /// Pauses the view on ApplicationSleepingMessage and resumes it on
        /// ApplicationResumingMessage. When there is no current view, as after CleanUp, the message
        /// has no effect.
        /// </summary>
        private void PauseResumeAd(bool isPausing)
        {
            if (_adView != null)
            {
                try
                {
                    if (isPausing)
                    {
                        _adView.Pause();
                    }
                    else
                    {
                        _adView.Resume();
                    }
                }
                catch (Exception)
                {
                    //This can throw an exception if it was removed in CleanUp
                    AdLoaded = false;
                }
            }
        }

        public override async Task LoadAd()
        {
            // Polls every 3 seconds while the app-open ad manager is loading or showing its ad, so
            // the banner request starts only after that ends. The wait has no upper limit.
            while (MainActivity.AppOpenAdManager.IsLoadingAd || MainActivity.AppOpenAdManager.IsShowingAd)
            {
                await Task.Delay(3000);
            }

            if (Context == null) return;
            // Reset here and set back to true only by CustomAdListener.OnAdLoaded, after the view
            // was handed to the base class.
            AdLoaded = false;
            var adSize = GetAdSize();

            AdView adView = new AdView(Context)
            {
                AdSize = adSize
            };

            AdRequest.Builder builder = new AdRequest.Builder();
            _adView = adView;
            _adView.AdUnitId = GetAdUnitId();
            // A new listener is made for each request. It holds a back-reference to this instance,
            // which CleanUp clears.
            _customAdListener = new CustomAdListener(this);
            _adView.AdListener = _customAdListener;
            _adView.LoadAd(builder.Build());
        }

        /// <summary>
        /// Computes the screen width in density-independent pixels for an anchored adaptive banner
        /// in the current orientation. For example, 1080 pixels at density 2.75 give 392 after
        /// truncation. Any failure while reading the display is reported to analytics, and the
        /// standard banner size is returned instead.
        /// </summary>
        private AdSize GetAdSize()
        {
            try
            {
                var windowManager = _context.GetSystemService(global::Android.Content.Context.WindowService).JavaCast<global::Android.Views.IWindowManager>();
                var currentDisplay = windowManager.DefaultDisplay;
                DisplayMetrics outMetrics = new DisplayMetrics();
                currentDisplay.GetMetrics(outMetrics);
                float widthPixels = outMetrics.WidthPixels;
                float density = outMetrics.Density;
                int adWidth = (int)(widthPixels / density);
                return AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(_context, adWidth);
            }
            catch (Exception ex)
            {
                GlobalServices.Analytics.TrackError(ex, "AdMobGetWindowManager", "Error", true);
            }
            return AdSize.Banner;
        }

        private string GetAdUnitId()
        {
            string adId = null;
            // Each listed banner location has its own ad unit; any other location falls back to
            // the default unit.
            switch (AdModel.Location)
            {
                case Common.CustomControls.BannerLocationEnum.Medium_Top:
                    adId = "ca-app-pub-XXXXXXXXXXXXXXXX/MEDIUM_TOP_AD_UNIT_ID";
                    break;
                case Common.CustomControls.BannerLocationEnum.Landscape_Bottom:
                    adId = "ca-app-pub-XXXXXXXXXXXXXXXX/LANDSCAPE_BOTTOM_AD_UNIT_ID";
                    break;
                case Common.CustomControls.BannerLocationEnum.Large:
                    adId = "ca-app-pub-XXXXXXXXXXXXXXXX/LARGE_AD_UNIT_ID";
                    break;
                case Common.CustomControls.BannerLocationEnum.LargeAdaptive_Top:
                    adId = "ca-app-pub-XXXXXXXXXXXXXXXX/LARGE_ADAPTIVE_TOP_AD_UNIT_ID";
                    break;
                case Common.CustomControls.BannerLocationEnum.MediumAdaptive_Top_Square:
                    adId = "ca-app-pub-XXXXXXXXXXXXXXXX/MEDIUM_ADAPTIVE_TOP_SQUARE_AD_UNIT_ID";
                    break;
                default:
                    adId = "ca-app-pub-XXXXXXXXXXXXXXXX/DEFAULT_AD_UNIT_ID";
                    break;
            }
            return adId;
        }

        public override void CleanUp()
        {
            base.CleanUp();

            // When both fields are already null there is nothing to release, so calling this again
            // does nothing.
            if (_adView == null && _customAdListener == null) return;
            // The fields are cleared at once, so a view and listener that a later LoadAd creates
            // are not the ones released.
            var adView = _adView;
            var customAdListener = _customAdListener;
            _adView = null;
            _customAdListener = null;
            
            // Destroying the view is posted to the main thread. The zero-handle check skips a view
            // whose Java peer is already gone, and an exception from Destroy is ignored.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (adView != null && adView.Handle != IntPtr.Zero)
                {
                    try
                    {
                        adView.Destroy();
                    }
                    catch (Exception)
                    {
                        //do nothing, this is a Xamarin bug where it won't dispose from javaobjecthandler correctly
                    }
                }
            
                if (customAdListener != null)
                {
                    // Detaching the listener from this instance makes any late load callback
                    // return without touching it.
                    customAdListener.RemoveReferenceToAdView();
                }
            });
        }

        /// <summary>
        /// Passes the current view to the base class with its ad size height, or 50 when no size is
        /// set, and returns true. It returns false when the view was cleared or its Java peer
        /// released, and in that case the caller leaves AdLoaded false.
        /// </summary>
        internal bool SetAdMobAdView()
        {
            if (_adView != null && _adView.Handle != IntPtr.Zero)
            {
                if (_adView.AdSize == null)
                {
                    SetAdView(_adView, 50);
                }
                else
                {
                    SetAdView(_adView, _adView.AdSize.Height);
                }

                return true;
            }

            return false;
        }

        public override void Dispose()
        {
            Messenger.Default.Unregister(this);
            base.Dispose();
        }
    }

    /// <summary>
    /// Receives the AdView's load callbacks and forwards them to the AdMobAd it was created for,
    /// until it is disposed or detached.
    /// </summary>
    public class CustomAdListener : AdListener
    {
        private AdMobAd _adMobAd;
        private bool _disposed;

        public CustomAdListener(AdMobAd adMobAd)
        {
            _adMobAd = adMobAd;
        }

        public override void OnAdLoaded()
        {
            // Callbacks that arrive after disposal, or after CleanUp detached the owner, are
            // ignored.
            if (_disposed || _adMobAd == null) return;
            if (_adMobAd.SetAdMobAdView())
            {
                //There can be a crash where the AdView is null so only set the adLoaded when the set was successful.
                _adMobAd.AdLoaded = true;
            }
        }

        public override void OnAdFailedToLoad(LoadAdError error)
        {
            if (_disposed || _adMobAd == null) return;
            try
            {
                String message;
                // Codes 0 to 3 get the fixed texts below. Any other code, for example 9, gives
                // "Unknown Error. Cause: ... | Code: 9" with the error's cause filled in.
                switch (error.Code)
                {
                    case 0:
                        message = "Internal Error";
                        break;
                    case 1:
                        message = "Invalid Request";
                        break;
                    case 2:
                        message = "Network Error";
                        break;
                    case 3:
                        message = "No Fill";
                        break;
                    default:
                        message = $"Unknown Error. Cause: {error.Cause} | Code: {error.Code}";
                        break;
                }

                _adMobAd?.NotifyOnError(message, null);
            }
            catch (Exception ex)
            {
                // A failure while building or reporting the message is tracked with the error's
                // string form and not rethrown.
                GlobalServices.Analytics.TrackError(ex, new Dictionary<string, string>() { { "method", nameof(OnAdFailedToLoad) }, { "errorCode", error.ToString() } }, true);
            }
        }

        /// <summary>
        /// Runs only once. On an explicit dispose it also drops the back-reference, so later
        /// callbacks stop at the guard.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;
            _disposed = true;
            if (disposing)
            {
                _adMobAd = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears the owner reference, so this listener no longer reaches the AdMobAd; CleanUp
        /// calls it.
        /// </summary>
        public void RemoveReferenceToAdView()
        {
            _adMobAd = null;
        }
    }
}
