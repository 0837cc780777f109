/*
 * Help settings page whose commands record a page view when shown and then push the FAQ or videos
 * page or open a support email. The FAQ path builds its page on a worker thread, and a flag
 * ignores further taps while one load is under way.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Settings.Help;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Help
{
    [XamlFilePath("Pages\\Settings\\Help\\HelpMainPage.xaml")]
    public partial class HelpMainPage : cBasePage
    {
        private bool _isLoadingFaq;

        public HelpMainPage()
        {
            InitializeComponent();
            // Empty title so the back button on pages pushed from here shows no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            GlobalServices.Analytics.TrackPageNavigation("Help");
        }

        /// <summary>
        /// Each read of these properties creates a new Command.
        /// </summary>
        public Command DisplayFaqButtonLabel => new Command(async () => { await DisplayFaq(); });

        private async Task DisplayFaq()
        {
            if (_isLoadingFaq)
            {
                return;
            }

            _isLoadingFaq = true;

            HelpFaqPage page = null;

            await Task.Run(() =>
            {
                // Clearing the property and then reading it makes the locator's getter run before
                // the page is built.
                App.Locator.HelpFaqViewModel = (HelpFaqViewModel)null;

                var unused = App.Locator.HelpFaqViewModel;

                page = new HelpFaqPage();
            });

            await Navigation.PushAsync(page).ConfigureAwait(false);

            // Cleared only after the push finishes, so taps during loading return early.
            _isLoadingFaq = false;
        }

        public Command DisplayVideoPageCommand => new Command(async () => { await DisplayVideoPage(); });

        private async Task DisplayVideoPage()
        {
            await Navigation.PushAsync(new HelpVideosPage()).ConfigureAwait(false);
        }

        public Command ContactUsCommand => new Command(ContactUs);

        private void ContactUs()
        {
            App.Locator.MainSettingsViewModel.OpenContactSupportEmail();
        }

        public Command TapEmailAddressCommand => new Command(TapEmail);

        private void TapEmail()
        {
            // The subject ends with the first eight characters of the user id in upper case, so
            // the id text needs at least eight characters.
            GlobalServices.DeviceInfoService.NavigateToUrl("mailto:care@helpdesk.example?subject=DalbeTro Care - TicketId: " + GlobalSettings.AppSettings.UserAccount.UserId.ToString().Substring(0, 8).ToUpperInvariant());
        }
    }
}
