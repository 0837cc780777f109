/*
 * Shows a modal Xamarin.Forms page that offers the Pro add-on for purchase or as a trial. It picks
 * a first-time prompt or a trial-expired prompt from the number of trials the view model reports.
 * The constructor loads add-on products when they are not ready and closes the page if none come
 * back. Bound commands then start a trial, buy Pro, defer or decline. Exits go through PopPage,
 * which closes the modal once. Several paths save marketing-analytics fields and send
 * MarketingAnalyticsChangedMessage. Each analytics event carries the flow chosen in
 * ShowProperState.
 */
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Resx.Settings;
using DalbeTro.Common.CustomControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseAnUpgradePage
    {
        /// <summary>
        /// Shared view model from App.Locator, supplying products, trials, purchase calls and
        /// IsLaunchedFromTile.
        /// </summary>
        private readonly PurchaseAddOnsViewModel _vm;

        private bool _hasHadTrial;

        /// <summary>
        /// Chosen once in ShowProperState. It is sent as the "Flow" property of every event and
        /// selects the branch in MaybeLaterFromTrialExpiredAndAllOptions.
        /// </summary>
        private FlowForAnalyticsEnum _analyticsFlow;

        /// <summary>
        /// Lets PopPage close the modal at most once, even when a load failure, a purchase and a
        /// button each try to close it.
        /// </summary>
        private bool _pagePopped;

        public PurchaseAnUpgradePage()
        {
            GlobalServices.Analytics.TrackPageNavigation("PurchaseAnUpgradePage");
            InitializeComponent();

            _vm = App.Locator.PurchaseAddOnsViewModel;

            // The refresh is dispatched and not awaited, so ShowProperState below runs at once
            // with the trial data already present.
            if (!_vm.AreAddOnProductsLoadedAndReadyForUse())
                Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _vm.RefreshAddOns(true);

                        // An empty product list after the refresh leaves nothing to sell, so the
                        // error is logged and the page closes itself.
                        if (_vm.AddOnProducts.Count == 0)
                        {
                            GlobalServices.Analytics.TrackError(
                                exception: new KeyNotFoundException("No AddOn Products returned. Unable to display page."),
                                key: "Method",
                                value: "PurchaseAnUpgradePage.CTOR");
                            await PopPage();
                        }
                    });
                });

            ShowProperState();
        }

        #region Commands

        public Command ViewAllUpgradesCommand
        {
            get
            {
                return new Command(async () =>
                {
                    TrackAnalytics("NavigatingToViewAllUpgrades");

                    // Resets the view model's selection before the options page opens.
                    _vm.DefaultSelectedItem();
                    PurchaseOptionsPage page = new PurchaseOptionsPage();
                    await Navigation.PushModalAsync(page);
                });
            }
        }

        /// <summary>
        /// With animations on, the grid fades in over 500 ms and the image joins 250 ms later. The
        /// image then grows from 0.8 to 1.1 over 2500 ms, about 3 s in all. Without animations the
        /// grid just stays up for 2500 ms. The caller pops only after this returns.
        /// </summary>
        private async Task AnimateTo_ThankYou()
        {
            if (GlobalServices.DeviceInfoService.IsAnimationEnabled())
            {
                ThankYouGrid.Opacity = 0;
                ThankYouGrid.IsVisible = true;
                // Snaps the image to 0.8 within 10 ms so the later scale to 1.1 starts from a
                // smaller size.
                await ThankYouImageForPurchase.ScaleTo(.8, 10);

                // Image starts fading in after Grid has begun fading in
                await Task.WhenAll(
                    ThankYouGrid.FadeTo(1, 500),
                    Task.Delay(250).ContinueWith(t => ThankYouImageForPurchase.FadeTo(1, 500))
                );

                // Image also starts to scale after a delay
                await ThankYouImageForPurchase.ScaleTo(1.1, 2500);
            }
            else
            {
                ThankYouGrid.IsVisible = true;
                await Task.Delay(2500);
            }
        }

        /// <summary>
        /// Example: zero trials shows InitialPrompt. One trial shows TrialExpiredPrompt with
        /// FirstExpiredPrompt. Two or more show TrialExpiredPrompt with SecondExpiredPrompt.
        /// </summary>
        private void ShowProperState()
        {
            // Hides all three sections first, so only the chosen prompt ends up visible.
            SetAllStatesInvisible();

            var trials = _vm.GetProTrials();
            bool hasHadTrial = trials.Any();
            _hasHadTrial = hasHadTrial;

            if (_hasHadTrial)
            {
                TrialExpiredPrompt.IsVisible = true;
                _analyticsFlow = trials.Count == 1
                    ? FlowForAnalyticsEnum.FirstExpiredPrompt
                    : FlowForAnalyticsEnum.SecondExpiredPrompt;
            }
            else
            {
                InitialPrompt.IsVisible = true;
                _analyticsFlow = FlowForAnalyticsEnum.InitialPrompt;
            }
        }

        private void SetAllStatesInvisible()
        {
            this.InitialPrompt.IsVisible = false;
            this.TrialExpiredPrompt.IsVisible = false;
            this.ThankYouGrid.IsVisible = false;
        }

        public Command StartProTrialCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await StartProTrial();
                });
            }
        }

        /// <summary>
        /// On success it clears both trial-expired tile timestamps, saves, notifies listeners and
        /// closes the page. If the view model returns false, the page stays open and only the
        /// analytics event is recorded.
        /// </summary>
        private async Task StartProTrial()
        {
            TrackAnalytics("StartProTrial");

            if (await _vm.StartProTrial())
            {
                var appSettings = GlobalSettings.AppSettings;
                var analytics = appSettings.MarketingAnalytics;
                analytics.LastDisplayedTrialExpiredFromTile = null;
                analytics.LastClosedTrialExpiredTile = null;
                await appSettings.SaveMarketingAnalytics();
                Messenger.Default.Send(new MarketingAnalyticsChangedMessage());
                await PopPage();
            }
        }

        public Command PurchaseProCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await PurchasePro();
                });
            }
        }

        /// <summary>
        /// A null purchase result counts as a failure and leaves the page open. A pending
        /// transaction still counts as a purchase and gets the thank-you animation.
        /// </summary>
        private async Task PurchasePro()
        {

            AddOnProduct product = _vm.AddOnProductPro;
            if (product == null)
            {
                GlobalServices.Analytics.TrackError(exception: new KeyNotFoundException("_vm.AddOnProductPro was null"), key: "method", value: "PurchasePro");
                return;
            }

            var purchaseResult = await _vm.PurchaseAddOn(product);

            if (purchaseResult != null)
            {
                TrackAnalytics(purchaseResult.IsTransactionPending ? "PurchasePro-Pending" : "PurchasePro");
                await AnimateTo_ThankYou();
                await PopPage();

                // Sent only after the modal has closed, so listeners refresh add-on status once
                // the page is gone.
                Messenger.Default.Send(new RefreshAddOnStatusMessage(false));
            }
            else
            {
                TrackAnalytics("PurchaseProFailed");
            }
        }

        public Command FirstPromptMaybeLaterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await FirstPromptMaybeLater();
                });
            }
        }

        /// <summary>
        /// Reveals the trial section hidden behind "maybe later" and scrolls the "no thanks" label
        /// into view. On Android the scroll animation follows the device setting. Elsewhere it
        /// waits 50 ms and always animates.
        /// </summary>
        private async Task FirstPromptMaybeLater()
        {
            FirstPromptMaybeLaterLabel.IsVisible = false;
            FirstPromptTrialSection.IsVisible = true;

            if (Device.RuntimePlatform == Device.Android)
            {
                var animationsEnabled = GlobalServices.DeviceInfoService.IsAnimationEnabled();
                await RootScrollView.ScrollToAsync(FirstPromptNoThanksLabel, ScrollToPosition.End, animationsEnabled);
            }
            else
            {
                await Task.Delay(50);
                await RootScrollView.ScrollToAsync(FirstPromptNoThanksLabel, ScrollToPosition.End, true);
            }

            TrackAnalytics("MaybeLater-FirstPrompt");
        }

        public Command FirstPromptNoThanksCommand
        {
            get
            {
                return new Command(() =>
                {
                    FirstPromptNoThanks();
                });
            }
        }

        /// <summary>
        /// Closes the page first. It then records the time and the current ActivitiesRecordedCount
        /// as the last display of the upgrade tile, saves, and notifies listeners.
        /// </summary>
        private async Task FirstPromptNoThanks()
        {
            TrackAnalytics("NoThanks");
            await PopPage();

            var appSettings = GlobalSettings.AppSettings;
            var analytics = appSettings.MarketingAnalytics;
            analytics.LastDisplayedUpgradeToProFromTile = DateTime.Now;
            analytics.LastDisplayUpgradeToProFromTileActivityCount = analytics.ActivitiesRecordedCount;
            await appSettings.SaveMarketingAnalytics();
            Messenger.Default.Send(new MarketingAnalyticsChangedMessage());
        }

        public Command MaybeLaterFromTrialExpiredAndAllOptionsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await MaybeLaterFromTrialExpiredAndAllOptions();
                });
            }
        }

        /// <summary>
        /// The tile-launched path shows the renewal prompt for the first expiry. For the second
        /// expiry it only logs. The constant 3 only fills the message text. The extension itself is
        /// whatever _vm.StartProTrial grants. Pages not launched from the tile just log a
        /// "MaybeLater-" event tagged with the flow. Every path then closes the page.
        /// </summary>
        private async Task MaybeLaterFromTrialExpiredAndAllOptions()
        {
            if (_vm.IsLaunchedFromTile)
            {
                bool trialExtended = false;
                const int EXTEND_TRIAL_BY_X_DAYS = 3;

                // FirstPrompt the first time someone closes the expired trial we give someone who downloaded app to try an extra couple days via button
                // Second Prompt, the second time someone sees trial expired there is no button, just a closing phrase with Upgrade Button
                if (_analyticsFlow == FlowForAnalyticsEnum.FirstExpiredPrompt)
                {
                    var answer = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                        caption: Locale_UpgradeToPro.ProTrialExpired_RenewalPrompt_Caption,
                        message: string.Format(Locale_UpgradeToPro.ProTrialExpired_RenewalPrompt_Message, EXTEND_TRIAL_BY_X_DAYS),
                        buttons: new[] { Locale_UpgradeToPro.ProTrialExpired_ExtendTrial_ButtonLabel, Locale_UpgradeToPro.ProTrialExpired_NoThanks_ButtonLabel });

                    // The returned text is compared with the localized button label, so the two
                    // button labels must differ for this branch to work.
                    if (answer == Locale_UpgradeToPro.ProTrialExpired_ExtendTrial_ButtonLabel)
                    {
                        TrackAnalytics("ExtendProTrialSuccesful");
                        await _vm.StartProTrial();
                        trialExtended = true;
                    }
                    else
                    {
                        TrackAnalytics("ExtendedProTrialDeclined");
                    }
                }
                else if (_analyticsFlow == FlowForAnalyticsEnum.SecondExpiredPrompt)
                {
                    TrackAnalytics("MaybeLater-ProTrialExpiredTwice");
                }

                var appSettings = GlobalSettings.AppSettings;
                var analytics = appSettings.MarketingAnalytics;

                // If declined, on the second expiry, or on any other flow, it stamps the time and
                // activity count of this expired-tile display. If the trial was extended, it
                // clears both timestamps and requests an add-on status refresh instead.
                if (!trialExtended)
                {
                    analytics.LastDisplayedTrialExpiredFromTile = DateTime.Now;
                    analytics.LastDisplayedTrialExpiredFromTileActivityCount = analytics.ActivitiesRecordedCount;
                }
                else
                {
                    Messenger.Default.Send(new RefreshAddOnStatusMessage(false));
                    analytics.LastDisplayedTrialExpiredFromTile = null;
                    analytics.LastClosedTrialExpiredTile = null;
                }

                await appSettings.SaveMarketingAnalytics();
                Messenger.Default.Send(new MarketingAnalyticsChangedMessage());
            }
            else
            {
                // Example: a dismissal from the first-time prompt logs "MaybeLater-InitialPrompt",
                // and no settings are saved.
                TrackAnalytics($"MaybeLater-{_analyticsFlow.ToString()}");
            }

            await PopPage();
        }

        #endregion Commands

        /// <summary>
        /// Every event has the name "InAppPurchase", with the action as detail. DaysOfUsage uses
        /// TimeSpan.Days, which truncates. Example: an account created 10.8 days ago reports "10".
        /// </summary>
        private void TrackAnalytics(string action)
        {
            var settings = GlobalSettings.AppSettings;

            GlobalServices.Analytics.TrackEvent(eventName: "InAppPurchase",
                detail: action,
                properties: new Dictionary<string, string>
                {
                    {"Flow", _analyticsFlow.ToString()},
                    {"ActivityCount", settings.MarketingAnalytics.ActivitiesRecordedCount.ToString()},
                    {"DaysOfUsage", (DateTime.Now - settings.UserAccount.CreatedOn).Days.ToString(System.Globalization.CultureInfo.InvariantCulture)}
                });
        }

        /// <summary>
        /// The flag is set before the await, so a second call during the pop returns at once. A
        /// PopModalAsync exception is logged instead of thrown, and the flag stays set.
        /// </summary>
        private async Task PopPage()
        {
            if (_pagePopped)
                return;

            _pagePopped = true;

            try
            {
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                GlobalServices.Analytics.TrackError(ex, "PurchaseAnUpgradePage", "PopPage");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Don't allow them to leave
            if (_vm.IsLaunchedFromTile)
                return true;

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Marks the upgrade page as displayed in a global flag and hides the status bar while the
        /// page is visible. OnDisappearing reverses both.
        /// </summary>
        protected override void OnAppearing()
        {
            GlobalSettings.IsUpgradePageDisplayed = true;
            GlobalServices.DeviceInfoService.UpdateStatusBarVisibility(false);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            GlobalServices.DeviceInfoService.UpdateStatusBarVisibility(true);
            base.OnDisappearing();
            // Cleared after the base call, once the status bar has been restored.
            GlobalSettings.IsUpgradePageDisplayed = false;
        }
    }
}
