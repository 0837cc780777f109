/*
 * Code-behind for a compiled XAML page that builds its layout, clears its back-button title and
 * logs an analytics page view.
 */
namespace DalbeTro.Pages.Event
{
    using FenraVel.Common.Services;
    using DalbeTro.Common.CustomControls;
    using DalbeTro.Common.CustomControls.Base;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditReminderPage
    {
        public EditReminderPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // This runs in the constructor, so each new instance is logged once, whether or not it
            // is ever shown.
            GlobalServices.Analytics.TrackPageNavigation("EditReminder");
        }
    }
}
