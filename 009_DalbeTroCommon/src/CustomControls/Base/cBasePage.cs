/*
 * Base content page that applies the shared page padding, forwards each appearance to content
 * implementing IOnAppearing, and on Android queues an app-level animate-in on the main thread.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cBasePage : ContentPage
    {
        public static Thickness DefaultPagePadding = Constants.PagePadding;
        public const double DefaultListSpacing = 10.0000;

        public cBasePage()
        {
            Padding = Constants.PagePadding;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (Content as IOnAppearing)?.OnAppearing();
            if (Device.RuntimePlatform == Device.Android)
            {
                // Queued rather than awaited, so OnAppearing returns before the animation runs.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Constants.App.AnimateInToVisibleAsNeeded(false).ConfigureAwait(false);
                });
            }
        }
    }
}
