/*
 * Runs a modal, two-step prompt: a first question with two answer buttons leads either to a review
 * step or to a feedback step, and each step is closed by one of several commands. The constructor
 * makes every first-step element transparent, and AnimateInDoYouLove fades them in when the page
 * appears; each answer command fades the first step out before animating in the next step. The
 * closing commands share the _actionTaken flag, so only the first one tapped runs, and each pops
 * the modal, records a FeedbackActionEnum value and sends an analytics event. A close with no
 * closing command is logged as a back-button press.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Marketing;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Marketing
{
    public partial class GetFeedbackPage : cBasePage
    {
        /// <summary>
        /// Set by the first closing command before any await, so repeated taps during the fade-out
        /// and pop return early. OnDisappearing reads it to tell a command-driven close from a back
        /// press. The two answer commands leave it false.
        /// </summary>
        bool _actionTaken;
        /// <summary>
        /// Taken from GlobalServices in the constructor and used by every command and by
        /// OnDisappearing.
        /// </summary>
        readonly FenraVel.Common.PCL.Contracts.Services.Analytics.IAnalytics _analytics;

        public GetFeedbackPage()
        {
            InitializeComponent();

            // Starting at zero lets AnimateInDoYouLove fade the panel and buttons in from
            // transparent. It resets the messages and image itself, but not these.
            DoYouLoveQuestionPanel.Opacity = 0f;

            DoYouLoveDalbeTroMessage1.Opacity = 0;
            DoYouLoveDalbeTroMessage1_2.Opacity = 0;
            DoYouLoveDalbeTroMessage2.Opacity = 0;
            DoYouLoveDalbeTroMessage3.Opacity = 0;

            DoYouLoveImage.Opacity = 0;

            YesILoveItButton.Opacity = 0;
            CouldBeBetterButton.Opacity = 0;

            _analytics = GlobalServices.Analytics;

            // Runs on the thread pool so the analytics call and the settings update are off the
            // constructor's thread. NextPromptOn falls back to an empty string when no next prompt
            // time is set.
            Task.Run(() =>
            {
                _analytics.TrackEvent("ReviewAndFeedback", "Get Feedback", new Dictionary<string, string>
                {
                    { "ActivityCount", GlobalSettings.AppSettings.MarketingAnalytics.ActivitiesRecordedCount.ToString() },
                    { "NextPromptOn", GlobalSettings.AppSettings.NextPromptForFeedbackAt?.ToString(CultureInfo.InvariantCulture) ?? "" }
                });

                UpdateLastDisplayedPromptSettings();
            });
        }

        #region Public 

        /// <summary>
        /// Each read of this expression-bodied property builds a new Command. This answer only
        /// switches steps and does not set _actionTaken, so the page stays open and a later back
        /// press is still logged.
        /// </summary>
        public Command YesILoveItCommand => new Command(async () =>
        {
            await AnimateOutDoYouLove();
            await AnimateInReviewApp();

            _analytics.TrackEvent("ReviewAndFeedback", "Love It");
        });

        /// <summary>
        /// Same sequence as YesILoveItCommand, but it animates in the feedback step instead of the
        /// review step.
        /// </summary>
        public Command CouldBeBetterCommand => new Command(async () =>
        {
            await AnimateOutDoYouLove();
            await AnimateInGetFeedback();

            _analytics.TrackEvent("ReviewAndFeedback", "Could Be Better");
        });

        public Command ReviewNowCommand => new Command(async () =>
        {
            // The flag is set before the first await, so a second tap arriving during the fade-out
            // finds it true and returns without popping the modal a second time.
            if (_actionTaken)
                return;
            _actionTaken = true;

            await AnimateOutReviewApp();
            
            // The modal is popped before the action is saved and the marketplace review is
            // requested, so the marketplace opens after this page has closed.
            await Navigation.PopModalAsync();

            SetLastFeedbackAction(FeedbackActionEnum.ReviewedApp);

            _analytics.TrackEvent("ReviewAndFeedback", "Review Now");

            // Prompt marketplace to open with our app review page
            GlobalServices.MarketplaceService.ReviewApp();
        });

        public Command SendFeedbackCommand => new Command(async () =>
        {
            if (_actionTaken)
                return;
            _actionTaken = true;

            await AnimateOutGetFeedback();
            await Navigation.PopModalAsync();

            _analytics.TrackEvent("ReviewAndFeedback", "Send Feedback");

            // The message body built below starts with six blank lines for the user's text,
            // followed by a separator line and then the app version, instance id and user id, each
            // on its own line.
            SetLastFeedbackAction(FeedbackActionEnum.SentFeedback);

            // Prompt native email to open with dalbetro support email as to address
            GlobalServices.CommunicationService.OpenNativeEmail("care@support.example", "DalbeTro Feedback", 
                Environment.NewLine + Environment.NewLine + Environment.NewLine +
                Environment.NewLine + Environment.NewLine + Environment.NewLine +
                "------------" + Environment.NewLine +
                "Version " + GlobalServices.DeviceInfoService.AppVersion + Environment.NewLine +
                "Instance Id " + GlobalSettings.AppSettings.DeviceInfo.InstanceId + Environment.NewLine +
                "User Id " +  GlobalSettings.AppSettings.UserAccount.UserId,  null);
        });

        /// <summary>
        /// Identical to SendFeedbackCommand, including the SentFeedback action and the same email;
        /// only the analytics event name differs.
        /// </summary>
        public Command ContactUsFromReviewCommand => new Command(async () =>
        {
            if (_actionTaken)
                return;
            _actionTaken = true;

            await AnimateOutGetFeedback();
            await Navigation.PopModalAsync();

            _analytics.TrackEvent("ReviewAndFeedback", "Contact Us");

            SetLastFeedbackAction(FeedbackActionEnum.SentFeedback);

            // Prompt native email to open with dalbetro support email as to address
            GlobalServices.CommunicationService.OpenNativeEmail("care@support.example", "DalbeTro Feedback",
                Environment.NewLine + Environment.NewLine + Environment.NewLine +
                Environment.NewLine + Environment.NewLine + Environment.NewLine +
                "------------" + Environment.NewLine +
                "Version " + GlobalServices.DeviceInfoService.AppVersion + Environment.NewLine +
                "Instance Id " + GlobalSettings.AppSettings.DeviceInfo.InstanceId + Environment.NewLine +
                "User Id " + GlobalSettings.AppSettings.UserAccount.UserId, null);
        });

        /// <summary>
        /// This command and the three after it skip any fade-out and pop the modal at once, then
        /// record their own FeedbackActionEnum value and analytics event.
        /// </summary>
        public Command FeedbackMaybeLaterCommand => new Command(async () =>
        {
            if (_actionTaken)
                return;
            _actionTaken = true;

            await Navigation.PopModalAsync();

            SetLastFeedbackAction(FeedbackActionEnum.SentFeedbackMaybeLater);

            _analytics.TrackEvent("ReviewAndFeedback", "Maybe Later - Send Feedback");
        });

        public Command ReviewAppMaybeLaterCommand => new Command(async () =>
        {
            if (_actionTaken)
                return;
            _actionTaken = true;

            await Navigation.PopModalAsync();

            SetLastFeedbackAction(FeedbackActionEnum.ReviewedAppMaybeLater);

            _analytics.TrackEvent("ReviewAndFeedback", "Maybe Later - Review App");
        });

        public Command AlreadySentFeedbackCommand => new Command(async () =>
        {
            if (_actionTaken)
                return;
            _actionTaken = true;

            await Navigation.PopModalAsync();

            SetLastFeedbackAction(FeedbackActionEnum.SentFeedbackPreviously);

            _analytics.TrackEvent("ReviewAndFeedback", "Already Sent Feedback");
        });

        public Command AlreadyReviewedCommand => new Command(async () =>
        {
            if (_actionTaken)
                return;
            _actionTaken = true;

            await Navigation.PopModalAsync();

            SetLastFeedbackAction(FeedbackActionEnum.ReviewedAppPreviously);

            _analytics.TrackEvent("ReviewAndFeedback", "Already Reviewed");
        });

        #endregion

        #region Protected 

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Not awaited, so OnAppearing returns while the animation sequence is still running.
            AnimateInDoYouLove();
        }

        /// <summary>
        /// Also runs when a command's PopModalAsync closes the page; those commands have already
        /// set _actionTaken, so only a close with no command is counted as a back press.
        /// </summary>
        protected override void OnDisappearing()
        {
            // If user presses back button then track the event
            if (!_actionTaken)
                _analytics.TrackEvent("ReviewAndFeedback", "Back Button Pressed");

            base.OnDisappearing();
        }

        #endregion

        #region Animation 

        async Task AnimateInDoYouLove()
        {
            // With animations off, the else branch makes every first-step element fully opaque at
            // once, with no delays.
            if (GlobalServices.DeviceInfoService.IsAnimationEnabled())
            {
                // Traced timing: 250 ms wait, 750 ms panel fade, 500 ms wait, 750 ms text fade,
                // 750 ms image, 250 ms wait, so the buttons start moving about 3.25 s after the
                // page appears.
                await Task.Delay(250);

                // Ensure these are reset
                DoYouLoveDalbeTroMessage1.Opacity = 0;
                DoYouLoveDalbeTroMessage1_2.Opacity = 0;
                DoYouLoveDalbeTroMessage2.Opacity = 0;
                DoYouLoveDalbeTroMessage3.Opacity = 0;

                // The image starts at 30% size, so the SpringOut scale to 1 gives it an
                // overshooting pop while it fades in.
                DoYouLoveImage.Scale = .3;
                DoYouLoveImage.Opacity = 0;

                // Position buttons off screen

                await YesILoveItButton.TranslateTo(0, 100, 0);
                // A zero duration moves the buttons 100 units down instantly; the later
                // TranslateTo(0, 0) slides them up into place.
                await CouldBeBetterButton.TranslateTo(0, 100, 0);

                await DoYouLoveQuestionPanel.FadeTo(1.0, 750);
                await Task.Delay(500);

                // Fade in text
                await Task.WhenAll(
                    DoYouLoveDalbeTroMessage1.FadeTo(1, 750),
                    DoYouLoveDalbeTroMessage1_2.FadeTo(1, 750),
                    DoYouLoveDalbeTroMessage2.FadeTo(1, 750),
                    DoYouLoveDalbeTroMessage3.FadeTo(1, 750));

                // Fade in image
                await Task.WhenAll(
                    DoYouLoveImage.FadeTo(1, 750),
                    DoYouLoveImage.ScaleTo(1, 750, Easing.SpringOut));

                // In the button step, ContinueWith staggers the second button by 500 ms. Because
                // it returns the inner WhenAll as a nested task, the outer WhenAll waits only
                // until that animation has started. So this await ends with the first button's
                // 1500 ms slide, while the second button's slide runs to about 2000 ms.
                await Task.Delay(250);

                // Fade in options
                await Task.WhenAll(
                    YesILoveItButton.TranslateTo(0, 0, 1500, Easing.SpringOut),
                    YesILoveItButton.FadeTo(1, 750,Easing.CubicOut),
                    Task.Delay(500).ContinueWith(task => Task.WhenAll(
                        CouldBeBetterButton.TranslateTo(0, 0, 1500, Easing.SpringOut),
                        CouldBeBetterButton.FadeTo(1, 750, Easing.CubicOut))));
            }
            else
            {
                // No animation

                DoYouLoveQuestionPanel.Opacity = 1;

                DoYouLoveDalbeTroMessage1.Opacity = 1;
                DoYouLoveDalbeTroMessage1_2.Opacity = 1;
                DoYouLoveDalbeTroMessage2.Opacity = 1;
                DoYouLoveDalbeTroMessage3.Opacity = 1;

                DoYouLoveImage.Opacity = 1;

                YesILoveItButton.Opacity = 1;
                CouldBeBetterButton.Opacity = 1;
            }
        }

        /// <summary>
        /// Fades every first-step element out in parallel over 500 ms while dropping both buttons
        /// 100 units. DoYouLovePanel is then hidden in either branch, so with animations off it
        /// disappears immediately.
        /// </summary>
        async Task AnimateOutDoYouLove()
        {
            if (GlobalServices.DeviceInfoService.IsAnimationEnabled())
            {
                await Task.WhenAll(
                    DoYouLoveDalbeTroMessage1.FadeTo(0, 500, Easing.CubicOut),
                    DoYouLoveDalbeTroMessage1_2.FadeTo(0, 500, Easing.CubicOut),
                    DoYouLoveDalbeTroMessage2.FadeTo(0, 500, Easing.CubicOut),
                    DoYouLoveDalbeTroMessage3.FadeTo(0, 500, Easing.CubicOut),
                    DoYouLoveImage.FadeTo(0, 500,Easing.CubicOut),
                    YesILoveItButton.TranslateTo(0, 100, 500, Easing.SpringIn),
                    YesILoveItButton.FadeTo(0, 500, Easing.CubicOut), 
                    CouldBeBetterButton.TranslateTo(0, 100, 500, Easing.SpringIn),
                    CouldBeBetterButton.FadeTo(0, 500, Easing.CubicOut), 
                    DoYouLoveQuestionPanel.FadeTo(0, 500));
            }

            DoYouLovePanel.IsVisible = false;
        }

        #endregion
    }
}
