/*
 * Builds the event management page, a compiled-XAML page based on cBasePage, by loading its markup
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.DataServiceClient;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.Event
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageEventsPage : cBasePage
    {
        public ManageEventsPage()
        {
            // This must run before any XAML-named control is touched, because those fields stay
            // null until it has run.
            InitializeComponent();

        }
    }
}
