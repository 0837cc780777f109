/*
 * Exposes two commands, created on first use, that each open an in-app browser page titled with a
 * localized label on the main page's navigation stack.
 */
using Xamarin.Forms;
using FenraVel.Resx.Settings.Main;
using DalbeTro.Common.CustomControls;

namespace DalbeTro.Pages.Settings
{
    public class DisplayURLInBrowserPageHelper
    {
        private Command _privacyPolicyCommand;
        private Command _termsOfServiceCommand;

        private void DisplayUrlInBrowserPage(string pageTitle, string url)
        {
            BrowserPage browserPage = new BrowserPage(url)
            {
                Title = pageTitle
            };

            // Pushes onto the main page's navigation without awaiting, so the command returns
            // before the page appears.
            Application.Current.MainPage.Navigation.PushAsync(browserPage);
        }

        /// <summary>
        /// Created on first access and then reused for every later binding.
        /// </summary>
        public Command PrivacyPolicyCommand => _privacyPolicyCommand ?? (_privacyPolicyCommand = new Command(PrivacyPolicy));

        private void PrivacyPolicy()
        {
            DisplayUrlInBrowserPage(Locale_MainSettings.About_PrivacyPolicy_Label, "https://webpages.example/webpages/PrivacyPolicy.htm");
        }

        public Command TermsOfServiceCommand => _termsOfServiceCommand ?? (_termsOfServiceCommand = new Command(TermsOfService));

        private void TermsOfService()
        {
            DisplayUrlInBrowserPage(Locale_MainSettings.About_TermsOfService_Label, "https://webpages.example/webpages/TOS.htm");
        }
    }
}
