/*
 * Renders the shared AdBanner control on Android. A gray placeholder native view is shown while an
 * AdProviderEngine, built from the provider list and the device info service resolved from the
 * container, is started with Run. A provider hands back its ad view through the SetAdView
 * callback, which swaps it in as the native control on the UI thread and adjusts the element
 * height. The engine is disposed when the element detaches or the renderer is disposed.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.Common.Services;
using FenraVel.ViewModels;
using DalbeTro.Common.AdProviderEngine;
using View = Android.Views.View;

namespace DalbeTro.Android.CustomRenderers.AdBanner
{
    public class AdBannerRenderer : ViewRenderer
    {
        private AdProviderEngine _adProviderEngine;

        public AdBannerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            // A null new element means the control was detached, so only the engine is disposed
            // and no view is built.
            if (e.NewElement == null)
            {
                _adProviderEngine?.Dispose();
                return;
            }

            SetNativeControl(new View(Context));
            Control.SetBackgroundColor(Color.Gray);
            // The cast throws if the element is not the shared AdBanner control.
            var model = (DalbeTro.Common.CustomControls.AdBanner) e.NewElement;
            var deviceInfo = ViewModelLocator.ContainerLocator.Container.Resolve<IDeviceInfoService>();
            var providers = CreateAdProvidersList(model);
            _adProviderEngine = new AdProviderEngine(providers, deviceInfo);
            _adProviderEngine.Run();
        }

        private List<IAdProvider> CreateAdProvidersList(DalbeTro.Common.CustomControls.AdBanner model)
        {
            var providers = new List<IAdProvider>();
            // SetAdView is passed as the callback through which the AdMob provider delivers its
            // native view.
            providers.Add(new AdMobAd(Context, model, SetAdView));
            return providers;
        }

        private void SetAdView(View adView, double heightRequest = 50)
        {
            // The work is queued on the UI thread, so providers may invoke this callback from any
            // thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // The element may have detached before the queued work runs.
                    if (Element == null)
                        return;
                    ((Xamarin.Forms.ContentView)Element).Content = null;
                    // Height changes only when it differs by more than 1, and a non-positive
                    // request becomes 50. With a current height of 50, a request of 90 sets 90, a
                    // request of 0 sets 50, and a request of 50.5 leaves 50.
                    if (Math.Abs(heightRequest - Element.HeightRequest) > 1)
                    {
                        if (heightRequest > 0)
                            Element.HeightRequest = heightRequest;
                        else
                            Element.HeightRequest = 50;
                    }

                    SetNativeControl(adView);
                    Control.SetBackgroundColor(Color.Gray);
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackError(ex, new Dictionary<string, string> { { "method", "SetAdView" } }, true);
                }
            });
        }

        private void SetXamarinAdView(Xamarin.Forms.View adView)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    ((Xamarin.Forms.ContentView)Element).Content = adView;
                }
                catch (Exception)
                {
                    System.Diagnostics.Debugger.Break();
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (_adProviderEngine != null)
            {
                try
                {
                    _adProviderEngine.Dispose();
                    _adProviderEngine = null;
                }
                catch (Exception)
                {
                }
            }
            try
            {
                base.Dispose(disposing);
            }
            catch (Exception)
            {
            }
        }
    }
}
