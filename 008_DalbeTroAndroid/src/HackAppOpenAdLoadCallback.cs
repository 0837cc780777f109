/*
 * Subclasses the app open ad load callback and exposes onAdLoaded through a Register attribute, so
 * calls from Java reach a C# virtual method. GetOnAdLoadedHandler creates the JNI delegate once
 * and caches it. n_onAdLoaded wraps the native handles as managed objects and forwards them to
 * OnAdLoaded, which subclasses override.
 */
using System;
using Android.Gms.Ads.AppOpen;
using Android.Runtime;
using FenraVel.Common.Services;

namespace DalbeTro.Android
{
    public abstract class HackAppOpenAdLoadCallback : global::Android.Gms.Ads.AppOpen.AppOpenAd.AppOpenAdLoadCallback
    {
        static Delegate cb_onAdLoaded;

        [Register("onAdLoaded", "(Lcom/google/android/gms/ads/appopen/AppOpenAd;)V", "GetOnAdLoadedHandler")]
        public virtual void OnAdLoaded(AppOpenAd appOpenAd)
        {
        }
        private static Delegate GetOnAdLoadedHandler()
        {
            if (cb_onAdLoaded == null)
                cb_onAdLoaded = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_onAdLoaded);
            return cb_onAdLoaded;
        }
        static void n_onAdLoaded(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            // If no managed instance comes back for the native handle, the ad is not passed on and
            // an error is tracked instead.
            var __this = global::Java.Lang.Object.GetObject<HackAppOpenAdLoadCallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = global::Java.Lang.Object.GetObject<AppOpenAd>(native_p0, JniHandleOwnership.DoNotTransfer);

            if (__this != null) __this.OnAdLoaded(p0);
            else
            {
                var exc = new ApplicationException("Error in HackAppOpenAdLoadCallback.n_onAdLoaded. Error: thisObject was null");
                GlobalServices.Analytics.TrackError(exc, "method", "n_onAdLoaded", true);
            }
            

        }

        protected HackAppOpenAdLoadCallback()
        {
        }
    }
}
