/*
 * Builds the onboarding start panel. The constructor sets the accent colour from the theme and
 * picks the hero image. It then either hides the elements for a staged fade-in or shows them at
 * once. OnAppearing runs that fade-in when animations are on, then listens to App.Locator for
 * changes to LinkInvite, and OnDisappearing stops listening. Once a link invite is present, the
 * primary button switches to joining a family and the existing-user button is hidden. Both
 * commands log an analytics event and then run a view model command.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.Settings.StartUp;
using DalbeTro.ThemeResources;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.StartUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPageInputPanel2 : Grid
    {
        readonly FenraVel.ViewModels.Settings.StartUp.StartViewModel _viewModel;
        /// <summary>
        /// Becomes true the first time an invite is shown and is never reset here, so the button
        /// change happens only once.
        /// </summary>
        bool _isShowingLinkInvite;
        /// <summary>
        /// Read once in the constructor; it decides both whether elements start hidden and whether
        /// OnAppearing animates them.
        /// </summary>
        bool _isAnimationsEnabled;

        public StartPageInputPanel2()
        {
            // The accent colour is applied before InitializeComponent, so the colour resources are
            // refreshed before the XAML elements are created.
            _viewModel = App.Locator.StartViewModel;
            if (ThemeManager.CurrentTheme == ThemeEnum.Dark)
                UpdateAppColorTheme("#FF0570DE");
            else
                UpdateAppColorTheme("#FFF28A11");

            InitializeComponent();

            if (ThemeManager.CurrentTheme == ThemeEnum.Light)
            {
                HeroImage.Source = ImageSource.FromFile("StartPageHeroLight.png");
                // Only the light theme overrides this resource in the grid's own dictionary; the
                // dark theme keeps whatever the XAML defines.
                Resources["ColorValueText"] = Color.FromHex("#472D0D");
            }
            else
            {
                HeroImage.Source = ImageSource.FromFile("StartPageHeroDark.png");
            }

            // On iOS, when the top safe-area inset resource is a Thickness whose Top is 0, the
            // banner container gets 12 on the left and right and 0 on the top and bottom.
            if (Device.RuntimePlatform == Device.iOS
                && Application.Current.Resources.TryGetValue("TopSafeAreaInsets", out var topSafeAreaInset)
                && topSafeAreaInset is Thickness topInset
                && topInset.Top == 0)
                BannerLabelContainer.Margin = new Thickness(12, 0);

            _isAnimationsEnabled = GlobalServices.DeviceInfoService.IsAnimationEnabled();

            if (_isAnimationsEnabled)
                HideElementsBeforeAppearing();
            else
            {
                BannerLabel.Opacity = 1;
                TitleLabelContainer.Opacity = 1;
                HeroImage.Opacity = 1;
                GetStartedButton.Opacity = 1;
                ExistingUserButton.Opacity = 1;
                BackImage.Opacity = 1;
                BannerFrame.Opacity = 1;
            }

            if (Device.RuntimePlatform == Device.Android)
                App.NavigationPage.ShowAllElements();

            GlobalServices.Analytics.TrackPageNavigation("Start");
        }

        void HideElementsBeforeAppearing()
        {
            BannerLabel.Opacity = 0;
            TitleLabelContainer.Opacity = 0;
            HeroImage.Opacity = 0;
            GetStartedButton.Opacity = 0;
            ExistingUserButton.Opacity = 0;
            BackImage.Opacity = 0.01;
            BannerFrame.Opacity = 0.01;
        }

        async Task AnimateElementIn()
        {
            // The full sequence takes about 6300 ms: 200+750+350+750+500+750+500+1500+500+500,
            // plus the 500 ms delay in OnAppearing.
            await Task.Delay(200);
            await BannerFrame.TranslateTo(0, -30, 0);
            await Task.WhenAll(BackImage.FadeTo(1, 750, Easing.Linear),
                                BannerFrame.TranslateTo(0, 0, 500),
                                BannerFrame.FadeTo(1, 750, Easing.Linear));
            await Task.Delay(350);
            await BannerLabel.FadeTo(1, 750, Easing.Linear);
            await Task.Delay(500);
            await TitleLabelContainer.TranslateTo(0, 25, 0);
            await Task.WhenAll(TitleLabelContainer.TranslateTo(0, 0, 750, Easing.CubicOut),
                                TitleLabelContainer.FadeTo(1, 750, Easing.CubicOut));
            await Task.Delay(500);
            await HeroImage.TranslateTo(0, 100, 0);
            await Task.WhenAll(HeroImage.TranslateTo(0, 0, 1500, Easing.CubicOut),
                                HeroImage.FadeTo(1, 1500, Easing.CubicOut));

            // The buttons fade in one after the other, not together.
            await GetStartedButton.FadeTo(1, 500, Easing.CubicOut);
            await ExistingUserButton.FadeTo(1, 500, Easing.CubicOut);
        }

        public async Task OnAppearing()
        {
            if (_isAnimationsEnabled)
            {
                await Task.Delay(500);
                await AnimateElementIn();
            }

            // The handler is added only after the animation finishes, so the direct call below
            // picks up any invite that arrived in the meantime.
            App.Locator.PropertyChanged += ViewModelPropertyChanged;
            ShowLinkInviteIfNeeded();
        }

        /// <summary>
        /// Must be paired with OnAppearing; otherwise the locator's event keeps a delegate to this
        /// panel.
        /// </summary>
        public void OnDisappearing() => App.Locator.PropertyChanged -= ViewModelPropertyChanged;

        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "LinkInvite")
                ShowLinkInviteIfNeeded();
        }

        async void ShowLinkInviteIfNeeded()
        {
            var isDisplayingLink = App.Locator.LinkInvite != null;
            // Only the change from no invite to invite is handled; if LinkInvite later becomes
            // null, the buttons are not restored.
            if (isDisplayingLink != _isShowingLinkInvite)
            {
                if (isDisplayingLink)
                {
                    GetStartedButton.Text = Locale_Start.JoingFamily_ButtonLabel;
                    ExistingUserButton.IsVisible = false;
                    _isShowingLinkInvite = true;
                }
            }
        }

        /// <summary>
        /// A new Command is created each time this property is read.
        /// </summary>
        public Command GetStartedCommand => new Command(() =>
        {
            // With an invite shown this becomes "Getting Started - Accepting Invite".
            var label = "Getting Started";
            if (_isShowingLinkInvite)
                label += " - Accepting Invite";
            GlobalServices.Analytics.TrackEvent("Onboarding", label);
            if (_isShowingLinkInvite)
                _viewModel.JoinExistingFamilyCommand.Execute(null);
            else
                _viewModel.SelectSignInMethodCommand.Execute(null);
        });

        public Command ExistingUserCommand => new Command(() =>
        {
            GlobalServices.Analytics.TrackEvent("Onboarding", "Existing User");
            _viewModel.ExistingUserSelectSignInMethodCommand.Execute(null);
        });

        /// <summary>
        /// Static: it stores the colour on the locator, refreshes colour resources, then broadcasts
        /// the change through the default MvvmLight messenger.
        /// </summary>
        static void UpdateAppColorTheme(string color)
        {
            App.Locator.SetSelectedChildColorForOnboardingAndEditChild(color);
            ColorResourceManager.RefreshResources();
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new global::DalbeTro.Common.Messages.AccentColorChangingMessage());
        }
    }
}
