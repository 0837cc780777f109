/*
 * Base class for Android ad providers used by the shared ad engine. Subclasses implement LoadAd,
 * then call SetAdView with their native view, or NotifyOnError if loading fails. The context, ad
 * model and view callback come from the constructor and are dropped by Dispose. Dispose first runs
 * CleanUp, which drops the error handler.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using DalbeTro.Common.AdProviderEngine;
using DalbeTro.Common.CustomControls;

namespace DalbeTro.Android.CustomRenderers.AdBanner
{
    public abstract class AdProviderAndroid : IAdProvider, IDisposable
    {
        protected Context Context;
        protected DalbeTro.Common.CustomControls.AdBanner AdModel;
        private Action<View, double> _setViewAction;
        /// <summary>
        /// Held until CleanUp, so the error handler stays reachable while it is set.
        /// </summary>
        private WeakReference<Action<IAdProvider, string, Exception>> _onErrorAction;
        /// <summary>
        /// Strong copy of the handler; without it the delegate could be collected and NotifyOnError
        /// would find no target.
        /// </summary>
        private Action<IAdProvider, string, Exception> _onErrorActionHandler;
        private bool _adViewSet;


        public abstract Task LoadAd();

        /// <summary>
        /// Has no setter, so it is always true.
        /// </summary>
        public bool WaitForAdToLoad { get; } = true;

        protected AdProviderAndroid(Context context, DalbeTro.Common.CustomControls.AdBanner adModel, Action<View, double> setViewAction)
        {
            Context = context;
            AdModel = adModel;
            _setViewAction = setViewAction;
        }

        public bool AdLoaded { get; set; }
        
        /// <summary>
        /// Only the first call is forwarded. Later calls are ignored, as is any call after Dispose
        /// clears the callback.
        /// </summary>
        public void SetAdView(View adView, double heightRequest = 50)
        {
            if (_adViewSet == false && _setViewAction != null)
            {
                _setViewAction(adView, heightRequest);
                _adViewSet = true;
            }
        }

        public void SetOnErrorAction(Action<IAdProvider, string, Exception> onErrorAction)
        {
            _onErrorActionHandler = onErrorAction;
            _onErrorAction = new WeakReference<Action<IAdProvider, string, Exception>>(onErrorAction);
        }

        public void NotifyOnError(string message, Exception exception)
        {
            // AdLoaded is cleared even when no handler is set.
            AdLoaded = false;
            if (_onErrorAction == null)
                return;
            if (_onErrorAction.TryGetTarget(out var action))
                action(this, message, exception);
        }

        public virtual void CleanUp()
        {
            _onErrorAction = null;
            _onErrorActionHandler = null;
        }

        public virtual void Dispose()
        {
            CleanUp();
            Context = null;
            AdModel = null;
            _setViewAction = null;
        }
    }
}
