using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.Common.Services;

using Device = Xamarin.Forms.Device;

namespace DalbeTro.Common.AdProviderEngine
{
    /// <summary>
    /// Rotates banner ads across the providers in list order. It keeps one current provider and
    /// moves on to the next one in the list when an ad fails to load.
    /// </summary>
    public class AdProviderEngine : IDisposable
    {
        private List<IAdProvider>? _adProviders;

        private IAdProvider? _currentProvider;
        private readonly IDeviceInfoService _deviceInfoService;

        private readonly TimeSpan _adCheckUpInterval = new TimeSpan(0, 0, 60); // one-minute
        private readonly TimeSpan _adLoadWaitTime = new TimeSpan(0, 0, 15); // 15 seconds;
        private bool _isDisposed;

        public AdProviderEngine(List<IAdProvider> adProviders, IDeviceInfoService deviceInfoService)
        {
            _adProviders = adProviders;
            _deviceInfoService = deviceInfoService;
        }

        /// <summary>
        /// async void, so nothing awaits it. It loops until Dispose, and on each pass it only tries
        /// providers when the network is up and no loaded ad is showing. Errors from a pass are
        /// sent to analytics and the loop carries on.
        /// </summary>
        public async void Run()
        {
            while (!_isDisposed)
            {
                // only load / reload an ad if a network is available
                if (_deviceInfoService.IsNetworkAvailable)
                {
                    if (_currentProvider == null || !_currentProvider.AdLoaded)
                    {
                        try
                        {
                            await LoadNextAdProvider().ConfigureAwait(false);
                        }
                        catch (Exception exc)
                        {
                            GlobalServices.Analytics.TrackError(exc, "IsDisposed", _isDisposed.ToString(), true);
                            // squelch any errors for now
                        }
                    }
                }
                // _isDisposed is only checked after this delay, so Dispose stops the loop within
                // one interval rather than at once.
                await Task.Run(() => Task.Delay(_adCheckUpInterval)).ConfigureAwait(false);
            }
        }

        private async Task LoadNextAdProvider()
        {
            int providerCount = _adProviders.Count;
            // Starts after the current provider and wraps to 0. Example: with 3 providers and the
            // current one at index 2, the next index would be 3, which is not below 3, so the
            // search starts at 0.
            int index = GetNextAdProvider(); // at the beginning of the list if an item wasn't pulled from memory
            while (providerCount > index)
            {
                if (_adProviders == null)
                {
                    return;
                }

                var provider = _adProviders[index];
                var tokenSource = new CancellationTokenSource();

                // no exceptions are thrown when LoadAd fails so arm the provider's OnError hook
                // if it doesn't return, it constitues a failure for this provider
                try
                {
                    // Any error reported during the load cancels the token, so the wait below ends
                    // early.
                    provider.SetOnErrorAction((p, message, ex) => tokenSource.Cancel());

                    // load the add in the main thread, but don't hold up loading if
                    // further out calls to LoadAd take too long
                    await LoadAd(provider).ConfigureAwait(false);

                    // disarm the OnError so that the engine doesn't do something unintended 
                    // with Ads we already decided to move on from
                    provider.SetOnErrorAction(null);
                }
                catch (Exception)
                {
                    tokenSource.Cancel();
                }

                // some external SDKs, for example Facebook, return immediately after
                // the call to LoadAd and so we need to hang around a bit while
                // the ad loads. At the same time, we don't want to wait forever
                // if their callbacks fail. We use a cancellation token from above
                // so that any error fires regardless of how much time is left from the delay
                // of the task that is supposed to be checking on the ad 
                if (!tokenSource.IsCancellationRequested && provider.WaitForAdToLoad)
                {
                    // If an error cancels this wait, the await throws. That ends this pass, Run
                    // logs the exception, and the next provider is tried after the check-up
                    // interval.
                    await Task.Run(() => Task.Delay(_adLoadWaitTime, tokenSource.Token), tokenSource.Token).ConfigureAwait(false);
                }

                // AdLoaded is read after the optional wait. Any provider without a loaded ad by
                // then is cleaned up and skipped.
                if (provider.AdLoaded)
                {
                    // arm the provider's OnError to a function that can either insert a new provider
                    // into the rotation or that can dismiss ads and insert them back into the rotation
                    provider.SetOnErrorAction(OnAdError);

                    _currentProvider = provider;
                    return;
                }
                else
                {
                    // dismiss the ad and load another 
                    provider.CleanUp();
                    _currentProvider = null;
                    // index only grows, so one pass tries providers from the start index to the
                    // end of the list and never wraps back to earlier ones.
                    index++;
                }
            }
        }

        /// <summary>
        /// Calls LoadAd on the main thread. The returned task completes when LoadAd finishes or
        /// throws, so a failing provider never blocks the caller.
        /// </summary>
        private static Task LoadAd(IAdProvider provider)
        {
            var tcs = new TaskCompletionSource<object?>();

            Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await provider.LoadAd().ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                    }
                    // Reached on both success and failure, because the exception above is
                    // swallowed first.
                    tcs.SetResult(null);
                });
            });

            return tcs.Task;
        }

        /// <summary>
        /// Returns the index after the current provider. It returns 0 when there is no current
        /// provider or the current one is last.
        /// </summary>
        private int GetNextAdProvider()
        {
            int index = 0;
            if (_currentProvider == null)
            {
                return index;
            }

            var count = _adProviders.Count;
            var newIndex = _adProviders.IndexOf(_currentProvider) + 1;

            if (newIndex < count)
            {
                index = newIndex;
            }

            return index;
        }

        /// <summary>
        /// Armed only after an ad has loaded. It only cleans up the provider; a replacement is
        /// picked at a later check if AdLoaded has become false.
        /// </summary>
        private void OnAdError(IAdProvider provider, string errorMessage, Exception exception)
        {
            provider.CleanUp();
        }

        /// <summary>
        /// Disposes every provider, then marks the engine so that Run's loop exits at its next
        /// check.
        /// </summary>
        public void Dispose()
        {
            foreach (var adProvider in _adProviders)
            {
                adProvider.Dispose();
            }

            _adProviders = null;
            _isDisposed = true;
        }
    }
}
