/*
 * Keeps the app's background images in step with the current theme and the selected child. The
 * constructor starts the page transparent, fills both images once, and then refills them whenever
 * a refresh-background or theme-changed message arrives. Pages bind to the two properties, and
 * ShowAllElements makes the page visible.
 */
using DalbeTro.ThemeResources;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace DalbeTro
{
    /// <summary>
    /// The one navigation page every page is shown in. It starts hidden until the first page has
    /// appeared (see App.AnimateInToVisibleAsNeeded), and it carries the background images the
    /// pages bind to: the selected child's background for the current theme, and the onboarding
    /// background.
    /// </summary>
    public class AppNavigationPage : NavigationPage
    {
        public static readonly BindableProperty BackImageSourceProperty =
            BindableProperty.Create(nameof(BackImageSource), typeof(ImageSource), typeof(AppNavigationPage));

        public static readonly BindableProperty OnBoardingBackImageSourceProperty =
            BindableProperty.Create(nameof(OnBoardingBackImageSource), typeof(ImageSource), typeof(AppNavigationPage));

        public AppNavigationPage()
        {
            // The page stays invisible until something sets Opacity back to 1, such as
            // ShowAllElements.
            Opacity = 0;

            RefreshBackImages();

            // RefreshBackImages sets bound properties, so each message is handled on the main
            // thread, whatever thread sent it.
            Messenger.Default.Register<RefreshBackImageMessage>(this, m => Device.BeginInvokeOnMainThread(RefreshBackImages));
            Messenger.Default.Register<ThemeChangedMessage>(this, m => Device.BeginInvokeOnMainThread(RefreshBackImages));
        }

        public ImageSource BackImageSource
        {
            get => (ImageSource)GetValue(BackImageSourceProperty);
            set => SetValue(BackImageSourceProperty, value);
        }

        public ImageSource OnBoardingBackImageSource
        {
            get => (ImageSource)GetValue(OnBoardingBackImageSourceProperty);
            set => SetValue(OnBoardingBackImageSourceProperty, value);
        }

        /// <summary>
        /// Shows the page at once, without the fade-in.
        /// </summary>
        public void ShowAllElements()
        {
            Opacity = 1;
        }

        private void RefreshBackImages()
        {
            // Any theme other than Dark counts as day.
            var isDark = ThemeManager.CurrentTheme == ThemeEnum.Dark;

            OnBoardingBackImageSource = ImageSource.FromFile(isDark
                ? ApplicationSettings.OnboardingDefaultNightImageRelativeImagePath
                : ApplicationSettings.OnboardingDefaultDayImageRelativeImagePath);

            // If AppSettings is null, child is also null, so the default day or night image is
            // used.
            var child = GlobalSettings.AppSettings?.SelectedChild;

            if (child == null)
            {
                BackImageSource = ImageSource.FromFile(isDark
                    ? ApplicationSettings.DefaultNightImageRelativeImagePath
                    : ApplicationSettings.DefaultDayImageRelativeImagePath);
                return;
            }

            // A selected child has its own day and night backgrounds. In the dark theme, for
            // example, the image comes from that child's NightSettings.ActualImagePath.
            var backgroundSettings = GlobalSettings.AppSettings.GetBackgroundSettingForChild(child.ChildId);
            var modeSettings = isDark ? backgroundSettings.NightSettings : backgroundSettings.DaySettings;

            BackImageSource = ImageSource.FromFile(modeSettings.ActualImagePath);
        }
    }
}
