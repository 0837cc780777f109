/*
 * Plays a Vimeo video in a modal page: it asks Vimeo's oEmbed endpoint for embed HTML sized to the
 * navigation page and loads that HTML into a web view. The constructor queues the load on the main
 * thread. Any failure is sent to analytics, shown to the user, and then the page closes itself.
 * Appearing and disappearing set a global flag and send analytics events, and appearing also hides
 * the status bar. The close command and the error path share one guarded close routine.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using FenraVel.Common.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.AppStore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductOverviewVideoPage : ContentPage
    {
        private readonly UpgradeOfferViewModel _vm;
        private bool _isClosingPage = false;

        public ProductOverviewVideoPage(UpgradeOfferViewModel vm)
        {
            _vm = vm;
            InitializeComponent();

            // On iOS the close button gets accent colours; on every other platform it is hidden.
            if (Device.RuntimePlatform == Device.iOS)
            {
                CloseButton.SetAccentColors();
            }
            else
            {
                CloseButton.IsVisible = false;
            }

            // Queuing the load lets the constructor return before the network call, and this
            // handler catches exceptions thrown by LoadVideo.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await LoadVideo();
                }
                catch (Exception ex)
                {
                    _vm.TrackAnalytics("WatchVideoFailed", new Dictionary<string, string> {{"Error", ex.Message}});

                    GlobalServices.Analytics.TrackError(ex, "method", nameof(LoadVideo), true);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await ErrorNotificationService.DisplayErrorMessageWithPromptAsync("Uh-Oh",
                            "Unable to load video. Please check your internet connection and try again." +
                            Environment.NewLine +
                            $"Reason: {ex.Message}", $"{ex.Message}");

                        await ClosePage();
                    });
                }
            });
        }

        private async Task LoadVideo()
        {
            var videoKey = "https://vimeo.com/dalbetro/healthproductoverview";

            // The page size is floored so the query carries whole numbers; for example, 411.4 by
            // 820.7 is sent as width 411 and height 820.
            var theHeight = Math.Floor(App.NavigationPage.Height);
            var theWidth = Math.Floor(App.NavigationPage.Width);

            var client = new HttpClient();

            var restUrl = new Uri($"https://vimeo.com/api/oembed.json?url={videoKey}&width={theWidth}&height={theHeight}");

            HttpResponseMessage response = await client.GetAsync(restUrl);

            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();

                JToken values = JsonConvert.DeserializeObject<JToken>(content);

                // The oEmbed JSON's "html" field holds the embed markup, which is wrapped in a
                // minimal document before it goes to the web view.
                var html = values["html"];

                var vimeoSource = new HtmlWebViewSource();
                vimeoSource.Html = $@"<html><body>{html}</body></html>";

                theWebView.Source = vimeoSource;
            }
            else
            {
                // Throwing here sends a non-success status to the constructor's handler, which
                // reports it and closes the page.
                throw new ApplicationException($"Unable to load video. Status Code:{response.StatusCode}");
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public Command ClosePageCommand => new Command(async () => { await ClosePage(); });

        protected override void OnAppearing()
        {
            base.OnAppearing();

            GlobalSettings.IsUpgradePageDisplayed = true;

            GlobalServices.DeviceInfoService.UpdateStatusBarVisibility(false);

            _vm.TrackAnalytics("OpeningVideo", null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            GlobalSettings.IsUpgradePageDisplayed = false;

            _vm.TrackAnalytics("ClosingVideo", null);
        }

        private async Task ClosePage()
        {
            // This returns when no modal page is open or a close has already started, so the modal
            // is popped at most once, because the flag is never cleared.
            if (Navigation.ModalStack.Count == 0 || _isClosingPage)
            {
                return;
            }

            _isClosingPage = true;

            await Navigation.PopModalAsync();
        }
    }
}
