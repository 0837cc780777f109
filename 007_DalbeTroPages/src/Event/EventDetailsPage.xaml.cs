/*
 * Sets up the event details page by loading its XAML, giving the DayTimeIntervals layout an item
 * template, blanking the back-button title and logging the visit to analytics.
 */
using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls;

namespace DalbeTro.Pages.Event {
    public partial class EventDetailsPage : cBasePage {
        public EventDetailsPage() {
            InitializeComponent();
            // This must run after InitializeComponent, which creates the DayTimeIntervals layout
            // that the template is attached to.
            BindableLayout.SetItemTemplate(DayTimeIntervals, CreateDayTimeIntervalTemplate());
            NavigationPage.SetBackButtonTitle(this, "");
            GlobalServices.Analytics.TrackPageNavigation("ViewEventDetails");
        }
    }
}
