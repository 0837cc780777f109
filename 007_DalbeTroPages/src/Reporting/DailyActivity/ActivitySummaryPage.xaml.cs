using System;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Reporting.ActivitySummaryParts;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.DailyActivity
{
    /// <summary>
    /// Counts of the daily activities per day over the chosen date range, with the totals and
    /// averages above them, from the locator's ActivitySummaryViewModel. Tapping the activities
    /// filter opens <see cref="PickActivityTypePage"/>, which reloads and saves the choice when
    /// it closes.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivitySummaryPage : cBasePage
    {
        public ActivitySummaryPage()
        {
            InitializeComponent();
        }

        async void OnActivitiesFilterTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PickActivityTypePage());
        }
    }
}
