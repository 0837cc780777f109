/*
 * Loads an Audience Network banner of the Banner32050 size for the ad model's screen location and
 * hands the view to the base provider once it has loaded. LoadAd starts SDK initialization if
 * needed, builds a fresh view and subscribes to its load and error events, so results arrive only
 * through those handlers. CleanUp unsubscribes and destroys the current view on the main thread.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using DalbeTro.Common.CustomControls;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Facebook.Ads;

namespace DalbeTro.Android.CustomRenderers.AdBanner
{
    public class FacebookAd : AdProviderAndroid
    {
        /// <summary>
        /// The banner that the last LoadAd created; CleanUp sets it back to null.
        /// </summary>
        private AdView _adView = null;

        public FacebookAd(Context context, DalbeTro.Common.CustomControls.AdBanner adModel, Action<View, double> setViewAction) : base(context, adModel, setViewAction)
        {
        }

        /// <summary>
        /// Completes at once, before any ad arrives; AdLoaded turns true later, in AdViewAdLoaded.
        /// </summary>
        public override Task LoadAd()
        {
            Initialize();
            AdLoaded = false;
            string audienceNetworkAdUnit = GetAdUnitId();

            _adView = new AdView(Context, audienceNetworkAdUnit, AdSize.Banner32050);
            _adView.AdLoaded += AdViewAdLoaded;
            _adView.Error += _adView_Error;
            _adView.LoadAd();

            return Task.FromResult(true);
        }

        /// <summary>
        /// SDK initialization is started only when the SDK is not yet initialized, and LoadAd does
        /// not wait for it to finish.
        /// </summary>
        private void Initialize()
        {
            if (!AudienceNetworkAds.IsInitialized(Context))
            {
                AudienceNetworkAds.BuildInitSettings(Context).WithInitListener(new AudienceNetworkInitializeHelper()).Initialize();
            }
        }

        /// <summary>
        /// Any location other than Left, Bottom or Right falls back to the Left placement id.
        /// </summary>
        private string GetAdUnitId()
        {
            switch (AdModel.Location)
            {
                case BannerLocationEnum.Left:
                    return "FACEBOOK_PLACEMENT_ID_LEFT";
                case BannerLocationEnum.Bottom:
                    return "FACEBOOK_PLACEMENT_ID_BOTTOM";
                case BannerLocationEnum.Right:
                    return "FACEBOOK_PLACEMENT_ID_RIGHT";
                default:
                    return "FACEBOOK_PLACEMENT_ID_LEFT";
            }
        }

        /// <summary>
        /// The error's message is passed on to the base class, with null as its second argument.
        /// </summary>
        void _adView_Error(object sender, Xamarin.Facebook.Ads.ErrorEventArgs e)
        {
            NotifyOnError(e.P1.ErrorMessage, null);
        }

        void AdViewAdLoaded(object sender, AdLoadedEventArgs e)
        {
            // A load event without an ad is ignored, so AdLoaded stays false.
            if (e.P0 == null) { return; }
            SetAdView(_adView);
            AdLoaded = true;
        }

        public override void CleanUp()
        {
            // The base cleanup runs first and does not depend on whether a view exists.
            base.CleanUp();

            if (_adView == null) { return; }

            _adView.AdLoaded -= AdViewAdLoaded;
            _adView.Error -= _adView_Error;

            // The view is destroyed on the main thread; any exception is swallowed. The field is
            // cleared at once, so a view that a later LoadAd creates is not the one destroyed.
            var adView = _adView;
            _adView = null;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    adView.Destroy();
                    adView.Dispose();
                }
                catch (Exception) { }
            });
        }
    }

    /// <summary>
    /// Receives the SDK initialization result and takes no action on it.
    /// </summary>
    public class AudienceNetworkInitializeHelper : Java.Lang.Object, AudienceNetworkAds.IInitListener
    {
        public void OnInitialized(AudienceNetworkAds.IInitResult result)
        {
        }
    }

    public class RectangleView : View
    {
        public RectangleView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Fills a 320 by 50 area from the top-left corner with transparent paint, so the view
        /// draws nothing visible.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            Paint paint = new Paint
            {
                Color = Color.Transparent
            };

            canvas.DrawRect(0, 0, 320, 50, paint); //x, y, width, height
        }
    }
}
