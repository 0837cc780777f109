/*
 * Sets up a favorites-editing page with child pages. While either onboarding flag in
 * GlobalSettings is set, it blocks backward navigation, and the demo onboarding variant relabels
 * the app bar item as Done. Each change of current child page is reported to analytics, and
 * switching to the sorting page first refreshes the shared view model's sorting items.
 */
using FenraVel.Common.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Resx.Settings;
using FenraVel.Resx.Shared;
using System.Collections.Generic;

namespace DalbeTro.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditFavoritesPage
    {
        public EditFavoritesPage()
        {
            InitializeComponent();

            if (GlobalSettings.IsOnboarding || GlobalSettings.IsDemoVersionOnboarding)
            {
                NavigationPage.SetHasBackButton(this, false);
            }

            if (GlobalSettings.IsDemoVersionOnboarding)
            {
                SelectAppBarItem.Text = Locale_Shared.AppBar_Done;
            }

            GlobalServices.Analytics.TrackPageNavigation("SelectFavorites");
        }

        protected override void OnCurrentPageChanged()
        {
            // The sorting list is rebuilt from the shared view model each time the sorting page
            // becomes current, not only on first display.
            if (CurrentPage is EditSortingPage)
                App.Locator.SelectFavoriteMenuItemsViewModel.RefreshSortingItems();

            GlobalServices.Analytics.TrackEvent("panelname_switch_tab_within_window",
                "EditFavoriteItems", new Dictionary<string, string> { { "navigating_to_tab_name", CurrentPage.Title } });

            GlobalServices.Analytics.TrackEventDuringOnboarding("NavigatingToTab", new Dictionary<string, string> { { "Tab", CurrentPage.Title } });

            base.OnCurrentPageChanged();
        }

        /// <summary>
        /// Returning true marks the system back press as handled, so the page stays put; outside
        /// onboarding the base behaviour applies.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Do not send the back event
            if (GlobalSettings.IsOnboarding || GlobalSettings.IsDemoVersionOnboarding)
                return true;

            return base.OnBackButtonPressed();
        }
    }
}
