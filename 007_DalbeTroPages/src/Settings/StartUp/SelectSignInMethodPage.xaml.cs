/*
 * A sign-in provider picker page. The constructor adds one button per provider to
 * AuthProviderStackLayout, may slide them in, warns and leaves the page when there is no network,
 * and logs the visit. Each button's command passes its provider to the shared
 * SelectSignInMethodViewModel from App.Locator. IsAttemptingToJoinExistingFamily writes the choice
 * into StartViewModel.StartUpFlowMode, which is also held on App.Locator, so this page's state
 * outlives the page.
 */
using FenraVel;
using DalbeTro.Common;
using DalbeTro.ThemeResources;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Settings.StartUp;
using DalbeTro.Common.Resources;
using DalbeTro.ThemeResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.Services;
using FenraVel.Resx;
using FenraVel.Resx.Settings.StartUp;
using FenraVel.Resx.Shared;
using GlobalServices = FenraVel.Common.Services.GlobalServices;

namespace DalbeTro.Pages.Settings.StartUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectSignInMethodPage : cBasePage
    {
        #region Fields

        /// <summary>
        /// A bindable property so XAML can bind image widths to it. It is set once in the
        /// constructor to the main page width rounded down, so 414.7 becomes 414.
        /// </summary>
        public static readonly BindableProperty ImageWidthRequestProperty = BindableProperty.Create(nameof(ImageWidthRequest), typeof(double), typeof(SelectSignInMethodPage));
        private bool _isAnimationsEnabled;
        private Color _facebookColor;
        private bool _isAttemptingToJoinExistingFamily;

        #endregion

        #region Constructors

        public SelectSignInMethodPage()
        {
            // Save the required width for images because on iOS it was not calculating correctly with a percentage
            ImageWidthRequest = Math.Floor(Application.Current.MainPage.Width);

            // Clears the busy flag on the shared view model, which lives on App.Locator rather
            // than on this page.
            App.Locator.SelectSignInMethodViewModel.IsBusy = false;

            _facebookColor = Color.FromHex("3B579D");
            // Must run before any use of Resources, JoinFamilyCheckBox or AuthProviderStackLayout,
            // since the XAML creates those elements.
            InitializeComponent();

            if (ThemeManager.CurrentTheme == ThemeEnum.Light)
            {
                // Overrides the page resource only for the light theme; other themes keep the
                // value set in XAML.
                Resources["ColorValueText"] = ColorResourceManager.CurrentColorSet.HeaderLabel;
            }

            // An empty title leaves the back button on pages pushed from here without a caption.
            NavigationPage.SetBackButtonTitle(this, "");

            // Set the color of the buttons
            var googleButtonBorderColor = (ThemeManager.CurrentTheme == ThemeEnum.Light ? Color.Black : Color.White);

            //Apple is recommending to show the Sign in with Apple button first, then other methods
            //https://developer.apple.com/design/human-interface-guidelines/sign-in-with-apple/overview/buttons/
            if (GlobalServices.DeviceInfoService.IsAppleSignInAvailable())
            {
                // Buttons are appended in call order, so the order of these CreateSignInButton
                // calls sets their order on screen.
                CreateSignInButton(AuthProviderTypeEnum.Apple, "Apple", Color.White, googleButtonBorderColor, Color.Black);
            }

            //"Sign in with Google Branding Guidelines"
            // https://developers.google.com/identity/branding-guidelines
            CreateSignInButton(AuthProviderTypeEnum.Google, "Google", Color.White, googleButtonBorderColor, Color.FromHex("4285F4"));
            // Background and border use the same color, so this button shows no separate outline.
            CreateSignInButton(AuthProviderTypeEnum.Facebook, "Facebook", _facebookColor, _facebookColor, Color.White);

            // The result is kept in a field. AnimateButtons runs asynchronously, so the
            // constructor carries on after its first await.
            _isAnimationsEnabled = GlobalServices.DeviceInfoService.IsAnimationEnabled();
            if (_isAnimationsEnabled)
            {
                AnimateButtons();
            }

            if (!GlobalServices.DeviceInfoService.IsNetworkAvailable)
            {
                // Shows one OK button. The callback pops this page off the navigation stack
                // whatever the response.
                GlobalServices.NotificationService.DisplayMessageWithPrompt(Locale_SelectSignInMethod.Notification_NoNetworkAvailable_Caption,
                                                                            Locale_SelectSignInMethod.Notification_NoNetworkAvailable_Message,
                                                                            new[] {Locale_Shared.OkButtonLabel},
                                                                            async response => { await Navigation.PopAsync(); });
            }

            GlobalServices.Analytics.TrackPageNavigation("Select SignIn Method");

            // Hide this checkbox in beta builds
            if (GlobalSettings.IsBetaVersion)
            {
                // Triggers are cleared before hiding the checkbox so that no XAML trigger can
                // change its visibility again.
                JoinFamilyCheckBox.Triggers.Clear();
                JoinFamilyCheckBox.IsVisible = false;
            }

            // Just in case we didn't have a theme set
            Messenger.Default.Send(new ThemeChangedMessage(ThemeManager.CurrentTheme));
        }

        #endregion

        #region Properties

        public double ImageWidthRequest
        {
            get => (double) GetValue(ImageWidthRequestProperty);
            set => SetValue(ImageWidthRequestProperty, value);
        }

        /// <summary>
        /// Raises a change notification only on a real change. With no invite link on App.Locator,
        /// true selects JoinFamily and false selects CreateFamily; when an invite link exists, the
        /// flow mode is left alone.
        /// </summary>
        public bool IsAttemptingToJoinExistingFamily
        {
            get => _isAttemptingToJoinExistingFamily;
            set
            {
                if (value == _isAttemptingToJoinExistingFamily) return;

                _isAttemptingToJoinExistingFamily = value;
                OnPropertyChanged();

                if (App.Locator.LinkInvite == null)
                {
                    App.Locator.StartViewModel.StartUpFlowMode = value
                        ? StartUpFlowMode.JoinFamily
                        : StartUpFlowMode.CreateFamily;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one IconButton whose label is the localized format string filled with
        /// providerName. On iOS it uses icon margin 0, height 52 and corner radius 4; on other
        /// platforms it uses 2, 50 and 2.
        /// </summary>
        private void CreateSignInButton(AuthProviderTypeEnum providerType,
                                        string providerName,
                                        Color backgroundColor,
                                        Color borderColor,
                                        Color textColor)
        {
            var spacerForIconsInIos = Device.RuntimePlatform == Device.iOS ? 0 : 2;
            var heightForIconsInIos = Device.RuntimePlatform == Device.iOS ? 52 : 50;
            var borderRadius = Device.RuntimePlatform == Device.iOS ? 4f : 2f;

            var signInIconButton = new IconButton
            {
                Text = string.Format(Locale_SelectSignInMethod.SignIn_ButtonLabel, providerName),
                IconSource = ImageSource.FromResource(GetIconForAuthProvider(providerType)),
                Command = new Command(() => { AuthenticateUser(providerType); }),
                IconMargin = spacerForIconsInIos,
                IconHeightRequest = heightForIconsInIos,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = borderColor,
                ButtonBackgroundColor = backgroundColor,
                TextColor = textColor,
                TextFontSize = Constants.FontSize.Large,
                BackgroundCornerRadius = borderRadius,
                HeightRequest = (double) Application.Current.Resources["MainCTAButtonRequestHeight"]
            };

            AuthProviderStackLayout.Children.Add(signInIconButton);
        }

        private void AuthenticateUser(AuthProviderTypeEnum authProviderType)
        {
            App.Locator.SelectSignInMethodViewModel.AuthenticateUser(authProviderType);
        }

        /// <summary>
        /// Maps each supported provider to its icon resource path; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string GetIconForAuthProvider(AuthProviderTypeEnum providerType)
        {
            switch (providerType)
            {
                case AuthProviderTypeEnum.Facebook:
                    return FenraVel.Common.Services.GlobalConstants.IconPaths.Authentication.Facebook;
                case AuthProviderTypeEnum.Google:
                    return FenraVel.Common.Services.GlobalConstants.IconPaths.Authentication.Google;
                case AuthProviderTypeEnum.Apple:
                    return FenraVel.Common.Services.GlobalConstants.IconPaths.Authentication.Apple;
                default:
                    throw new ArgumentOutOfRangeException(nameof(providerType), providerType, null);
            }
        }

        /// <summary>
        /// Moves every button off to the right, shows the layout, then starts each button's slide
        /// back 200 ms after the previous one. Each slide lasts 750 ms and is not awaited, so the
        /// slides overlap. With three buttons, they start at 200, 400 and 600 ms, and the last ends
        /// at about 1350 ms.
        /// </summary>
        private async Task AnimateButtons()
        {
            // Buttons move off to the side of the screen
            foreach (var button in AuthProviderStackLayout.Children)
            {
                // A duration of 0 moves each button at once, before the layout is made visible.
                await button.TranslateTo(500, 0, 0);
            }

            // Ensure they are visible
            AuthProviderStackLayout.IsVisible = true;

            // Bring them in with a stretch effect
            foreach (var button in AuthProviderStackLayout.Children)
            {
                await Task.Delay(200);
                button.TranslateTo(0, 0, 750, Easing.SpringOut);
            }

            // In beta builds, waits 750 ms after the last slide starts, about the time it ends,
            // then starts Google sign-in without a tap.
            if (GlobalSettings.IsBetaVersion)
            {
                await Task.Delay(750);

                AuthenticateUser(AuthProviderTypeEnum.Google);
            }
        }

        #endregion
    }
}
