/*
 * Runs the onboarding welcome screen with sign-in, join-family and try-demo buttons. When the
 * device reports animations enabled, the buttons and demo label start transparent and slide and
 * fade in on appearance. After one run finishes, later appearances skip it. A pending link invite
 * in App.Locator hides the demo options. Bindable values size a 16:9 overview, and a command opens
 * the welcome video and logs an analytics event.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Resx.Settings.StartUp;
using FenraVel.Resx.Shared;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace DalbeTro.Pages.Settings.StartUp
{
    public partial class WelcomePage : cBasePage
    {
        bool _isAnimationsEnabled;
        bool _itemsAnimatedIn;
        bool _isShowingLinkInvite;

        public WelcomePage()
        {
            InitializeComponent();

            // The invite is checked only here, so an invite arriving later leaves the page
            // unchanged.
            IsShowingLinkInvite = App.Locator.LinkInvite is not null;
            NavigationPage.SetBackButtonTitle(this, "");

            _isAnimationsEnabled = GlobalServices.DeviceInfoService.IsAnimationEnabled();

            // Elements start hidden only when they will be faded in; otherwise nothing would ever
            // raise their opacity.
            if(_isAnimationsEnabled)
            {
                SignInButton.Opacity = 0;
                SignInJoinFamilyButton.Opacity = 0;
                TryDemoButton.Opacity = 0;
                DemoDetailsLabel.Opacity = 0;
            }
            else
            {
                SignInButton.Opacity = 1;
                SignInJoinFamilyButton.Opacity = 1;
                TryDemoButton.Opacity = 1;
                DemoDetailsLabel.Opacity = 1;
            }
        }

        public bool IsShowingLinkInvite
        {
            get => _isShowingLinkInvite;
            set
            {
                // Skipping equal values avoids redundant change notifications to bindings.
                if (value == _isShowingLinkInvite)
                    return;

                _isShowingLinkInvite = value;
                OnPropertyChanged(nameof(IsShowingLinkInvite));
            }
        }

        public double AppOverviewWidth => App.NavigationPage.Width;

        /// <summary>
        /// Keeps a 16:9 ratio, e.g. width 360 gives 360 / 1.777… = 202.5.
        /// </summary>
        public double AppOverviewHeight => AppOverviewWidth / (16.0 / 9.0);

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, hiding the demo button and its label while an invite is
            // pending.
            if(IsShowingLinkInvite)
            {
                TryDemoButton.IsVisible = false;
                DemoDetailsLabel.IsVisible = false;
            }

            if (_isAnimationsEnabled)
                AnimateElementsIn();
        }

        async Task AnimateElementsIn()
        {
            if (_itemsAnimatedIn)
                return;

            // A zero-duration move drops the three buttons 100 units down at once, so they can
            // spring back up; the label only fades.
            await SignInButton.TranslateTo(0, 100, 0);
            await SignInJoinFamilyButton.TranslateTo(0, 100, 0);
            await TryDemoButton.TranslateTo(0, 100, 0);

            await Task.Delay(750);

            // All elements start 750 ms after appearance: the demo button begins another 500 ms
            // later, and the label 2500 ms later.
            await Task.WhenAll
            (
                SignInButton.TranslateTo(0, 0, 1500, Easing.SpringOut),
                SignInButton.FadeTo(1, 750, Easing.CubicOut),

                SignInJoinFamilyButton.TranslateTo(0, 0, 1500, Easing.SpringOut),
                SignInJoinFamilyButton.FadeTo(1, 750, Easing.CubicOut),

                Task.Delay(500).ContinueWith(task =>
                    Task.WhenAll
                    (
                        TryDemoButton.TranslateTo(0, 0, 1500, Easing.SpringOut),
                        TryDemoButton.FadeTo(1, 750, Easing.CubicOut)
                    )),

                Task.Delay(2500).ContinueWith(task =>
                    DemoDetailsLabel.FadeTo(1, 1000, Easing.CubicInOut)
                )
            );

            await Task.WhenAll();

            _itemsAnimatedIn = true;
        }

        public Command ShowWelcomeVideoCommand
        {
            // Each read builds a new Command.
            get => new Command(ShowWelcomeVideo);
        }

        void ShowWelcomeVideo()
        {
            GlobalServices.Analytics.TrackEvent("Onboarding", "Welcome Video");
            GlobalServices.DeviceInfoService.NavigateToUrl(GlobalConstants.YoutubeLinks.Welcome);
        }
    }
}
