/*
 * TabbedPage subclass that sets tab colors for each platform from dynamic resources and reports
 * each appearance to the analytics service. On iOS only the selected tab color is themed. On
 * Android the unselected color is themed and the selected color is fixed to white. Each time the
 * page appears on Android, it also queues an animation call on the app object from Constants.
 */
using System;
using FenraVel.Common.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cTabbedPage : Xamarin.Forms.TabbedPage
    {
        public static readonly BindableProperty SubTitleProperty = BindableProperty.Create(nameof(SubTitle), typeof(string), typeof(cTabbedPage), null);
        public string SubTitle
        {
            get { return (string)GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }

        /// <summary>
        /// Name sent to analytics in place of Title when it is not null.
        /// </summary>
        public string CustomPageTitleForAnalytics { get; set; }

        public cTabbedPage()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.SetDynamicResource(TabbedPage.SelectedTabColorProperty, "ColorSecondaryStroke");
            }
            else
            {
                // A dynamic resource, so the color updates when the resource dictionary changes.
                this.SetDynamicResource(TabbedPage.UnselectedTabColorProperty, "ColorNavBarStroke");
                this.SelectedTabColor = Color.White;
            }

            //Let the home indicator auto-hide on iOS
            this.On<iOS>().SetPrefersHomeIndicatorAutoHidden(true);
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Falls back to Title when no custom name is set, so every appearance is tracked under
            // some name.
            GlobalServices.Analytics.TrackPageNavigation(CustomPageTitleForAnalytics ?? this.Title);

            if (Device.RuntimePlatform == Device.Android)
            {
                // Queued on the main thread so the awaited call runs after OnAppearing returns and
                // does not hold up the appearance.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Constants.App.AnimateInToVisibleAsNeeded(false).ConfigureAwait(false);
                });
            }
        }
    }
}
