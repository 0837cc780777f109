/*
 * Runs the entry and exit animations for the page's two prompt panels and records what the user
 * chose. One panel asks for an app review and shows five falling stars; the other asks for
 * feedback. Each animation method first asks GlobalServices.DeviceInfoService whether animations
 * are enabled. If they are, it hides elements by opacity, moves them off position with zero-length
 * translations, then fades and slides them into place; if not, it only sets visibility and
 * opacity. The exit methods show a thank-you image and take a few seconds to return in both
 * branches, and the two static helpers write to GlobalSettings.AppSettings.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Marketing;
using Xamarin.Forms;
using DalbeTro.ThemeResources;

namespace DalbeTro.Pages.Settings.Marketing
{
    public partial class GetFeedbackPage : cBasePage
    {
        private async Task AnimateInReviewApp()
        {
            if(GlobalServices.DeviceInfoService.IsAnimationEnabled())
            {
                // Every element starts fully transparent so nothing shows at its final spot before
                // its own fade begins.
                HelpingYouIsOurMission.Opacity = 0;
                HelpUsWithReview_Part1.Opacity = 0;
                HelpUsWithReview_Part2.Opacity = 0;
                HelpUsWithReview_Part3.Opacity = 0;
                HelpUsWithReview_Part4.Opacity = 0;
                ContactUs.Opacity = 0;
                AlreadyReviewed.Opacity = 0;
                StarImage1.Opacity = 0;
                StarImage2.Opacity = 0;
                StarImage3.Opacity = 0;
                StarImage4.Opacity = 0;
                StarImage5.Opacity = 0;
                ReviewNowButton.Opacity = 0;
                ReviewAppMaybeLaterButton.Opacity = 0;

                // The panel is shown only after all opacities are zeroed, so none of its contents
                // flash into view.
                ReviewAppPanel.IsVisible = true;

                await Task.Delay(250);

                // A zero-length TranslateTo moves each element at once. The stars start 500 units
                // above their resting place and the buttons 100 units below, which are the offsets
                // the later animations slide them back from.
                await StarImage1.TranslateTo(0, -500, 0);
                await StarImage2.TranslateTo(0, -500, 0);
                await StarImage3.TranslateTo(0, -500, 0);
                await StarImage4.TranslateTo(0, -500, 0);
                await StarImage5.TranslateTo(0, -500, 0);
                await ReviewNowButton.TranslateTo(0, 100, 0);
                await ReviewAppMaybeLaterButton.TranslateTo(0, 100, 0);

                // This is awaited on its own, so the heading fades in completely before any star
                // moves.
                await HelpingYouIsOurMission.FadeTo(1, 750);

                // Stars settle at 0.8 opacity in the dark theme and at 1 otherwise.
                var starOpacity = ThemeManager.CurrentTheme == ThemeEnum.Dark ? 0.8 : 1;
                // The stars land in a staggered order. Stars 1 and 4 start at once, stars 2 and 5
                // start 500 ms later, and star 3 starts 400 ms after those, at 900 ms. Each drops
                // from -500 to y 0 over 2000 ms with a bounce. The four text parts begin fading at
                // 1750 ms, while the first stars are still bouncing.
                await Task.WhenAll(StarImage1.FadeTo(starOpacity, 250), StarImage1.TranslateTo(1, 0, 2000, Easing.BounceOut),
                    StarImage4.FadeTo(starOpacity, 250), StarImage4.TranslateTo(1, 0, 2000, Easing.BounceOut),
                    Task.Delay(1750).ContinueWith(t => Task.WhenAll(HelpUsWithReview_Part1.FadeTo(1, 750), 
                        HelpUsWithReview_Part2.FadeTo(1, 750), 
                        HelpUsWithReview_Part3.FadeTo(1, 750), 
                        HelpUsWithReview_Part4.FadeTo(1, 750))),
                    Task.Delay(500).ContinueWith(t => Task.WhenAll(StarImage2.FadeTo(starOpacity, 250), StarImage2.TranslateTo(1, 0, 2000, Easing.BounceOut),
                        StarImage5.FadeTo(starOpacity, 250), StarImage5.TranslateTo(1, 0, 2000, Easing.BounceOut), Task.Delay(400).ContinueWith(t2 => Task.WhenAll(
                            StarImage3.FadeTo(starOpacity, 250), StarImage3.TranslateTo(1, 0, 2000, Easing.BounceOut)))))
                );

                await Task.Delay(250);
             
                // The review button starts rising and fading at once, and the maybe-later button
                // follows 500 ms later with the same spring and fade.
                await Task.WhenAll(ReviewNowButton.TranslateTo(0, 0, 1500, Easing.SpringOut), ReviewNowButton.FadeTo(1, 750, Easing.CubicOut), 
                    Task.Delay(500).ContinueWith(task => Task.WhenAll(ReviewAppMaybeLaterButton.TranslateTo(0, 0, 1500, Easing.SpringOut), 
                        ReviewAppMaybeLaterButton.FadeTo(1, 750, Easing.CubicOut))));

                // The contact and already-reviewed links appear last, after the two main buttons.
                await Task.WhenAll(ContactUs.FadeTo(1, 250), AlreadyReviewed.FadeTo(1, 250));
            }
            else
            {
                // Without animations the elements keep whatever opacity they already have, and
                // only the panel's visibility changes.
                ReviewAppPanel.IsVisible = true;
            }
        }

        private async Task AnimateOutReviewApp()
        {
            if(GlobalServices.DeviceInfoService.IsAnimationEnabled())
            {
                // The thank-you image is made visible while still transparent, so it can fade in
                // on top of the prompt.
                ThankYouImageForReview.Opacity = 0;
                ThankYouImageForReview.IsVisible = true;

                // All prompt text and buttons fade out over 500 ms. At the same time the stars
                // rise to -1000 with BounceIn, in the same order as on entry: 1 and 4, then 2 and
                // 5 at 500 ms, then 3 at 900 ms. The thank-you image starts fading in at 2000 ms.
                await Task.WhenAll(HelpingYouIsOurMission.FadeTo(0, 500), HelpUsWithReview_Part1.FadeTo(0, 500), 
                    HelpUsWithReview_Part2.FadeTo(0, 500), HelpUsWithReview_Part3.FadeTo(0, 500), HelpUsWithReview_Part4.FadeTo(0, 500),
                    ReviewNowButton.FadeTo(0, 500), ReviewAppMaybeLaterButton.FadeTo(0, 500), AlreadyReviewed.FadeTo(0, 500), ContactUs.FadeTo(0, 500), 
                    Task.Delay(2000).ContinueWith(task => ThankYouImageForReview.FadeTo(1, 500)),
                    StarImage1.TranslateTo(1, -1000, 2000, Easing.BounceIn),
                    StarImage4.TranslateTo(1, -1000, 2000, Easing.BounceIn),
                    Task.Delay(500).ContinueWith(t => Task.WhenAll(StarImage2.TranslateTo(1, -1000, 2000, Easing.BounceIn),
                        StarImage5.TranslateTo(1, -1000, 2000, Easing.BounceIn), Task.Delay(400).ContinueWith(t2 => Task.WhenAll(
                            StarImage3.TranslateTo(1, -1000, 2000, Easing.BounceIn))))));

                // The 3000 ms slow zoom to 1.1 also sets how long the thank-you image stays up
                // before this method returns.
                await ThankYouImageForReview.ScaleTo(1.1, 3000);

                {StarImage1.Opacity = 0;
                // The stars are made transparent again after they have flown off screen.
                StarImage2.Opacity = 0;
                StarImage3.Opacity = 0;
                StarImage4.Opacity = 0;
                StarImage5.Opacity = 0;}
            }
            else
            {
                // Without animations everything is hidden at once, and the fixed 2500 ms wait
                // below still keeps the thank-you image on screen before returning.
                HelpingYouIsOurMission.Opacity = 0;
                HelpUsWithReview_Part1.Opacity = 0;
                HelpUsWithReview_Part2.Opacity = 0;
                HelpUsWithReview_Part3.Opacity = 0;
                HelpUsWithReview_Part4.Opacity = 0;
                ReviewNowButton.Opacity = 0;
                ReviewAppMaybeLaterButton.Opacity = 0;
                AlreadyReviewed.Opacity = 0;
                ContactUs.Opacity = 0;
                StarImage1.Opacity = 0;
                StarImage2.Opacity = 0;
                StarImage3.Opacity = 0;
                StarImage4.Opacity = 0;
                StarImage5.Opacity = 0;
                ThankYouImageForReview.IsVisible = true;
                await Task.Delay(2500);
            }
        }

        private async Task AnimateInGetFeedback()
        {
            if(GlobalServices.DeviceInfoService.IsAnimationEnabled())
            {
                // Same pattern as the review panel: hide the elements, show the panel, then move
                // items off position before fading them in.
                WeHateToLetYouDownLabel.Opacity = 0;
                SendUsFeedbackLabel.Opacity = 0;
                AlreadySentFeedback.Opacity = 0;

                GetFeedbackImage.Opacity = 0;
                SendUsFeedbackButton.Opacity = 0;
                FeedbackMaybeLaterButton.Opacity = 0;

                GetFeedbackPanel.IsVisible = true;

                await Task.Delay(250);

                // The feedback image starts 500 units to the left and later springs back in
                // horizontally.
                await GetFeedbackImage.TranslateTo(-500, 0, 0);
                await SendUsFeedbackButton.TranslateTo(0, 100, 0);
                await FeedbackMaybeLaterButton.TranslateTo(0, 100, 0);

                // The two labels appear one after the other, with a 250 ms gap between them.
                await WeHateToLetYouDownLabel.FadeTo(1, 750);
                await Task.Delay(250);
                await SendUsFeedbackLabel.FadeTo(1, 750);

                await Task.WhenAll(GetFeedbackImage.FadeTo(1, 250), GetFeedbackImage.TranslateTo(1, 0, 1000, Easing.SpringOut));
                
                // The send button starts at once and the maybe-later button 500 ms later, each
                // rising 100 units with a spring.
                await Task.WhenAll(SendUsFeedbackButton.TranslateTo(0, 0, 1500, Easing.SpringOut), SendUsFeedbackButton.FadeTo(1, 750, Easing.CubicOut),
                    Task.Delay(500).ContinueWith(task => Task.WhenAll(FeedbackMaybeLaterButton.TranslateTo(0, 0, 1500, Easing.SpringOut), 
                        FeedbackMaybeLaterButton.FadeTo(1, 750, Easing.CubicOut))));

                await AlreadySentFeedback.FadeTo(1, 250);
            }
            else
            {
                GetFeedbackPanel.IsVisible = true;
            }
        }
        private async Task AnimateOutGetFeedback()
        {
            if(GlobalServices.DeviceInfoService.IsAnimationEnabled())
            {
                // The thank-you image starts fading in 250 ms after the fade-out begins, much
                // sooner than the 2000 ms used for the review panel.
                ThankYouImageForFeedback.Opacity = 0;
                ThankYouImageForFeedback.IsVisible = true;

                await Task.WhenAll(WeHateToLetYouDownLabel.FadeTo(0, 500), SendUsFeedbackLabel.FadeTo(0, 500), AlreadySentFeedback.FadeTo(0, 500),
                    GetFeedbackImage.FadeTo(0, 500), SendUsFeedbackButton.FadeTo(0, 500), FeedbackMaybeLaterButton.FadeTo(0, 500), AlreadySentFeedback.FadeTo(0, 500),
                    Task.Delay(250).ContinueWith(task => ThankYouImageForFeedback.FadeTo(1, 500)));

                await ThankYouImageForFeedback.ScaleTo(1.1, 3000);
                
            }
            else
            {
                // With animations off the feedback elements are hidden immediately, followed by
                // the same 2500 ms pause as the review path.
                WeHateToLetYouDownLabel.Opacity = 0;
                SendUsFeedbackLabel.Opacity = 0;
                AlreadySentFeedback.Opacity = 0;
                GetFeedbackImage.Opacity = 0;
                SendUsFeedbackButton.Opacity = 0;
                FeedbackMaybeLaterButton.Opacity = 0;
                ThankYouImageForFeedback.IsVisible = true;
                await Task.Delay(2500);
            }
        }
        
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press was handled, so navigation does not
        /// leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Suppress the back button, so that they do not escape the review app process
            return true;
        }
        

        private static void SetLastFeedbackAction(FeedbackActionEnum feedbackActionEnum)
        {
            // The action is stored before the message is sent, so any recipient reading the
            // settings sees the new value.
            GlobalSettings.AppSettings.SetLastFeedbackAction(feedbackActionEnum);
            // The change is broadcast through the MVVM Light default messenger, which reaches
            // every recipient registered for MarketingAnalyticsChangedMessage.
            Messenger.Default.Send(new MarketingAnalyticsChangedMessage());

        }
        
        private static void UpdateLastDisplayedPromptSettings()
        {
            var settings = GlobalSettings.AppSettings;
            // This uses local time rather than UTC.
            settings.MarketingAnalytics.LastDisplayedFeedbackFromTile = DateTime.Now;
            // This snapshots the current activity count. For example, if ActivitiesRecordedCount
            // is 12, the stored count for the last displayed prompt becomes 12.
            settings.MarketingAnalytics.LastDisplayedFeedbackFromTileActivityCount = settings.MarketingAnalytics.ActivitiesRecordedCount;
            // The save happens only after both fields are assigned, so the time and the count are
            // written together.
            settings.SaveMarketingAnalytics();
        }
    }
}
