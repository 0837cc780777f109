/*
 * A Grid that becomes visible while the app is busy syncing and hides otherwise. It starts fully
 * transparent. After a short delay it subscribes, on the main thread, to app setting changes and
 * applies the current state. Each change of IsBusySyncing then fades opacity to 1 or 0, or sets it
 * at once when animations are off.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Models.Base;
using FenraVel.Models.Setting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncingIndicator : Grid
    {
        public SyncingIndicator()
        {
            InitializeComponent();

            // The delay runs on a thread-pool thread, so subscribing and the first refresh are
            // posted back to the main thread.
            Task.Run(async () => {
                // Wait until the rendering is finished to start animation
                await Task.Delay(1500);

                Device.BeginInvokeOnMainThread(() => {
                    SubscribeWeakly(this);
                    RefreshIndicator();
                });
            });

            // Hidden from the start, so nothing shows during the roughly 1.5 s before the first
            // refresh.
            Opacity = 0;
        }

        /// <summary>
        /// Listen to App setting changes without keeping the indicator alive
        /// </summary>
        private static void SubscribeWeakly(SyncingIndicator indicator)
        {
            var weakIndicator = new WeakReference<SyncingIndicator>(indicator);
            // Declared null first so the lambda can capture itself and later unsubscribe.
            PropertyChangedEventHandler handler = null;
            handler = (sender, e) => {
                // Only a weak reference is captured, so the static settings object does not keep
                // the indicator alive. After collection, the next change event removes this
                // handler.
                if(weakIndicator.TryGetTarget(out SyncingIndicator target))
                {
                    target.AppSettings_PropertyChanged(sender, e);
                }
                else
                {
                    GlobalSettings.AppSettings.PropertyChanged -= handler;
                }
            };
            GlobalSettings.AppSettings.PropertyChanged += handler;
        }

        /// <summary>
        /// Refresh animation on App setting properties change
        /// </summary>
        private void AppSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other setting leave the indicator as it is.
            if(e.PropertyName != nameof(ApplicationSettings.IsBusySyncing))
            {
                return;
            }

            RefreshIndicator();
        }

        /// <summary>
        /// Update the opacity of the view to animate the appearance depending on the syncing state
        /// </summary>
        private void RefreshIndicator()
        {
            bool animationEnabled = GlobalServices.DeviceInfoService.IsAnimationEnabled();

            if(GlobalSettings.AppSettings.IsBusySyncing)
            {
                // Posting to the main thread keeps view updates on the UI thread, even if the
                // change was raised elsewhere.
                Device.BeginInvokeOnMainThread(async () => {
                    if(animationEnabled)
                    {
                        await this.FadeTo(1, 250);
                    }
                    else
                    {
                        Opacity = 1;
                    }
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () => {
                    if(animationEnabled)
                    {
                        await this.FadeTo(0, 250);
                    }
                    else
                    {
                        Opacity = 0;
                    }
                });
            }
        }
    }
}
