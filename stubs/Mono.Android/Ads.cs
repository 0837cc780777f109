// Stand-in for Google Mobile Ads (Android.Gms.Ads, .AppOpen) and Facebook Audience Network
// (Xamarin.Facebook.Ads). No ad ever fills: every load ends in a "no fill" error, on the main thread.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static bool IsInitialized { get; private set; }
        public static float AppVolume { get; private set; } = 1f;
        public static bool AppMuted { get; private set; }

        /// <summary>
        /// Sets IsInitialized at once and reports no initialization status, while the real SDK
        /// initializes in the background.
        /// </summary>
        public static void Initialize(Context context) => IsInitialized = true;
        public static void SetAppVolume(float volume) => AppVolume = volume;
        public static void SetAppMuted(bool muted) => AppMuted = muted;
    }

    public class AdRequest : Java.Lang.Object
    {
        public const int ErrorCodeNoFill = 3;

        public class Builder : Java.Lang.Object
        {
            public Builder() { }
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdError : Java.Lang.Object
    {
        public AdError(int code, string message, string domain, AdError cause = null) { Code = code; Message = message; Domain = domain; Cause = cause; }
        public int Code { get; }
        public string Message { get; }
        public string Domain { get; }
        public AdError Cause { get; }
        public override string ToString() => $"{Code}: {Message}";
    }

    public class LoadAdError : AdError
    {
        public LoadAdError(int code, string message, string domain, AdError cause = null) : base(code, message, domain, cause) { }
        internal static LoadAdError NoFill() => new LoadAdError(AdRequest.ErrorCodeNoFill, "No fill.", "com.google.android.gms.ads");
    }

    public class AdSize : Java.Lang.Object
    {
        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public static AdSize Banner => new AdSize(320, 50);

        /// <summary>An anchored adaptive banner: the given width, about a sixth of it high, 50 to 90 dp.</summary>
        public static AdSize GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Context context, int width)
            => new AdSize(width, Math.Max(50, Math.Min(90, width / 6)));
    }

    public abstract class AdListener : Java.Lang.Object
    {
        protected AdListener() { }
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(LoadAdError error) { }
    }

    public abstract class FullScreenContentCallback : Java.Lang.Object
    {
        protected FullScreenContentCallback() { }
        public virtual void OnAdDismissedFullScreenContent() { }
        public virtual void OnAdFailedToShowFullScreenContent(AdError adError) { }
        public virtual void OnAdShowedFullScreenContent() { }
    }

    public class BaseAdView : ViewGroup
    {
        protected BaseAdView(Context context) : base(context) { }

        public AdListener AdListener { get; set; }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public bool IsPaused { get; private set; }

        /// <summary>Requests an ad; none fills, so the listener hears OnAdFailedToLoad.</summary>
        public void LoadAd(AdRequest request)
        {
            var listener = AdListener;
            new Handler(Looper.MainLooper).Post(() => listener?.OnAdFailedToLoad(LoadAdError.NoFill()));
        }

        /// <summary>
        /// Pause and Resume only flip IsPaused here, and nothing else reads that flag.
        /// </summary>
        public void Pause() => IsPaused = true;
        public void Resume() => IsPaused = false;
        /// <summary>
        /// Destroy only drops the listener, so a no-fill failure already posted by LoadAd still
        /// reaches the listener it captured.
        /// </summary>
        public void Destroy() => AdListener = null;
    }

    public class AdView : BaseAdView
    {
        public AdView(Context context) : base(context) { }
    }
}

namespace Android.Gms.Ads.AppOpen
{
    public abstract class AppOpenAd : Java.Lang.Object
    {
        public FullScreenContentCallback FullScreenContentCallback { get; set; }

        /// <summary>Requests an app-open ad; none fills, so the callback hears OnAdFailedToLoad.</summary>
        public static void Load(Context context, string adUnitId, AdRequest request, int orientation, AppOpenAdLoadCallback loadCallback)
            => new Handler(Looper.MainLooper).Post(() => loadCallback.OnAdFailedToLoad(LoadAdError.NoFill()));

        public abstract void Show(Activity activity);

        public abstract class AppOpenAdLoadCallback : Java.Lang.Object
        {
            protected AppOpenAdLoadCallback() { }
            /// <summary>
            /// Only the failure callback exists here; the real load callback also has OnAdLoaded,
            /// which hands over the loaded AppOpenAd.
            /// </summary>
            public virtual void OnAdFailedToLoad(LoadAdError loadAdError) { }
        }
    }
}

namespace Xamarin.Facebook.Ads
{
    public interface IAd : Android.Runtime.IJavaObject
    {
        string PlacementId { get; }
    }

    public class AdError : Java.Lang.Object
    {
        public const int NoFillErrorCode = 1001;
        public AdError(int errorCode, string errorMessage) { ErrorCode = errorCode; ErrorMessage = errorMessage; }
        public int ErrorCode { get; }
        public string ErrorMessage { get; }
    }

    public class AdSize : Java.Lang.Object
    {
        AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public static AdSize Banner32050 => new AdSize(320, 50);
    }

    public class AdLoadedEventArgs : EventArgs
    {
        public AdLoadedEventArgs(IAd p0) { P0 = p0; }
        public IAd P0 { get; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(IAd p0, AdError p1) { P0 = p0; P1 = p1; }
        public IAd P0 { get; }
        public AdError P1 { get; }
    }

    public class AdView : ViewGroup, IAd
    {
        public AdView(Context context, string placementId, AdSize adSize) : base(context) { PlacementId = placementId; AdSize = adSize; }

        public string PlacementId { get; }
        public AdSize AdSize { get; }
        public event EventHandler<AdLoadedEventArgs> AdLoaded;
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>Requests an ad; none fills, so Error is raised with "No fill".</summary>
        public void LoadAd() => new Handler(Looper.MainLooper).Post(() => Error?.Invoke(this, new ErrorEventArgs(this, new AdError(AdError.NoFillErrorCode, "No fill"))));

        public void Destroy()
        {
            AdLoaded = null;
            Error = null;
        }
    }

    public class AudienceNetworkAds : Java.Lang.Object
    {
        static bool _initialized;

        public static bool IsInitialized(Context context) => _initialized;

        public static IInitSettingsBuilder BuildInitSettings(Context context) => new InitSettingsBuilder();

        public interface IInitListener : Android.Runtime.IJavaObject
        {
            void OnInitialized(IInitResult result);
        }

        public interface IInitResult : Android.Runtime.IJavaObject
        {
            bool IsSuccess { get; }
            string Message { get; }
        }

        public interface IInitSettingsBuilder : Android.Runtime.IJavaObject
        {
            IInitSettingsBuilder WithInitListener(IInitListener listener);
            void Initialize();
        }

        sealed class InitSettingsBuilder : Java.Lang.Object, IInitSettingsBuilder
        {
            IInitListener _listener;

            public IInitSettingsBuilder WithInitListener(IInitListener listener) { _listener = listener; return this; }

            public void Initialize()
            {
                _initialized = true;
                var listener = _listener;
                new Handler(Looper.MainLooper).Post(() => listener?.OnInitialized(new InitResult()));
            }
        }

        sealed class InitResult : Java.Lang.Object, IInitResult
        {
            /// <summary>
            /// Initialization always succeeds here with the message Initialized, while the real
            /// Audience Network initialization can report failure.
            /// </summary>
            public bool IsSuccess => true;
            public string Message => "Initialized";
        }
    }
}
